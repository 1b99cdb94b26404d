/*
 * Maps one named bit onto the GroupData of a ParaIntVar, so several ParaBitVar items share one
 * integer. VarValue has no field of its own: each get reads the group and each set writes into it.
 */
using System;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// One bit of a bit-parameter group. Its value lives in bit BitIndex of the group's GroupData,
    /// the byte that is sent and saved.
    /// </summary>
    public class ParaBitVar : INotifyPropertyChanged
    {
        /// <summary>
        /// The group is stored without a null check, and VarValue dereferences it on every get and
        /// set.
        /// </summary>
        public ParaBitVar(string name, int byteIndex, int bitIndex, ParaIntVar group)
        {
            varName = name;
            this.byteIndex = byteIndex;
            this.bitIndex = bitIndex;
            groupParaVar = group;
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
        private ParaIntVar groupParaVar;
        public ParaIntVar GroupParaVar
        {
            get { return groupParaVar; }
            set
            {
                groupParaVar = value;
                OnPropertyChanged(new PropertyChangedEventArgs("GroupParaVar"));
            }
        }
        public bool VarValue
        {
            // Example: GroupData 0x0D with BitIndex 2 gives 0x0D & 0x04 = 4, so true; BitIndex 1
            // gives 0, so false.
            get { return (GroupParaVar.GroupData & (1 << BitIndex)) != 0; }
            set
            {
                // The write goes through the GroupData setter, so the group raises GroupData and
                // then this item raises VarValue; sibling bits raise nothing. Example: 0x05 with
                // BitIndex 3 set becomes 0x0D.
                if (value)
                    GroupParaVar.GroupData |= 1 << BitIndex;
                else
                    GroupParaVar.GroupData &= ~(1 << BitIndex);
                OnPropertyChanged(new PropertyChangedEventArgs("VarValue"));
            }
        }
    }
}
