/*
 * Checks DataFrame against hand-worked ASCII frames. It encodes a request to a known string and
 * round-trips a negative value. It reads each field of a reply and rejects lines with one fault
 * each. It also covers the ignore-length option and readers that go past the INFO bytes. Each
 * fault case expects the exception message to begin with the name of the field that failed.
 */
using System;
using BatteryMonitor;
using Xunit;

namespace BatteryMonitor.Tests
{
    public class DataFrameTests
    {
        // VER 20, ADR 01, CID1 46, RTN 00, LENGTH 7018 (LENID 0x018 = 24 digits, nibbles 0+1+8 = 9,
        // LCHKSUM = (~9 + 1) & 0xF = 7), INFO 41 42 00 | 01 2C | 07 EA 0C 0D 12 0B 1E.
        // The ASCII codes after '~' sum to 1917 = 0x077D, so CHKSUM = 0x10000 - 0x077D = F883.
        private const string Reply = "~200146007018414200012C07EA0C0D120B1EF883\r";

        [Fact]
        public void RequestIsEncodedAsTheKnownVector()
        {
            ParaInfo pack = new ParaInfo { Value = 0x02, ByteNum = 1 };
            DataFrame frame = new DataFrame(0x20, 0x42, 0x02, pack);

            Assert.Equal("~20024642E00202FD33\r", frame.ToTxdString());
            Assert.Equal("~20024642E00202FD33", frame.ToViewAscString());
            // The hex view spells each character as two hex digits, so '~', '2', '0' appear as 7E
            // 32 30 and the ending '3', '\r' as 33 0D.
            Assert.StartsWith("7E 32 30", frame.ToViewHexString());
            Assert.EndsWith("33 0D", frame.ToViewHexString());
        }

        [Fact]
        public void NegativeValueIsSentAsTwosComplementOfItsWidth()
        {
            // -2 in two bytes is sent as 0xFFFE. LENGTH counts hex digits, so two bytes give 4.
            ParaInfo value = new ParaInfo { Value = -2, ByteNum = 2 };
            DataFrame frame = new DataFrame(0x20, 0x49, 1, value);

            DataFrame back = DataFrame.Parse(frame.ToTxdString(), true);
            Assert.Equal(4, back.LENGTH);
            Assert.Equal(0xFFFE, back.GetIntData(0, 2));
        }

        [Fact]
        public void ReplyIsParsedAndReadByItsFields()
        {
            DataFrame frame = DataFrame.Parse(Reply, false);

            Assert.Equal(0x20, frame.VER);
            Assert.Equal(0x01, frame.ADR);
            Assert.Equal(0x00, frame.CID2);
            Assert.Equal(24, frame.LENGTH);
            Assert.Equal(FrameDirection.Response, frame.Direction);
            Assert.Equal(DataFrame.GetReturnMessage(0), frame.Comment);
            Assert.Equal(0x41, frame.GetByteData(0));
            // GetTextData stops at the 00 byte, while GetStringData keeps it.
            Assert.Equal("AB", frame.GetTextData(0, 3));
            Assert.Equal("AB\0", frame.GetStringData(0, 3));
            // The bytes 01 2C are 0x012C = 300.
            Assert.Equal(300, frame.GetIntData(3, 2));
            Assert.Equal(new DateTime(2026, 12, 13, 18, 11, 30), frame.GetDateTime(5, 7));
        }

        /// <summary>
        /// Changing the last digit to 4 breaks only CHKSUM. In the LCHKSUM case, 6018 lowers the
        /// sum by one to 0x077C, so its CHKSUM of F884 is correct and only LCHKSUM fails. In the
        /// LENGTH case, 9016 keeps the sum ('7'→'9' adds 2, '8'→'6' takes 2) and has a valid
        /// LCHKSUM (nibbles 7, (~7+1)&amp;0xF = 9), but claims 22 digits where 24 follow.
        /// </summary>
        [Theory]
        [InlineData("~200146007018414200012C07EA0C0D120B1EF884\r", "CHKSUM")]
        [InlineData("~200146006018414200012C07EA0C0D120B1EF884\r", "LCHKSUM")]
        [InlineData("200146007018414200012C07EA0C0D120B1EF883\r", "SOI")]
        [InlineData("~200146007018414200012C07EA0C0D120B1EF883", "EOI")]
        [InlineData("~200146009016414200012C07EA0C0D120B1EF883\r", "LENGTH")]
        public void ParseRefusesAFaultyLine(string line, string fault)
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => DataFrame.Parse(line, false));
            Assert.StartsWith(fault, ex.Message);
        }

        [Fact]
        public void IgnoreCheckLenReadsTheInfoALineCarries()
        {
            // LENGTH 0000 while INFO holds 01 2C, as a device that leaves LENGTH empty sends it.
            const string line = "~200146000000012CFCDD\r";
            Exception ex = Assert.ThrowsAny<Exception>(() => DataFrame.Parse(line, false));
            Assert.StartsWith("LENGTH", ex.Message);

            // With the third argument true, the zero LENGTH is accepted and INFO is taken from the
            // two bytes actually present.
            DataFrame frame = DataFrame.Parse(line, false, true);
            Assert.Equal(2, frame.DATA_INFO.Length);
            Assert.Equal(300, frame.GetIntData(0, 2));
        }

        [Fact]
        public void ReadersPastInfoThrowWhileTextDataStops()
        {
            DataFrame frame = DataFrame.Parse(Reply, false);

            // INFO holds 12 bytes (24 digits), indexed 0 to 11. A read at 11 of width 2, at 10 of
            // width 10, or a date at 6 of width 7 needs bytes past the end and throws. GetTextData
            // returns only the two bytes left.
            Assert.ThrowsAny<Exception>(() => frame.GetIntData(11, 2));
            Assert.ThrowsAny<Exception>(() => frame.GetStringData(10, 10));
            Assert.ThrowsAny<Exception>(() => frame.GetDateTime(6, 7));
            Assert.Equal("\u000B\u001E", frame.GetTextData(10, 30));
        }
    }
}
