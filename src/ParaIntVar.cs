/*
 * Holds one numeric parameter between the raw integer of the device and the scaled decimal shown
 * and edited in the grid. ConvertFill turns a received raw value into VarValue, ConvertBack turns
 * VarValue back into a raw integer, and the IDataErrorInfo members report a VarValue outside
 * MinValue..MaxValue. GroupData is separate state that ParaBitVar items of a bit group read and
 * write in place.
 */
using System;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// One numeric parameter of the protocol file. A bit group is a one-byte ParaIntVar whose
    /// GroupData holds the bits of its ParaBitVar items.
    /// </summary>
    public class ParaIntVar : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Fields are set directly, so construction raises no PropertyChanged; viewIndex and
        /// groupData start at 0.
        /// </summary>
        public ParaIntVar(string name, string unit, int byteNum, decimal scale, int paraIndex, decimal min, decimal max, decimal value)
        {
            varName = name;
            varUnit = unit;
            varByteNum = byteNum;
            varScale = scale;
            this.paraIndex = paraIndex;
            minValue = min;
            maxValue = max;
            varValue = value;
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
        private decimal varScale;
        public decimal VarScale
        {
            get { return varScale; }
            set
            {
                varScale = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarScale"));
            }
        }
        private int paraIndex;
        public int ParaIndex
        {
            get { return paraIndex; }
            set
            {
                paraIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ParaIndex"));
            }
        }
        private int viewIndex;
        public int ViewIndex
        {
            get { return viewIndex; }
            set
            {
                viewIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ViewIndex"));
            }
        }
        private decimal minValue;
        public decimal MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MinValue"));
            }
        }
        private decimal maxValue;
        public decimal MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxValue"));
            }
        }
        private decimal varValue;
        public decimal VarValue
        {
            get { return varValue; }
            set
            {
                varValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarValue"));
            }
        }
        /// <summary>
        /// A ParaBitVar setter changes this with OR or AND-NOT on its own bit. VarValue and the
        /// conversions never read it.
        /// </summary>
        private int groupData;
        public int GroupData
        {
            get { return groupData; }
            set
            {
                groupData = value;
                OnPropertyChanged(new PropertyChangedEventArgs("GroupData"));
            }
        }

        /// <summary>
        /// Raw is two's complement only when MinValue is below 0; otherwise it is unsigned.
        /// </summary>
        public void ConvertFill(int raw, string tmprType)
        {
            // Example: MinValue -40, VarByteNum 1, raw 0xF6 (246) gives -10, times scale 0.1 is
            // -1.0. With MinValue 0, unit ℃ and type "Kelvin", raw 2981 gives 2981 - 2731 = 250,
            // times 0.1 is 25.0.
            int value = MinValue < 0 ? DigitVar.RawToSigned(raw, VarByteNum, VarUnit, tmprType) : raw - DigitVar.KelvinOffset(VarUnit, tmprType);
            VarValue = value * VarScale;
        }

        /// <summary>
        /// The inverse of ConvertFill, rounded. A null tmprType takes no kelvin step.
        /// </summary>
        public int ConvertBack(string tmprType)
        {
            // Example: VarValue 25.0, scale 0.1, unit ℃, type "Kelvin" gives 250 + 2731 = 2981.
            // VarValue 0.25 with scale 0.1 gives 2.5, rounded away from zero to 3. A negative
            // result stays a negative int; it is not masked to VarByteNum bytes. A VarScale of 0
            // makes the decimal division throw.
            return (int)Math.Round(VarValue / VarScale, MidpointRounding.AwayFromZero) + DigitVar.KelvinOffset(VarUnit, tmprType);
        }

        #region IDataErrorInfo
        /// <summary>
        /// Reuses the VarValue check, so the object reports an error exactly when that column does.
        /// </summary>
        public string Error
        {
            get { return this["VarValue"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // Both bounds are inclusive, and only the VarValue column is checked. Null means
                // valid; any other column name also returns null.
                if (columnName == "VarValue" && (VarValue < MinValue || VarValue > MaxValue))
                    return string.Format("{0}: {1} .. {2}", VarName, MinValue, MaxValue);
                return null;
            }
        }
        #endregion
    }
}
