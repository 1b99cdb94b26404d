using System;
using System.Collections.Generic;
using System.Text;

namespace BatteryMonitor
{
    /// <summary>
    /// One ASCII frame of the BMS protocol: SOI '~', then VER, ADR, CID1, CID2 (RTN in a reply),
    /// LENGTH, INFO and CHKSUM as upper-case hex digits, then EOI '\r'.
    /// </summary>
    public class DataFrame
    {
        public enum ReqWarnType
        {
            First,
            Next,
            ResendCurrent
        }

        private const char SOI = '~';
        private const char EOI = '\r';
        //电池BMS的设备类型
        private const byte CID1_BMS = 0x46;

        public byte VER;
        public byte ADR;
        public byte CID1 = CID1_BMS;
        public byte CID2;
        /// <summary>
        /// LENID: the number of hex digits of INFO.
        /// </summary>
        public int LENGTH;
        public FrameDirection Direction;
        public string Comment;
        public byte[] DATA_INFO;

        private DataFrame()
        {
        }

        #region 请求帧
        /// <summary>
        /// Builds a request. Each ParaInfo is written big-endian in ByteNum bytes, so a negative
        /// value goes out as two's complement of that width.
        /// </summary>
        public DataFrame(byte ver, byte cid2, int adr, params ParaInfo[] info)
        {
            VER = ver;
            CID2 = cid2;
            ADR = (byte)adr;
            Direction = FrameDirection.Request;
            List<byte> bytes = new List<byte>();
            foreach (ParaInfo para in info)
            {
                for (int i = para.ByteNum - 1; i >= 0; i--)
                    bytes.Add((byte)(para.Value >> (8 * i)));
            }
            DATA_INFO = bytes.ToArray();
            LENGTH = DATA_INFO.Length * 2;
        }
        #endregion

