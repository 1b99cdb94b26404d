using System;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// One telemeter value of the protocol file: name, unit, scale and byte count from the
    /// template, the converted value and its prompt status from the replies.
    /// </summary>
    public class DigitVar : INotifyPropertyChanged
    {
        public DigitVar()
        {
        }
        public DigitVar(string name, string unit, float scale, int byteNum)
        {
            varName = name;
            varUnit = unit;
            varScale = scale;
            varByteNum = byteNum;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        private string varName;
        public string VarName
        {
            get { return varName; }
            set
            {
                varName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarName"));
            }
        }
        private string varUnit;
        public string VarUnit
        {
            get { return varUnit; }
            set
            {
                varUnit = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarUnit"));
            }
        }
        private float varScale = 1;
        public float VarScale
        {
            get { return varScale; }
            set
            {
                varScale = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarScale"));
            }
        }
        private int varByteNum;
        public int VarByteNum
        {
            get { return varByteNum; }
            set
            {
                varByteNum = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarByteNum"));
            }
        }
        private float varValue;
        public float VarValue
        {
            get { return varValue; }
            set
            {
                varValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarValue"));
            }
        }
        private string varPromptStatus;
        public string VarPromptStatus
        {
            get { return varPromptStatus; }
            set
            {
                varPromptStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarPromptStatus"));
            }
        }
        private bool isExist;
        public bool IsExist
        {
            get { return isExist; }
            set
            {
                isExist = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsExist"));
            }
        }
        private bool isBalance;
        public bool IsBalance
        {
            get { return isBalance; }
            set
            {
                isBalance = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsBalance"));
            }
        }

        /// <summary>
        /// A ℃ value of type "Kelvin" travels in tenths of a kelvin: 2731 above tenths of a degree.
        /// </summary>
        public static int KelvinOffset(string unit, string tmprType)
        {
            return unit == "℃" && tmprType == "Kelvin" ? 2731 : 0;
        }

        /// <summary>
        /// Takes raw as two's complement of byteNum bytes, less the kelvin offset.
        /// </summary>
        public static int RawToSigned(int raw, int byteNum, string unit, string tmprType)
        {
            int bits = 8 * byteNum;
            int value = raw;
            if (bits < 32 && (raw & (1 << (bits - 1))) != 0)
                value = raw - (1 << bits);
            return value - KelvinOffset(unit, tmprType);
        }

        public void ConvertFill(int raw, string tmprType)
        {
            VarValue = RawToSigned(raw, VarByteNum, VarUnit, tmprType) * VarScale;
        }

        /// <summary>
        /// A linked state of type "Balance" drives IsBalance. Any other type shows its own
        /// status while on and gives "NormalOn" back when it goes off, unless another state has
        /// taken the status meanwhile.
        /// </summary>
        public void UpdateLinkStatus(string stateType, bool value)
        {
            if (stateType == "Balance")
                IsBalance = value;
            else if (value)
                VarPromptStatus = stateType + "On";
            else if (VarPromptStatus == stateType + "On")
                VarPromptStatus = "NormalOn";
        }

        public static void CopyTo(DigitVar dst, DigitVar src, bool isExist)
        {
            dst.VarName = src.VarName;
            dst.VarUnit = src.VarUnit;
            dst.VarScale = src.VarScale;
            dst.VarByteNum = src.VarByteNum;
            dst.VarValue = src.VarValue;
            dst.IsExist = isExist;
        }
    }
}
