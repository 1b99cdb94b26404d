/*
 * Holds one state bit of the device and the objects it may drive. Name, address, type, value and
 * prompt status are notifying properties for the grid. LinkDigitVar and LinkCtrlVar are plain
 * references that may be null. CopyToWithoutLink moves the data part from one StateVar to another
 * and keeps the target's links.
 */
using System;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// One state signal of the protocol file, addressed by byte and bit of the state reply. It may
    /// drive a linked telemeter value and a linked control.
    /// </summary>
    public class StateVar : INotifyPropertyChanged
    {
        public StateVar()
        {
        }
        /// <summary>
        /// Fields are set directly, so construction raises no PropertyChanged. StateValue starts
        /// false and VarPromptStatus null; the links are stored as given, null included.
        /// </summary>
        public StateVar(string name, int byteIndex, int bitIndex, string type, DigitVar linkDigit, CtrlVar linkCtrl)
        {
            stateName = name;
            this.byteIndex = byteIndex;
            this.bitIndex = bitIndex;
            stateType = type;
            linkDigitVar = linkDigit;
            linkCtrlVar = linkCtrl;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        private string stateName;
        public string StateName
        {
            get { return stateName; }
            set
            {
                stateName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StateName"));
            }
        }
        private int byteIndex;
        public int ByteIndex
        {
            get { return byteIndex; }
            set
            {
                byteIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ByteIndex"));
            }
        }
        private int bitIndex;
        public int BitIndex
        {
            get { return bitIndex; }
            set
            {
                bitIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BitIndex"));
            }
        }
        private string stateType;
        public string StateType
        {
            get { return stateType; }
            set
            {
                stateType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StateType"));
            }
        }
        /// <summary>
        /// Every set raises StateValue, even when the value is unchanged.
        /// </summary>
        private bool stateValue;
        public bool StateValue
        {
            get { return stateValue; }
            set
            {
                stateValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StateValue"));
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
        /// <summary>
        /// DigitVar.UpdateLinkStatus sets IsBalance for a type of "Balance". Any other type writes
        /// the type plus "On" into VarPromptStatus while on, and puts "NormalOn" back when off.
        /// </summary>
        private DigitVar linkDigitVar;
        public DigitVar LinkDigitVar
        {
            get { return linkDigitVar; }
            set
            {
                linkDigitVar = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LinkDigitVar"));
            }
        }
        private CtrlVar linkCtrlVar;
        public CtrlVar LinkCtrlVar
        {
            get { return linkCtrlVar; }
            set
            {
                linkCtrlVar = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LinkCtrlVar"));
            }
        }

        /// <summary>
        /// Copies the six data properties and raises each one's change on dst. LinkDigitVar and
        /// LinkCtrlVar of dst keep whatever they held, so dst goes on driving its own linked
        /// objects.
        /// </summary>
        public static void CopyToWithoutLink(StateVar dst, StateVar src)
        {
            dst.StateName = src.StateName;
            dst.ByteIndex = src.ByteIndex;
            dst.BitIndex = src.BitIndex;
            dst.StateType = src.StateType;
            dst.StateValue = src.StateValue;
            dst.VarPromptStatus = src.VarPromptStatus;
        }
    }
}
