/*
 * Holds the bindable state for the battery monitor: link status, settings of the loaded protocol,
 * values of the pack on display, flags for running jobs, and gauge range bounds for voltage and
 * current. Almost every member is a private field behind a public property whose setter stores the
 * value and then raises PropertyChanged under that property's own name through OnPropertyChanged.
 * No setter compares the old and new values, so assigning the same value still raises a notice.
 * LinkStatus is the one setter that also raises notices for the four read-only booleans derived
 * from it. The static list and the static UpdateAppSetting do not touch instance state and raise
 * no notices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using DevExpress.Xpf.Gauges;

namespace BatteryMonitor
{
    /// <summary>
    /// The view model that the main window and every dialog share: link state, protocol settings
    /// of the loaded file, the values of the displayed pack and the state of the running jobs.
    /// </summary>
    public class StudioCtrl : INotifyPropertyChanged
    {
        /// <summary>
        /// 20 pack slots, rebuilt on each protocol load.
        /// </summary>
        public static List<PackInfoVar> packInfoList = new List<PackInfoVar>();

        /// <summary>
        /// Subscribers match notices by the name string carried in the event arguments. Every
        /// string passed below must therefore spell its property's name exactly, including the
        /// lowercase reqDispPackIndex, or bindings on that property will not refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter in this class funnels through here. Callers build the event arguments
        /// themselves, so one assignment can announce several names, as LinkStatus does.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscriber attached the delegate is null, and the check turns the call into
            // a no-op instead of a NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// Adds or replaces the keys in the appSettings of the exe's config file and saves it.
        /// </summary>
        public static void UpdateAppSetting(List<KeyValuePair<string, string>> keyValues)
        {
            // ConfigurationUserLevel.None opens the configuration file that belongs to the running
            // executable, not a per-user file, so the keys are written where every user of that
            // installation reads them.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Keys are applied in list order. If a key appears twice, the first occurrence adds it
            // and the later one overwrites it, so the last value wins. For example,
            // ("Port","COM1") then ("Port","COM3") leaves Port set to COM3. An empty list changes
            // no settings but still reaches the save and refresh below.
            foreach (KeyValuePair<string, string> keyValue in keyValues)
            {
                // Looking the key up first matters because adding a key that already exists would
                // not replace its value. Existing entries are updated in place and only missing
                // ones are added.
                if (config.AppSettings.Settings[keyValue.Key] != null)
                    config.AppSettings.Settings[keyValue.Key].Value = keyValue.Value;
                else
                    config.AppSettings.Settings.Add(keyValue.Key, keyValue.Value);
            }
            // ConfigurationSaveMode.Modified writes only the settings that changed, leaving the
            // rest of the file as it was.
            config.Save(ConfigurationSaveMode.Modified);
            // ConfigurationManager caches sections after the first read. Refreshing appSettings
            // makes the next read through ConfigurationManager.AppSettings load the values just
            // saved instead of the cached ones.
            ConfigurationManager.RefreshSection("appSettings");
        }

        #region 通信连接状态
        /// <summary>
        /// Starts as LINK_OFF, so before any assignment LinkOff reads true and Linking, LinkOn and
        /// Breaking read false.
        /// </summary>
        private LinkStatusEnum linkStatus = LinkStatusEnum.LINK_OFF;
        public LinkStatusEnum LinkStatus
        {
            get { return linkStatus; }
            // Besides LinkStatus, this setter raises notices for LinkOff, Linking, LinkOn and
            // Breaking. Those four have no setters or fields of their own, so this is the only
            // point where their bindings learn that their value may have changed. Removing any of
            // these notices would leave the matching boolean stale in the view until it is read
            // again.
            set
            {
                linkStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LinkStatus"));
                OnPropertyChanged(new PropertyChangedEventArgs("LinkOff"));
                OnPropertyChanged(new PropertyChangedEventArgs("Linking"));
                OnPropertyChanged(new PropertyChangedEventArgs("LinkOn"));
                OnPropertyChanged(new PropertyChangedEventArgs("Breaking"));
            }
        }
        /// <summary>
        /// LinkOff, Linking, LinkOn and Breaking each compare the single stored linkStatus with one
        /// enum member. Their values are computed on every read and are never stored. A new enum
        /// member needs its own read-only property here plus a matching notice in the LinkStatus
        /// setter.
        /// </summary>
        public bool LinkOff
        {
            get { return linkStatus == LinkStatusEnum.LINK_OFF; }
        }
        public bool Linking
        {
            get { return linkStatus == LinkStatusEnum.LINKING; }
        }
        public bool LinkOn
        {
            get { return linkStatus == LinkStatusEnum.LINK_ON; }
        }
        public bool Breaking
        {
            get { return linkStatus == LinkStatusEnum.BREAKING; }
        }
        #endregion

        /// <summary>
        /// The refresh interval, FreshDuty seconds.
        /// </summary>
        public TimeSpan FreshDutyTimeSpan
        {
            // Converts the whole-second FreshDuty into a TimeSpan on every read. With the default
            // FreshDuty of 2, this yields a span of 2 seconds. A value of 0 gives TimeSpan.Zero,
            // and nothing here rejects negative values. No notice is raised under this name when
            // FreshDuty changes, so bindings on it pick up a new value only when they read it
            // again.
            get { return TimeSpan.FromSeconds(FreshDuty); }
        }

        #region 程序、协议和数据
        /// <summary>
        /// Starts with a fixed text and can be replaced like any other property, raising
        /// SoftWareName.
        /// </summary>
        private string softWareName = "BatteryMonitor";
        public string SoftWareName
        {
            get { return softWareName; }
            set
            {
                softWareName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SoftWareName"));
            }
        }
        /// <summary>
        /// Administrator and SnAdmin are plain flags that start false. Nothing in this class sets
        /// them or ties one to the other.
        /// </summary>
        private bool administrator;
        public bool Administrator
        {
            get { return administrator; }
            set
            {
                administrator = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Administrator"));
            }
        }
        private bool snAdmin;
        public bool SnAdmin
        {
            get { return snAdmin; }
            set
            {
                snAdmin = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SnAdmin"));
            }
        }
        /// <summary>
        /// Starts as a fresh ProtocolCommand, so the property is not null before any assignment.
        /// Replacing the object raises ProtocolCmd, but changing members inside the existing object
        /// raises nothing from this class.
        /// </summary>
        private ProtocolCommand protocolCmd = new ProtocolCommand();
        public ProtocolCommand ProtocolCmd
        {
            get { return protocolCmd; }
            set
            {
                protocolCmd = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ProtocolCmd"));
            }
        }
        /// <summary>
        /// ProtocolLoaded, ParamLoaded and CommPortSelected start false and are set independently.
        /// This class does not derive one from another or check them before other properties are
        /// used.
        /// </summary>
        private bool protocolLoaded;
        public bool ProtocolLoaded
        {
            get { return protocolLoaded; }
            set
            {
                protocolLoaded = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ProtocolLoaded"));
            }
        }
        private bool paramLoaded;
        public bool ParamLoaded
        {
            get { return paramLoaded; }
            set
            {
                paramLoaded = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ParamLoaded"));
            }
        }
        private bool commPortSelected;
        public bool CommPortSelected
        {
            get { return commPortSelected; }
            set
            {
                commPortSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CommPortSelected"));
            }
        }
        /// <summary>
        /// The host protocol file name, name and version text all start as null. Code that reads
        /// them before they are assigned has to allow for null.
        /// </summary>
        private string hostProtocolFileName;
        public string HostProtocolFileName
        {
            get { return hostProtocolFileName; }
            set
            {
                hostProtocolFileName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HostProtocolFileName"));
            }
        }
        private string hostProtocolName;
        public string HostProtocolName
        {
            get { return hostProtocolName; }
            set
            {
                hostProtocolName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HostProtocolName"));
            }
        }
        private string hostProtocolVerStr;
        public string HostProtocolVerStr
        {
            get { return hostProtocolVerStr; }
            set
            {
                hostProtocolVerStr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HostProtocolVerStr"));
            }
        }
        /// <summary>
        /// Starts at the enum's zero value, since no initializer is given.
        /// </summary>
        private RemoteFreshMode freshMode;
        public RemoteFreshMode FreshMode
        {
            get { return freshMode; }
            set
            {
                freshMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreshMode"));
            }
        }
        /// <summary>
        /// Default of 2. It is the source for FreshDutyTimeSpan, which interprets it as seconds.
        /// </summary>
        private int freshDuty = 2;
        public int FreshDuty
        {
            get { return freshDuty; }
            set
            {
                freshDuty = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreshDuty"));
            }
        }
        /// <summary>
        /// Starts at 0. Like the other int settings here, it has no range check, so any int,
        /// including zero or a negative value, is stored as given.
        /// </summary>
        private int loopDispDuty;
        public int LoopDispDuty
        {
            get { return loopDispDuty; }
            set
            {
                loopDispDuty = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LoopDispDuty"));
            }
        }
        /// <summary>
        /// DispLoopScan, AutoFlash and TimeUpdate are independent flags that start false. Setting
        /// one never changes another.
        /// </summary>
        private bool dispLoopScan;
        public bool DispLoopScan
        {
            get { return dispLoopScan; }
            set
            {
                dispLoopScan = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DispLoopScan"));
            }
        }
        private bool autoFlash;
        public bool AutoFlash
        {
            get { return autoFlash; }
            set
            {
                autoFlash = value;
                OnPropertyChanged(new PropertyChangedEventArgs("AutoFlash"));
            }
        }
        private bool timeUpdate;
        public bool TimeUpdate
        {
            get { return timeUpdate; }
            set
            {
                timeUpdate = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TimeUpdate"));
            }
        }
        /// <summary>
        /// Stored as an unsigned 32-bit value, so it cannot hold a negative number, and it starts
        /// at 0.
        /// </summary>
        private uint packsScanFlag;
        public uint PacksScanFlag
        {
            get { return packsScanFlag; }
            set
            {
                packsScanFlag = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PacksScanFlag"));
            }
        }
        /// <summary>
        /// Starts at 0. This class does not check it against the size of packInfoList or against
        /// any pack index.
        /// </summary>
        private int totalPackCnt;
        public int TotalPackCnt
        {
            get { return totalPackCnt; }
            set
            {
                totalPackCnt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TotalPackCnt"));
            }
        }
        /// <summary>
        /// The requested display index is held separately from CurDispPackIndex. Nothing here
        /// copies one into the other, so they differ until some other code assigns both.
        /// </summary>
        private int _reqDispPackIndex;
        public int reqDispPackIndex
        {
            get { return _reqDispPackIndex; }
            set
            {
                _reqDispPackIndex = value;
                // The notice name is lowercase here because the property itself is named
                // reqDispPackIndex. Both must change together if either is renamed.
                OnPropertyChanged(new PropertyChangedEventArgs("reqDispPackIndex"));
            }
        }
        private int curDispPackIndex;
        public int CurDispPackIndex
        {
            get { return curDispPackIndex; }
            set
            {
                curDispPackIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurDispPackIndex"));
            }
        }
        /// <summary>
        /// The pack index for communication is an int, while CurCommPackAdr is a byte limited to 0
        /// to 255. This class does not keep the two consistent.
        /// </summary>
        private int curCommPackIndex;
        public int CurCommPackIndex
        {
            get { return curCommPackIndex; }
            set
            {
                curCommPackIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurCommPackIndex"));
            }
        }
        private byte curCommPackAdr;
        public byte CurCommPackAdr
        {
            get { return curCommPackAdr; }
            set
            {
                curCommPackAdr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurCommPackAdr"));
            }
        }
        /// <summary>
        /// Starts at 0 with no upper bound or reset logic here. Counting up through the property
        /// raises a notice on every step.
        /// </summary>
        private int rcvTimeoutErrCount;
        public int RcvTimeoutErrCount
        {
            get { return rcvTimeoutErrCount; }
            set
            {
                rcvTimeoutErrCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("RcvTimeoutErrCount"));
            }
        }
        /// <summary>
        /// A byte, so it holds 0 to 255. RemoteSoftwareVer further down is a full int.
        /// </summary>
        private byte remoteProtocolVer;
        public byte RemoteProtocolVer
        {
            get { return remoteProtocolVer; }
            set
            {
                remoteProtocolVer = value;
                OnPropertyChanged(new PropertyChangedEventArgs("RemoteProtocolVer"));
            }
        }
        /// <summary>
        /// RemoteModualName and RemoteFactureName start as null.
        /// </summary>
        private string remoteModualName;
        public string RemoteModualName
        {
            get { return remoteModualName; }
            set
            {
                remoteModualName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("RemoteModualName"));
            }
        }
        private string remoteFactureName;
        public string RemoteFactureName
        {
            get { return remoteFactureName; }
            set
            {
                remoteFactureName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("RemoteFactureName"));
            }
        }
        private int remoteSoftwareVer;
        public int RemoteSoftwareVer
        {
            get { return remoteSoftwareVer; }
            set
            {
                remoteSoftwareVer = value;
                OnPropertyChanged(new PropertyChangedEventArgs("RemoteSoftwareVer"));
            }
        }
        /// <summary>
        /// Unlike the other string properties, it starts as an empty string rather than null, so it
        /// stays non-null until something assigns null.
        /// </summary>
        private string paraModualName = string.Empty;
        public string ParaModualName
        {
            get { return paraModualName; }
            set
            {
                paraModualName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ParaModualName"));
            }
        }
        /// <summary>
        /// BoardSN, BatSN and BoardDateTimeStr start as null. They are held as text only and are
        /// not parsed or validated here.
        /// </summary>
        private string boardSN;
        public string BoardSN
        {
            get { return boardSN; }
            set
            {
                boardSN = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BoardSN"));
            }
        }
        private string batSN;
        public string BatSN
        {
            get { return batSN; }
            set
            {
                batSN = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BatSN"));
            }
        }
        private string boardDateTimeStr;
        public string BoardDateTimeStr
        {
            get { return boardDateTimeStr; }
            set
            {
                boardDateTimeStr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BoardDateTimeStr"));
            }
        }
        /// <summary>
        /// Both strings start as null. Nothing here limits which text they may hold.
        /// </summary>
        private string cP_MeterTmprType;
        public string CP_MeterTmprType
        {
            get { return cP_MeterTmprType; }
            set
            {
                cP_MeterTmprType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_MeterTmprType"));
            }
        }
        private string cP_ParaTmprType;
        public string CP_ParaTmprType
        {
            get { return cP_ParaTmprType; }
            set
            {
                cP_ParaTmprType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_ParaTmprType"));
            }
        }
        /// <summary>
        /// These four CP_ flags start false and are stored without effect inside this class.
        /// </summary>
        private bool cP_IgnoreCheckRTN;
        public bool CP_IgnoreCheckRTN
        {
            get { return cP_IgnoreCheckRTN; }
            set
            {
                cP_IgnoreCheckRTN = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_IgnoreCheckRTN"));
            }
        }
        private bool cP_IgnoreCheckLEN;
        public bool CP_IgnoreCheckLEN
        {
            get { return cP_IgnoreCheckLEN; }
            set
            {
                cP_IgnoreCheckLEN = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_IgnoreCheckLEN"));
            }
        }
        private bool cP_IgnoreTeleMeterPackNum;
        public bool CP_IgnoreTeleMeterPackNum
        {
            get { return cP_IgnoreTeleMeterPackNum; }
            set
            {
                cP_IgnoreTeleMeterPackNum = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_IgnoreTeleMeterPackNum"));
            }
        }
        private bool cP_IgnoreTeleMeterDataFlag;
        public bool CP_IgnoreTeleMeterDataFlag
        {
            get { return cP_IgnoreTeleMeterDataFlag; }
            set
            {
                cP_IgnoreTeleMeterDataFlag = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_IgnoreTeleMeterDataFlag"));
            }
        }
        /// <summary>
        /// Starts at 0.0f. Nothing here guards against a zero or negative scale.
        /// </summary>
        private float cP_CapacityScale;
        public float CP_CapacityScale
        {
            get { return cP_CapacityScale; }
            set
            {
                cP_CapacityScale = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_CapacityScale"));
            }
        }
        /// <summary>
        /// Both capacity name strings start as null.
        /// </summary>
        private string cP_CurCapacityName;
        public string CP_CurCapacityName
        {
            get { return cP_CurCapacityName; }
            set
            {
                cP_CurCapacityName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_CurCapacityName"));
            }
        }
        private string cP_TotalCapacityName;
        public string CP_TotalCapacityName
        {
            get { return cP_TotalCapacityName; }
            set
            {
                cP_TotalCapacityName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_TotalCapacityName"));
            }
        }
        /// <summary>
        /// CP_BitParaStartIndex and CP_BitParaByteNum both start at 0. No check here keeps them
        /// non-negative or consistent with BitParaCnt.
        /// </summary>
        private int cP_BitParaStartIndex;
        public int CP_BitParaStartIndex
        {
            get { return cP_BitParaStartIndex; }
            set
            {
                cP_BitParaStartIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_BitParaStartIndex"));
            }
        }
        private int cP_BitParaByteNum;
        public int CP_BitParaByteNum
        {
            get { return cP_BitParaByteNum; }
            set
            {
                cP_BitParaByteNum = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CP_BitParaByteNum"));
            }
        }
        /// <summary>
        /// Both display switches start false.
        /// </summary>
        private bool isDisplayEnvTmp;
        public bool IsDisplayEnvTmp
        {
            get { return isDisplayEnvTmp; }
            set
            {
                isDisplayEnvTmp = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsDisplayEnvTmp"));
            }
        }
        private bool isDisplayPwrTmp;
        public bool IsDisplayPwrTmp
        {
            get { return isDisplayPwrTmp; }
            set
            {
                isDisplayPwrTmp = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsDisplayPwrTmp"));
            }
        }
        /// <summary>
        /// IntParaCnt, ByteParaCnt and BitParaCnt start at 0 and are set independently, with no
        /// total kept here.
        /// </summary>
        private int intParaCnt;
        public int IntParaCnt
        {
            get { return intParaCnt; }
            set
            {
                intParaCnt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IntParaCnt"));
            }
        }
        private int byteParaCnt;
        public int ByteParaCnt
        {
            get { return byteParaCnt; }
            set
            {
                byteParaCnt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ByteParaCnt"));
            }
        }
        private int bitParaCnt;
        public int BitParaCnt
        {
            get { return bitParaCnt; }
            set
            {
                bitParaCnt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BitParaCnt"));
            }
        }
        /// <summary>
        /// UploadingAllParas, UploadingAllHistoryWarn and NextHistoryWarn start false. This class
        /// does not stop more than one of them from being true at once.
        /// </summary>
        private bool uploadingAllParas;
        public bool UploadingAllParas
        {
            get { return uploadingAllParas; }
            set
            {
                uploadingAllParas = value;
                OnPropertyChanged(new PropertyChangedEventArgs("UploadingAllParas"));
            }
        }
        private bool uploadingAllHistoryWarn;
        public bool UploadingAllHistoryWarn
        {
            get { return uploadingAllHistoryWarn; }
            set
            {
                uploadingAllHistoryWarn = value;
                OnPropertyChanged(new PropertyChangedEventArgs("UploadingAllHistoryWarn"));
            }
        }
        private bool nextHistoryWarn;
        public bool NextHistoryWarn
        {
            get { return nextHistoryWarn; }
            set
            {
                nextHistoryWarn = value;
                OnPropertyChanged(new PropertyChangedEventArgs("NextHistoryWarn"));
            }
        }
        /// <summary>
        /// LogFrameEnable and IsHexDisplay start false.
        /// </summary>
        private bool logFrameEnable;
        public bool LogFrameEnable
        {
            get { return logFrameEnable; }
            set
            {
                logFrameEnable = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LogFrameEnable"));
            }
        }
        private bool isHexDisplay;
        public bool IsHexDisplay
        {
            get { return isHexDisplay; }
            set
            {
                isHexDisplay = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsHexDisplay"));
            }
        }
        /// <summary>
        /// Created with a table name but no columns or rows. Assigning a new table raises
        /// FrameRecordTable, while adding rows to the existing table raises only the DataTable's
        /// own events, not this class's PropertyChanged.
        /// </summary>
        private DataTable frameRecordTable = new DataTable("FrameRecordTable");
        public DataTable FrameRecordTable
        {
            get { return frameRecordTable; }
            set
            {
                frameRecordTable = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FrameRecordTable"));
            }
        }
        /// <summary>
        /// DigitRecording starts false and DigitRecordCount starts at 0. The count is not reset or
        /// incremented here when the flag changes.
        /// </summary>
        private bool digitRecording;
        public bool DigitRecording
        {
            get { return digitRecording; }
            set
            {
                digitRecording = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DigitRecording"));
            }
        }
        private int digitRecordCount;
        public int DigitRecordCount
        {
            get { return digitRecordCount; }
            set
            {
                digitRecordCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DigitRecordCount"));
            }
        }
        /// <summary>
        /// Starts as null until a file name is assigned.
        /// </summary>
        private string digitRecordSyncFileName;
        public string DigitRecordSyncFileName
        {
            get { return digitRecordSyncFileName; }
            set
            {
                digitRecordSyncFileName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DigitRecordSyncFileName"));
            }
        }
        /// <summary>
        /// The only boolean here that starts true.
        /// </summary>
        private bool compactWarn = true;
        public bool CompactWarn
        {
            get { return compactWarn; }
            set
            {
                compactWarn = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CompactWarn"));
            }
        }
        /// <summary>
        /// This and the other ObservableCollection properties below start as null, since none is
        /// created here. Code that adds items before a collection is assigned would get a
        /// NullReferenceException.
        /// </summary>
        private ObservableCollection<DigitVar> batCellListbox;
        public ObservableCollection<DigitVar> BatCellListbox
        {
            get { return batCellListbox; }
            // Assigning a new collection raises this property's notice. Adding or removing items
            // in an existing ObservableCollection raises only its own CollectionChanged, not this
            // class's PropertyChanged.
            set
            {
                batCellListbox = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BatCellListbox"));
            }
        }
        private ObservableCollection<DigitVar> batTmprListbox;
        public ObservableCollection<DigitVar> BatTmprListbox
        {
            get { return batTmprListbox; }
            set
            {
                batTmprListbox = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BatTmprListbox"));
            }
        }
        private ObservableCollection<DigitVar> customizeListBox;
        public ObservableCollection<DigitVar> CustomizeListBox
        {
            get { return customizeListBox; }
            set
            {
                customizeListBox = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CustomizeListBox"));
            }
        }
        private ObservableCollection<DigitVar> otherDataList;
        public ObservableCollection<DigitVar> OtherDataList
        {
            get { return otherDataList; }
            set
            {
                otherDataList = value;
                OnPropertyChanged(new PropertyChangedEventArgs("OtherDataList"));
            }
        }
        /// <summary>
        /// The two state collections are held separately. Nothing here moves an item from one to
        /// the other.
        /// </summary>
        private ObservableCollection<StateVar> normalStateListBox;
        public ObservableCollection<StateVar> NormalStateListBox
        {
            get { return normalStateListBox; }
            set
            {
                normalStateListBox = value;
                OnPropertyChanged(new PropertyChangedEventArgs("NormalStateListBox"));
            }
        }
        private ObservableCollection<StateVar> warnAndProtectStateListBox;
        public ObservableCollection<StateVar> WarnAndProtectStateListBox
        {
            get { return warnAndProtectStateListBox; }
            set
            {
                warnAndProtectStateListBox = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WarnAndProtectStateListBox"));
            }
        }
        /// <summary>
        /// The CAN and serial-port protocol lists are separate collections, both null until
        /// assigned.
        /// </summary>
        private ObservableCollection<CustomPotocolSwitchModel> canProtocolList;
        public ObservableCollection<CustomPotocolSwitchModel> CanProtocolList
        {
            get { return canProtocolList; }
            set
            {
                canProtocolList = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CanProtocolList"));
            }
        }
        private ObservableCollection<CustomPotocolSwitchModel> serialPortProtocolList;
        public ObservableCollection<CustomPotocolSwitchModel> SerialPortProtocolList
        {
            get { return serialPortProtocolList; }
            set
            {
                serialPortProtocolList = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SerialPortProtocolList"));
            }
        }
        /// <summary>
        /// Starts as null.
        /// </summary>
        private string workModeText;
        public string WorkModeText
        {
            get { return workModeText; }
            set
            {
                workModeText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WorkModeText"));
            }
        }
        /// <summary>
        /// BatSOCVar holds a DigitVar object, while BatterySOC below is a separate float. Setting
        /// one does not update the other.
        /// </summary>
        private DigitVar batSOCVar;
        public DigitVar BatSOCVar
        {
            get { return batSOCVar; }
            set
            {
                batSOCVar = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BatSOCVar"));
            }
        }
        private float batterySOC;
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
        /// Stored as given, not computed. If PackCellMaxVolt is 3.40 and PackCellMinVolt is 3.30,
        /// this stays at its last assigned value, not 0.10, unless other code assigns the
        /// difference.
        /// </summary>
        private float cellVoltDiff;
        public float CellVoltDiff
        {
            get { return cellVoltDiff; }
            set
            {
                cellVoltDiff = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CellVoltDiff"));
            }
        }
        /// <summary>
        /// Both header strings start as null and are not built from the cell indices here.
        /// </summary>
        private string maxVoltCellHeader;
        public string MaxVoltCellHeader
        {
            get { return maxVoltCellHeader; }
            set
            {
                maxVoltCellHeader = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxVoltCellHeader"));
            }
        }
        private string minVoltCellHeader;
        public string MinVoltCellHeader
        {
            get { return minVoltCellHeader; }
            set
            {
                minVoltCellHeader = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MinVoltCellHeader"));
            }
        }
        /// <summary>
        /// The maximum and minimum cell voltages and their indices are four separate properties.
        /// This class does not check that each index and its voltage belong to the same cell.
        /// </summary>
        private float packCellMaxVolt;
        public float PackCellMaxVolt
        {
            get { return packCellMaxVolt; }
            set
            {
                packCellMaxVolt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackCellMaxVolt"));
            }
        }
        private int packCellMaxIndex;
        public int PackCellMaxIndex
        {
            get { return packCellMaxIndex; }
            set
            {
                packCellMaxIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackCellMaxIndex"));
            }
        }
        private float packCellMinVolt;
        public float PackCellMinVolt
        {
            get { return packCellMinVolt; }
            set
            {
                packCellMinVolt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackCellMinVolt"));
            }
        }
        private int packCellMinIndex;
        public int PackCellMinIndex
        {
            get { return packCellMinIndex; }
            set
            {
                packCellMinIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackCellMinIndex"));
            }
        }
        /// <summary>
        /// Stored as given, like the maximum and minimum. It is not averaged from BatCellListbox
        /// here.
        /// </summary>
        private float packCellAvrVolt;
        public float PackCellAvrVolt
        {
            get { return packCellAvrVolt; }
            set
            {
                packCellAvrVolt = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PackCellAvrVolt"));
            }
        }
        #endregion

        #region 表盘范围
        /// <summary>
        /// The voltage gauge start and end values are ints that start at 0. This class does not
        /// require the start to be below the end.
        /// </summary>
        private int voltRangeStartValue;
        public int VoltRangeStartValue
        {
            get { return voltRangeStartValue; }
            set
            {
                voltRangeStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltRangeStartValue"));
            }
        }
        private int voltRangeEndValue;
        public int VoltRangeEndValue
        {
            get { return voltRangeEndValue; }
            set
            {
                voltRangeEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltRangeEndValue"));
            }
        }
        /// <summary>
        /// Unsigned, so it cannot be negative, and it starts at 0. It is stored without checking
        /// against the voltage range.
        /// </summary>
        private uint voltMajorIntervalCount;
        public uint VoltMajorIntervalCount
        {
            get { return voltMajorIntervalCount; }
            set
            {
                voltMajorIntervalCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltMajorIntervalCount"));
            }
        }
        /// <summary>
        /// The voltage gauge bounds come in start and end pairs, one pair per band: low protection,
        /// low warning, normal, high warning and high protection. Each pair is set on its own, and
        /// nothing here checks that the start is below the end or that neighbouring bands meet.
        /// </summary>
        private RangeValue voltLowProtStartValue;
        public RangeValue VoltLowProtStartValue
        {
            get { return voltLowProtStartValue; }
            set
            {
                voltLowProtStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltLowProtStartValue"));
            }
        }
        private RangeValue voltLowProtEndValue;
        public RangeValue VoltLowProtEndValue
        {
            get { return voltLowProtEndValue; }
            set
            {
                voltLowProtEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltLowProtEndValue"));
            }
        }
        private RangeValue voltLowWarnStartValue;
        public RangeValue VoltLowWarnStartValue
        {
            get { return voltLowWarnStartValue; }
            set
            {
                voltLowWarnStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltLowWarnStartValue"));
            }
        }
        private RangeValue voltLowWarnEndValue;
        public RangeValue VoltLowWarnEndValue
        {
            get { return voltLowWarnEndValue; }
            set
            {
                voltLowWarnEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltLowWarnEndValue"));
            }
        }
        private RangeValue voltNormalStartValue;
        public RangeValue VoltNormalStartValue
        {
            get { return voltNormalStartValue; }
            set
            {
                voltNormalStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltNormalStartValue"));
            }
        }
        private RangeValue voltNormalEndValue;
        public RangeValue VoltNormalEndValue
        {
            get { return voltNormalEndValue; }
            set
            {
                voltNormalEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltNormalEndValue"));
            }
        }
        /// <summary>
        /// High warning and high protection bounds follow the same start and end pattern as the low
        /// bands above, with no ordering enforced.
        /// </summary>
        private RangeValue voltHighWarnStartValue;
        public RangeValue VoltHighWarnStartValue
        {
            get { return voltHighWarnStartValue; }
            set
            {
                voltHighWarnStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltHighWarnStartValue"));
            }
        }
        private RangeValue voltHighWarnEndValue;
        public RangeValue VoltHighWarnEndValue
        {
            get { return voltHighWarnEndValue; }
            set
            {
                voltHighWarnEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltHighWarnEndValue"));
            }
        }
        private RangeValue voltHighProtStartValue;
        public RangeValue VoltHighProtStartValue
        {
            get { return voltHighProtStartValue; }
            set
            {
                voltHighProtStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltHighProtStartValue"));
            }
        }
        private RangeValue voltHighProtEndValue;
        public RangeValue VoltHighProtEndValue
        {
            get { return voltHighProtEndValue; }
            set
            {
                voltHighProtEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("VoltHighProtEndValue"));
            }
        }
        /// <summary>
        /// The current gauge bounds mirror the voltage set above: int start and end values, a major
        /// interval count and five banded RangeValue pairs. Voltage and current bounds are
        /// independent, so changing one gauge leaves the other as it was.
        /// </summary>
        private int curRangeStartValue;
        public int CurRangeStartValue
        {
            get { return curRangeStartValue; }
            set
            {
                curRangeStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurRangeStartValue"));
            }
        }
        private int curRangeEndValue;
        public int CurRangeEndValue
        {
            get { return curRangeEndValue; }
            set
            {
                curRangeEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurRangeEndValue"));
            }
        }
        /// <summary>
        /// Unsigned like VoltMajorIntervalCount, and it starts at 0.
        /// </summary>
        private uint curMajorIntervalCount;
        public uint CurMajorIntervalCount
        {
            get { return curMajorIntervalCount; }
            set
            {
                curMajorIntervalCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurMajorIntervalCount"));
            }
        }
        /// <summary>
        /// Current gauge band bounds, set pair by pair, with the same absence of ordering checks as
        /// the voltage bands.
        /// </summary>
        private RangeValue curLowProtStartValue;
        public RangeValue CurLowProtStartValue
        {
            get { return curLowProtStartValue; }
            set
            {
                curLowProtStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurLowProtStartValue"));
            }
        }
        private RangeValue curLowProtEndValue;
        public RangeValue CurLowProtEndValue
        {
            get { return curLowProtEndValue; }
            set
            {
                curLowProtEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurLowProtEndValue"));
            }
        }
        private RangeValue curLowWarnStartValue;
        public RangeValue CurLowWarnStartValue
        {
            get { return curLowWarnStartValue; }
            set
            {
                curLowWarnStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurLowWarnStartValue"));
            }
        }
        private RangeValue curLowWarnEndValue;
        public RangeValue CurLowWarnEndValue
        {
            get { return curLowWarnEndValue; }
            set
            {
                curLowWarnEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurLowWarnEndValue"));
            }
        }
        private RangeValue curNormalStartValue;
        public RangeValue CurNormalStartValue
        {
            get { return curNormalStartValue; }
            set
            {
                curNormalStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurNormalStartValue"));
            }
        }
        private RangeValue curNormalEndValue;
        public RangeValue CurNormalEndValue
        {
            get { return curNormalEndValue; }
            set
            {
                curNormalEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurNormalEndValue"));
            }
        }
        private RangeValue curHighWarnStartValue;
        public RangeValue CurHighWarnStartValue
        {
            get { return curHighWarnStartValue; }
            set
            {
                curHighWarnStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurHighWarnStartValue"));
            }
        }
        private RangeValue curHighWarnEndValue;
        public RangeValue CurHighWarnEndValue
        {
            get { return curHighWarnEndValue; }
            set
            {
                curHighWarnEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurHighWarnEndValue"));
            }
        }
        private RangeValue curHighProtStartValue;
        public RangeValue CurHighProtStartValue
        {
            get { return curHighProtStartValue; }
            set
            {
                curHighProtStartValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurHighProtStartValue"));
            }
        }
        /// <summary>
        /// The last bound of the current gauge. As with every setter here, assigning it raises only
        /// its own name, so other bands are not refreshed when it changes.
        /// </summary>
        private RangeValue curHighProtEndValue;
        public RangeValue CurHighProtEndValue
        {
            get { return curHighProtEndValue; }
            set
            {
                curHighProtEndValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurHighProtEndValue"));
            }
        }
        #endregion
    }
}
