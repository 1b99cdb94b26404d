/*
 * Holds the live readings of one pack for data binding. Each property setter stores its value and
 * then raises PropertyChanged with that property's own name, so any bound view refreshes when a
 * reader assigns a new value. Public DigitVar fields and DigitVar and StateVar lists sit beside
 * the properties for other code to fill and read. The class itself never reads them. Only the
 * index constructor creates the lists, so which constructor a caller uses decides whether those
 * lists exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BatteryMonitor
{
    public class PackInfoVar : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every list field null, so code that adds to the lists needs the index constructor
        /// instead.
        /// </summary>
        public PackInfoVar()
        {
        }
        /// <summary>
        /// Assigns the backing field directly, so no PropertyChanged is raised for the index here.
        /// All five lists start empty.
        /// </summary>
        public PackInfoVar(int index)
        {
            packIndex = index;
            teleMeterCellList = new List<DigitVar> { };
            teleMeterOtherList = new List<DigitVar> { };
            gbStateList = new List<StateVar> { };
            teleStateList = new List<StateVar> { };
            normalStateList = new List<StateVar> { };
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached; with no subscribers a
        /// setter just stores its value.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        /// <summary>
        /// Reads OFFLINE until a reader assigns a state string.
        /// </summary>
        private String packState = "OFFLINE";
        public String PackState
        {
            get { return packState; }
            // Setters raise the event on every assignment, even when the value is unchanged, so a
            // repeated reading still triggers a refresh.
            set
            {
                packState = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackState"));
            }
        }
        private int packIndex = 0;
        public int PackIndex
        {
            get { return packIndex; }
            set
            {
                packIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackIndex"));
            }
        }
        private String workModeText;
        public String WorkModeText
        {
            get { return workModeText; }
            set
            {
                workModeText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WorkModeText"));
            }
        }
        /// <summary>
        /// Public fields like this one are set by neither constructor, and assigning them raises no
        /// change notification.
        /// </summary>
        public DigitVar voltDigitVar;
        private float packVoltage;
        public float PackVoltage
        {
            get { return packVoltage; }
            set
            {
                packVoltage = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackVoltage"));
            }
        }
        public DigitVar ampDigitVar;
        private float packCurrent;
        public float PackCurrent
        {
            get { return packCurrent; }
            set
            {
                packCurrent = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackCurrent"));
            }
        }
        public DigitVar curCapDigitVar;
        private float curCapacity;
        public float CurCapacity
        {
            get { return curCapacity; }
            set
            {
                curCapacity = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurCapacity"));
            }
        }
        public DigitVar allCapDigitVar;
        private float allCapacity;
        public float AllCapacity
        {
            get { return allCapacity; }
            set
            {
                allCapacity = value;
                OnPropertyChanged(new PropertyChangedEventArgs("AllCapacity"));
            }
        }
        /// <summary>
        /// Starts at 50 rather than zero, so a bound display shows 50 until the first reading is
        /// assigned.
        /// </summary>
        private float batterySOC = 50;
        public float BatterySOC
        {
            get { return batterySOC; }
            set
            {
                batterySOC = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BatterySOC"));
            }
        }
        /// <summary>
        /// CellNum and TmprNum are plain counts that the class never compares with the lengths of
        /// the lists.
        /// </summary>
        private int cellNum;
        public int CellNum
        {
            get { return cellNum; }
            set
            {
                cellNum = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CellNum"));
            }
        }
        private int tmprNum;
        public int TmprNum
        {
            get { return tmprNum; }
            set
            {
                tmprNum = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TmprNum"));
            }
        }
        /// <summary>
        /// Replacing or filling these list fields raises no PropertyChanged; only the properties
        /// notify.
        /// </summary>
        public List<DigitVar> teleMeterCellList;
        private float avrCellVolt;
        public float AvrCellVolt
        {
            get { return avrCellVolt; }
            set
            {
                avrCellVolt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("AvrCellVolt"));
            }
        }
        public List<DigitVar> teleMeterOtherList;
        private float maxCellVolt;
        public float MaxCellVolt
        {
            get { return maxCellVolt; }
            set
            {
                maxCellVolt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxCellVolt"));
            }
        }
        private int maxCellVoltIndex;
        public int MaxCellVoltIndex
        {
            get { return maxCellVoltIndex; }
            set
            {
                maxCellVoltIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxCellVoltIndex"));
            }
        }
        /// <summary>
        /// Each min and max value has an index property that is set on its own, so a reader must
        /// assign both to keep them matched.
        /// </summary>
        private float minCellVolt;
        public float MinCellVolt
        {
            get { return minCellVolt; }
            set
            {
                minCellVolt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MinCellVolt"));
            }
        }
        private int minCellVoltIndex;
        public int MinCellVoltIndex
        {
            get { return minCellVoltIndex; }
            set
            {
                minCellVoltIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MinCellVoltIndex"));
            }
        }
        private float maxCellTmpr;
        public float MaxCellTmpr
        {
            get { return maxCellTmpr; }
            set
            {
                maxCellTmpr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxCellTmpr"));
            }
        }
        private int maxCellTmprIndex;
        public int MaxCellTmprIndex
        {
            get { return maxCellTmprIndex; }
            set
            {
                maxCellTmprIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxCellTmprIndex"));
            }
        }
        private float minCellTmpr;
        public float MinCellTmpr
        {
            get { return minCellTmpr; }
            set
            {
                minCellTmpr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MinCellTmpr"));
            }
        }
        private int minCellTmprIndex;
        public int MinCellTmprIndex
        {
            get { return minCellTmprIndex; }
            set
            {
                minCellTmprIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MinCellTmprIndex"));
            }
        }
        /// <summary>
        /// All three StateVar lists are empty after the index constructor and null after the
        /// parameterless one.
        /// </summary>
        public List<StateVar> gbStateList;
        public List<StateVar> teleStateList;
        public List<StateVar> normalStateList;
    }
}
