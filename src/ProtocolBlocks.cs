using System;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// One teleMeter_Block of the protocol file: whether the reply carries a count byte, how many
    /// items the template holds, their type, and where they start in the list of that type.
    /// </summary>
    public class ProtoclMeterBlock
    {
        public bool NumFieldEnable;
        public int MeterNum;
        public string MeterType;
        public int MeterStart;
    }

    /// <summary>
    /// One teleSignal_block of the protocol file.
    /// </summary>
    public class ProtoclStateBlock
    {
        public bool NumFieldEnable;
        public int ByteNum;
        public string SignalType;
        public int ByteNumAdjust;
    }

    public class ModuleInfo
    {
    }

    /// <summary>
    /// One entry of the CAN or RS485 protocol lists; the check boxes bind IsSelected.
    /// </summary>
    public class CustomPotocolSwitchModel : INotifyPropertyChanged
    {
        public CustomPotocolSwitchModel(string name, int type, bool selected)
        {
            varName = name;
            varType = type;
            isSelected = selected;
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
        private int varType;
        public int VarType
        {
            get { return varType; }
            set
            {
                varType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VarType"));
            }
        }
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
            }
        }
    }
}