        #region 组帧
        private string BodyString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0:X2}{1:X2}{2:X2}{3:X2}{4:X4}", VER, ADR, CID1, CID2, (LengthCheckSum(LENGTH) << 12) | LENGTH);
            foreach (byte b in DATA_INFO)
                sb.AppendFormat("{0:X2}", b);
            return sb.ToString();
        }

        /// <summary>
        /// The sum of LENID's three nibbles mod 16, inverted, plus 1.
        /// </summary>
        private static int LengthCheckSum(int lenId)
        {
            int sum = (lenId & 0xF) + ((lenId >> 4) & 0xF) + ((lenId >> 8) & 0xF);
            return (~sum + 1) & 0xF;
        }

        /// <summary>
        /// The sum of the ASCII codes after SOI mod 65536, inverted, plus 1.
        /// </summary>
        private static int CheckSum(string body)
        {
            int sum = 0;
            foreach (char c in body)
                sum += c;
            return (~sum + 1) & 0xFFFF;
        }

        public string ToTxdString()
        {
            string body = BodyString();
            return string.Format("{0}{1}{2:X4}{3}", SOI, body, CheckSum(body), EOI);
        }

        public string ToViewAscString()
        {
            return ToTxdString().TrimEnd(EOI);
        }

        public string ToViewHexString()
        {
            List<string> hex = new List<string>();
            foreach (char c in ToTxdString())
                hex.Add(((int)c).ToString("X2"));
            return string.Join(" ", hex);
        }
        #endregion

        #region 解析
        /// <summary>
        /// Checks SOI, EOI, the hex digits, LENID against INFO, LCHKSUM and CHKSUM, and throws
        /// with a plain message on the first fault. With ignoreCheckLEN, LENID and LCHKSUM are not
        /// checked and DATA_INFO holds the INFO digits that the line carries.
        /// </summary>
        public static DataFrame Parse(string line, bool isReq, bool ignoreCheckLEN = false)
        {
            if (string.IsNullOrEmpty(line) || line[0] != SOI)
                throw new Exception("SOI error");
            if (line[line.Length - 1] != EOI)
                throw new Exception("EOI error");
            // VER ADR CID1 CID2 LENGTH 占12位, CHKSUM 占4位
            if (line.Length < 18)
                throw new Exception("Frame too short");
            string hex = line.Substring(1, line.Length - 2);
            foreach (char c in hex)
            {
                if (!Uri.IsHexDigit(c))
                    throw new Exception("Hex digit error");
            }
            string body = hex.Substring(0, hex.Length - 4);

            DataFrame frame = new DataFrame();
            frame.VER = Convert.ToByte(body.Substring(0, 2), 16);
            frame.ADR = Convert.ToByte(body.Substring(2, 2), 16);
            frame.CID1 = Convert.ToByte(body.Substring(4, 2), 16);
            frame.CID2 = Convert.ToByte(body.Substring(6, 2), 16);
            int length = Convert.ToInt32(body.Substring(8, 4), 16);
            frame.LENGTH = length & 0xFFF;
            if (!ignoreCheckLEN && (frame.LENGTH != body.Length - 12 || frame.LENGTH % 2 != 0))
                throw new Exception("LENGTH error");
            if (!ignoreCheckLEN && (length >> 12) != LengthCheckSum(frame.LENGTH))
                throw new Exception("LCHKSUM error");
            if (Convert.ToInt32(hex.Substring(hex.Length - 4), 16) != CheckSum(body))
                throw new Exception("CHKSUM error");

            frame.DATA_INFO = new byte[(ignoreCheckLEN ? body.Length - 12 : frame.LENGTH) / 2];
            for (int i = 0; i < frame.DATA_INFO.Length; i++)
                frame.DATA_INFO[i] = Convert.ToByte(body.Substring(12 + 2 * i, 2), 16);
            frame.Direction = isReq ? FrameDirection.Request : FrameDirection.Response;
            if (!isReq)
                frame.Comment = GetReturnMessage(frame.CID2);
            return frame;
        }

        public static string GetReturnMessage(byte rtn)
        {
            switch (rtn)
            {
                case 0x00: return "Normal";
                case 0x01: return "VER error";
                case 0x02: return "CHKSUM error";
                case 0x03: return "LCHKSUM error";
                case 0x04: return "CID2 invalid";
                case 0x05: return "Command format error";
                case 0x06: return "Invalid data";
                case 0x90: return "ADR error";
                case 0x91: return "Internal communication error";
                default: return string.Format("Unknown return code 0x{0:X2}", rtn);
            }
        }
        #endregion

        #region 读取DATA_INFO
        private void CheckRange(int offset, int byteNum)
        {
            if (offset < 0 || byteNum < 0 || offset + byteNum > DATA_INFO.Length)
                throw new Exception(string.Format("DATA_INFO too short: {0} bytes at {1}, {2} received", byteNum, offset, DATA_INFO.Length));
        }

        /// <summary>
        /// Big-endian and unsigned.
        /// </summary>
        public int GetIntData(int offset, int byteNum)
        {
            CheckRange(offset, byteNum);
            int value = 0;
            for (int i = 0; i < byteNum; i++)
                value = (value << 8) | DATA_INFO[offset + i];
            return value;
        }

        public int GetByteData(int offset)
        {
            return GetIntData(offset, 1);
        }

        /// <summary>
        /// A 2-byte year, then one byte each for month, day, hour, minute and second.
        /// </summary>
        public DateTime GetDateTime(int offset, int byteNum)
        {
            CheckRange(offset, byteNum);
            return new DateTime(GetIntData(offset, 2), GetByteData(offset + 2), GetByteData(offset + 3),
                                GetByteData(offset + 4), GetByteData(offset + 5), GetByteData(offset + 6));
        }

        /// <summary>
        /// Exactly len bytes as characters.
        /// </summary>
        public string GetStringData(int offset, int len)
        {
            CheckRange(offset, len);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
                sb.Append((char)DATA_INFO[offset + i]);
            return sb.ToString();
        }

        /// <summary>
        /// Up to len bytes as characters, ending early at a 0x00 byte or at the end of INFO.
        /// </summary>
        public string GetTextData(int offset, int len)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = offset; i < offset + len && i < DATA_INFO.Length && DATA_INFO[i] != 0; i++)
                sb.Append((char)DATA_INFO[i]);
            return sb.ToString();
        }
        #endregion
    }
}
