/*
 * Main window state and protocol loading. The fields hold display lists bound to the view, PX
 * staging lists filled while decoding replies, protocol block layouts, parameter lists, record
 * tables, the serial port and the request queue that the partial class shares.
 * ProtocolFileTreatMain reads a protocol XML file and fills these fields in a fixed order, because
 * later sections resolve links by name against lists built earlier and the per-pack copies depend
 * on the meter and state lists. The remaining methods build the record tables, the LED blink
 * animations and the request frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;

using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO.Ports;
using System.Xml;
using Microsoft.Win32;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;
using System.Windows.Markup;
using BatteryMonitor.Properties;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.WindowsUI;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Charts;


namespace BatteryMonitor
{
    public partial class MainWindow : DXWindow
    {
        /// <summary>
        /// The dialog references are non-null only while the dialog is open; the modeless ones are
        /// reused instead of opening a second copy.
        /// </summary>
        private ParaManageDialog paraManageDialog = null;
        private FrameRecordDialog frameRecordDialog = null;
        private RealTimeRecordDialog realTimeRecordDialog = null;

        //定义LED动画
        private Storyboard TxdStoryBoard;
        /// <summary>
        /// LED storyboards built by InitCommStatusLedAnimation and started by BlinkCommStatus.
        /// </summary>
        private Storyboard RcvOkStoryBoard;
        private Storyboard RcvErrStoryBoard;

        //记录数据
        public DataRow realRecordDataRow;

        //基础设置
        private bool teleMeterFresh = false;


        /// <summary>
        /// Fetched from window resources in the constructor. DoWork and RunWorkerCompleted in this
        /// class run the exchange.
        /// </summary>
        public BackgroundWorker backgroundWorker;
        /// <summary>
        /// One-second tick that drives pack looping.
        /// </summary>
        public DispatcherTimer dispatcherTimer1; //统计定时器
        /// <summary>
        /// One-shot delay between automatic refresh requests.
        /// </summary>
        public DispatcherTimer freshDelayTimer;//通讯延时定时器
        /// <summary>
        /// Non-null while a link or upload progress dialog is open. RunWorkerCompleted reconnects
        /// after repeated timeouts only while this is null.
        /// </summary>
        public ProgressDialog progressDialog;
        public bool progressDialogCancel = false;
        public AdjustDialog adjustDialog = null;
        /// <summary>
        /// Non-null while a prompt window waits for a reply.
        /// </summary>
        public TransitionWindow operationPromptDialog = null;


        #region private ObservableCollection<DigitVar> displaytelemeterList
        /// <summary>
        /// Other-type meters that are not merged into the voltage or current display variables.
        /// </summary>
        private ObservableCollection<DigitVar> displaytelemeterList = new ObservableCollection<DigitVar>();
        #endregion

        #region   //统计数据变量
        /// <summary>
        /// The fixed display variables are fetched from XAML resources, the protocol file supplies
        /// their names, and meters with the same name are merged into them.
        /// </summary>
        DigitVar BatVoltDigitVar;//功率管理模块电压
        DigitVar BatAmpDigitVar;//功率管理模块电流
        DigitVar BatCurCapDigitVar;//功率管理模块电流容量
        DigitVar BatAllCapDigitVar;//功率管理模块设计容量
        /// <summary>
        /// Displayed cell max, average and min; their staging copies are the PX fields below.
        /// </summary>
        DigitVar cellMaxVoltDigit;
        DigitVar cellAvrVoltDigit;
        DigitVar cellMinVoltDigit;
        DigitVar EnvirTmprDigit;
        DigitVar PowerTmprDigit;
        DigitVar CyclesDigit;
        /// <summary>
        /// Placeholder shown in the compact warning list when nothing is active.
        /// </summary>
        StateVar NonWarnStateVar;
        #endregion

        #region //程序参数设置变量
        /// <summary>
        /// Shared state object bound as the grid's data context.
        /// </summary>
        public StudioCtrl studioCtrl = new StudioCtrl();
        /// <summary>
        /// Keys are parsed from hex in the protocol file.
        /// </summary>
        public Dictionary<int, string> modeTextDictionary = new Dictionary<int, string>();  //状态字和工作模式的对应关系
        public List<ParaIntVar> intParaList1;
        /// <summary>
        /// Used only as the first combo-box selection before the saved settings replace it.
        /// </summary>
        public string port;
        public int baudRate;
        public int dataBits;
        public StopBits stopBits;
        public Parity parity;
        private Storyboard linkStatusStoryBoard;
        public uint packsScanFlag;
        /// <summary>
        /// Read by checkBoxPack_Checked.
        /// </summary>
        public int totalPackCnt;


        /// <summary>
        /// Dispatcher of the thread that creates the window.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        #endregion


        #region //遥测数据项变量列表
        /// <summary>
        /// Displayed telemeter values, bound through studioCtrl.
        /// </summary>
        public ObservableCollection<DigitVar> teleMeterCellList = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> teleMeterTmprList = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> teleMeterOtherList = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> otherList = new ObservableCollection<DigitVar>();
        //下面用于保存数据中转
        public List<DigitVar> teleMeterCellListPX = new List<DigitVar>();
        /// <summary>
        /// The staging lists are separate copies filled by decoding, so replies from a pack that is
        /// not displayed leave the display unchanged.
        /// </summary>
        public List<DigitVar> teleMeterTmprListPX = new List<DigitVar>();
        public List<DigitVar> teleMeterOtherListPX = new List<DigitVar>();
        public List<DigitVar> teleMeterCustomizeListPX = new List<DigitVar>();
        //分段变化的遥测数据
        public List<ModuleInfo> teleMeterModules = new List<ModuleInfo>();
        public List<ModuleInfo> teleMeterModulesPX = new List<ModuleInfo>();

        #endregion
        #region //遥信数据项变量列表
        //协议块列表
        public List<ProtoclStateBlock> teleStateBlockList = new List<ProtoclStateBlock>();
        /// <summary>
        /// Meter block layout in protocol-file order; the decoder reads reply data in this order.
        /// </summary>
        public List<ProtoclMeterBlock> teleMeterBlockList = new List<ProtoclMeterBlock>();

        //最终状态列表
        public List<StateVar> gbStateList = new List<StateVar>();
        /// <summary>
        /// Display states; the PX copies below are filled by decoding.
        /// </summary>
        public List<StateVar> teleStateList = new List<StateVar>();

        //通信接收缓冲状态列表
        public List<StateVar> gbStateListPX = new List<StateVar>();
        public List<StateVar> teleStateListPX = new List<StateVar>();

        //界面显示数据源
        public ObservableCollection<StateVar> normalStateList = new ObservableCollection<StateVar>();
        /// <summary>
        /// Every non-"Normal" state, as the same objects that teleStateList holds.
        /// </summary>
        public ObservableCollection<StateVar> warnStateList = new ObservableCollection<StateVar>();
        /// <summary>
        /// The active subset shown in compact mode.
        /// </summary>
        public ObservableCollection<StateVar> warnOnList = new ObservableCollection<StateVar>();
        #endregion



        #region //遥控数据项变量列表
        public List<CtrlVar> teleCtrlList = new List<CtrlVar>();
        #endregion

        #region //参数数据项变量列表
        /// <summary>
        /// Integer parameters, followed in reply order by the byte parameters.
        /// </summary>
        public ObservableCollection<ParaIntVar> intParaList = new ObservableCollection<ParaIntVar>();
        public ObservableCollection<ParaBitVar> bitParaList = new ObservableCollection<ParaBitVar>();
        /// <summary>
        /// One byte-sized parameter per bit-parameter byte, named "BitGroup" plus its index.
        /// </summary>
        public ObservableCollection<ParaIntVar> bitParaGroupList = new ObservableCollection<ParaIntVar>();
        public List<ParaIntVar> adjustParaList = new List<ParaIntVar>();
        #endregion

        #region //记录数据变量列表
        /// <summary>
        /// Defines the order of the record columns from 6 on.
        /// </summary>
        public List<DigitVar> realRecordDataDefList = new List<DigitVar>();
        public DataTable realRecordDataTable = new DataTable("realRecordDataTable");
        public ObservableCollection<string> logInfoList = new ObservableCollection<string>();
        public DataTable recordframeTable = new DataTable("recordframeTable");
        /// <summary>
        /// Communication log entries added by addRecordFrame.
        /// </summary>
        public ObservableCollection<CommunicationRecord> recordframeList = new ObservableCollection<CommunicationRecord>();
        #endregion

        #region //历史告警变量列表
        /// <summary>
        /// History template lists, replaced rather than cleared on each protocol load.
        /// </summary>
        public List<DigitVar> historyRecordDigitList = new List<DigitVar>();
        public List<StateVar> HistoryRecordStateList = new List<StateVar>();
        public DataTable historyRecordDataTable = new DataTable("historyRecordDataTable");
        #endregion

        public SerialPort serialPort1 = new SerialPort();
        /// <summary>
        /// Frames waiting to be sent, one per completed exchange.
        /// </summary>
        private Queue<DataFrame> commReqQueue = new Queue<DataFrame>();

        //中转统计数据
        DigitVar PackVoltDigitVar = new DigitVar();
        /// <summary>
        /// Their names select each pack's voltage, current and capacity copies in XmlGetTeleMeter.
        /// </summary>
        DigitVar PackAmpDigitVar = new DigitVar();
        DigitVar PackCurCapDigitVar = new DigitVar();
        DigitVar PackAllCapDigitVar = new DigitVar();
        /// <summary>
        /// Staging cell statistics, copied to the displayed ones for the displayed pack.
        /// </summary>
        DigitVar cellMaxVoltDigitPX = new DigitVar();
        DigitVar cellAvrVoltDigitPX = new DigitVar();
        DigitVar cellMinVoltDigitPX = new DigitVar();
        /// <summary>
        /// These headers are read from resources when the window object is created.
        /// </summary>
        private string MaxVoltCellHeaderPX = (string)Application.Current.Resources["BackGround_MaxVolt"];
        private string MinVoltCellHeaderPX = (string)Application.Current.Resources["BackGround_MinVolt"];


        public ObservableCollection<StudioCtrl> tabSource = new ObservableCollection<StudioCtrl>();
        /// <summary>
        /// Port names are read once, when the window is created.
        /// </summary>
        private string[] ports = SerialPort.GetPortNames();
        /// <summary>
        /// Baud rates offered in the combo box.
        /// </summary>
        private int[] baudRateArray = new int[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        private int[] dataBitsArray = new int[] { 5, 6, 7, 8 };
        private int[] freshDutyArray = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        private int[] loopDispDutyArray = new int[] { 4, 5, 6, 7, 8, 9, 10, 20, 30, 60 };
        /// <summary>
        /// Ticks since the last pack step in loop scanning.
        /// </summary>
        private int scanDutyCount = 0;

        //协议文件读取和转换
        #region private string ProtocolFileTreatMain(string fileName,bool isReload = false)
        private string ProtocolFileTreatMain(string fileName, bool isReload = false)
        {
            // Any exception while loading is caught and its message returned. Lists filled before
            // the failure stay filled.
            string retMsg = string.Empty;
            try
            {
                // packInfoList is rebuilt by XmlGetTeleMeter and given its state copies by
                // XmlGetTeleState.
                StudioCtrl.packInfoList.Clear();
                XmlDocument xmlDoc = new XmlDocument();
                // XmlDocument decodes through the given reader, so the file is read as UTF-8. The
                // reader closes the file once it is loaded.
                using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open), Encoding.UTF8))
                    xmlDoc.Load(reader);
                //第一步 加载模块的基础信息
                XmlElement xmlRoot = xmlDoc.DocumentElement;
                // A missing node makes SelectSingleNode return null, so the access throws and its
                // message is returned.
                if ("Protocol" != xmlRoot.SelectSingleNode("filetype").InnerText)
                    throw new Exception((string)Application.Current.Resources["xml_NoProtocolFile"]);
                // basicConfig is read first because it sets the names that XmlGetTeleMeter uses to
                // merge meters into the fixed display variables.
                XmlGetBasic(xmlRoot.SelectSingleNode("basicConfig"));

                XmlGetTeleMeter(xmlRoot.SelectSingleNode("teleMeter_Group"));
                // Meters and controls load before states, because state links are looked up by
                // name in those lists; the history template uses the same lookup.
                XmlGetTeleCtrl(xmlRoot.SelectSingleNode("teleControl_Group"));
                XmlGetTeleState(xmlRoot.SelectSingleNode("teleSignal_Group"));
                XmlGetIntPara(xmlRoot.SelectSingleNode("int_para_Group"));
                XmlGetAdjustPara(xmlRoot.SelectSingleNode("adjust_para_Group"));
                // Bit parameters need bitParaGroupList, which XmlGetBitPara builds before reading
                // them.
                XmlGetBitPara(xmlRoot.SelectSingleNode("bit_para_Group"));
                LoadHistoryWarnTemplate(xmlRoot.SelectSingleNode("warnHistory"));
                LoadCanProtocolTemplate(xmlRoot.SelectSingleNode("canProtocol"));
                LoadSerialPortProtocolTemplate(xmlRoot.SelectSingleNode("serialPortProtocol"));
                // Skipped on reload; the caller rebuilds the table after switching language.
                if (!isReload)
                    InitRealTimeRecordDataTable();

                InitHistoryWarnDataTable();
            }
            catch (Exception ex)
            {
                retMsg = ex.Message;
            }

            if (retMsg == string.Empty)
            {
                // On success the displayed lists are handed to studioCtrl for binding.
                studioCtrl.ProtocolLoaded = true;
                studioCtrl.BatCellListbox = teleMeterCellList;
                studioCtrl.NormalStateListBox = normalStateList;
                studioCtrl.BatTmprListbox = teleMeterTmprList;
                studioCtrl.CustomizeListBox = otherList;
                studioCtrl.OtherDataList = displaytelemeterList;
            }
            else
            {
                // On failure the protocol is marked not loaded, which disables linking.
                studioCtrl.ProtocolLoaded = false;
                studioCtrl.HostProtocolFileName = "";
                studioCtrl.HostProtocolName = "";
                studioCtrl.HostProtocolVerStr = "";
            }
            // The path is stored whether or not the load succeeded.
            studioCtrl.HostProtocolFileName = fileName;
            CommandManager.InvalidateRequerySuggested();
            return retMsg;
        }
        #endregion
        #region private void XmlGetBasic(XmlNode group_node)
        private void XmlGetBasic(XmlNode group_node)
        {
            // protocolName, protocolVersion, freshMode, the two type strings and the four name
            // nodes are required; the later nodes are optional.
            studioCtrl.HostProtocolName = group_node.SelectSingleNode("protocolName").InnerText;
            studioCtrl.HostProtocolVerStr = group_node.SelectSingleNode("protocolVersion").InnerText;
            string freshModeStr = group_node.SelectSingleNode("freshMode").InnerText;
            // The mode text is compared with a resource string in the current language; any other
            // text selects interleaved mode.
            if (freshModeStr == (string)Application.Current.Resources["xml_BaseContinuous"])
                studioCtrl.FreshMode = RemoteFreshMode.连续;
            else
                studioCtrl.FreshMode = RemoteFreshMode.交错;
            studioCtrl.CP_MeterTmprType = group_node.SelectSingleNode("protocolMeterTmprType").InnerText;
            studioCtrl.CP_ParaTmprType = group_node.SelectSingleNode("protocolParaTmprType").InnerText;
            BatVoltDigitVar.VarName = group_node.SelectSingleNode("batVoltName").InnerText;
            BatAmpDigitVar.VarName = group_node.SelectSingleNode("batAmpName").InnerText;
            BatCurCapDigitVar.VarName = group_node.SelectSingleNode("batCurCapName").InnerText;
            BatAllCapDigitVar.VarName = group_node.SelectSingleNode("batAllCapName").InnerText;

            //如果节点存在且为1，表示不判断RTN
            XmlNode xmlNode = group_node.SelectSingleNode("ignoreCheckRTN");
            // Optional flags are on only for the text "1".
            if (xmlNode != null && xmlNode.InnerText == "1")
                studioCtrl.CP_IgnoreCheckRTN = true;
            else
                studioCtrl.CP_IgnoreCheckRTN = false;
            //如果节点存在且为1，表示不判断LEN
            xmlNode = group_node.SelectSingleNode("ignoreCheckLEN");
            if (xmlNode != null && xmlNode.InnerText == "1")
                studioCtrl.CP_IgnoreCheckLEN = true;
            else
                studioCtrl.CP_IgnoreCheckLEN = false;

            //是否显示环境温度
            XmlNode isEnvTmprNode = group_node.SelectSingleNode("isDisplayEnvTmp");
            if (isEnvTmprNode != null && isEnvTmprNode.InnerText == "1")
                studioCtrl.IsDisplayEnvTmp = true;
            else
                studioCtrl.IsDisplayEnvTmp = false;

            //是否显示功率温度
            XmlNode isPwrTmprNode = group_node.SelectSingleNode("isDisplayPwrTmp");
            if (isPwrTmprNode != null && isPwrTmprNode.InnerText == "1")
                studioCtrl.IsDisplayPwrTmp = true;
            else
                studioCtrl.IsDisplayPwrTmp = false;

            xmlNode = group_node.SelectSingleNode("ignoreTeleMeterPackNum");
            if (xmlNode != null && xmlNode.InnerText == "1")
                studioCtrl.CP_IgnoreTeleMeterPackNum = true;
            else
                studioCtrl.CP_IgnoreTeleMeterPackNum = false;

            xmlNode = group_node.SelectSingleNode("ignoreTeleMeterDataFlag");
            if (xmlNode != null && xmlNode.InnerText == "1")
                studioCtrl.CP_IgnoreTeleMeterDataFlag = true;
            else
                studioCtrl.CP_IgnoreTeleMeterDataFlag = false;

            XmlNode capacityScale = group_node.SelectSingleNode("capacityScale");
            float tempScale;

            // A missing or unparsable scale gives 1.
            if (capacityScale != null && float.TryParse(capacityScale.InnerText, out tempScale))
                studioCtrl.CP_CapacityScale = tempScale;
            else
                studioCtrl.CP_CapacityScale = 1;

            XmlNode isDisplayCurCapacity = group_node.SelectSingleNode("curCapacityName");
            // When the node is absent, the earlier name is kept.
            if (isDisplayCurCapacity != null)
                studioCtrl.CP_CurCapacityName = isDisplayCurCapacity.InnerText;

            XmlNode isDisplayTotalCapacity = group_node.SelectSingleNode("totalCapacityName");
            if (isDisplayTotalCapacity != null)
                studioCtrl.CP_TotalCapacityName = isDisplayTotalCapacity.InnerText;
        }
        #endregion
        #region private void XmlGetGauge(XmlNode group_node)
        private void XmlGetGauge(XmlNode group_node)
        {
            // Every gauge node is optional; a missing node or an unparsable number leaves the
            // studioCtrl value unchanged.
            int tmp_int;
            uint tmp_uint;
            //电压表盘
            XmlNode gauge_node = group_node.SelectSingleNode("voltGaugeRangeStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltRangeStartValue = tmp_int; }

            gauge_node = group_node.SelectSingleNode("voltGaugeRangeEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltRangeEndValue = tmp_int; }

            gauge_node = group_node.SelectSingleNode("voltGaugeMajorIntervalCount");
            if (gauge_node != null && uint.TryParse(gauge_node.InnerText, out tmp_uint))
            { studioCtrl.VoltMajorIntervalCount = tmp_uint; }

            gauge_node = group_node.SelectSingleNode("voltGaugeLowProtStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltLowProtStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeLowProtEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltLowProtEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeLowWarnStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltLowWarnStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeLowWarnEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltLowWarnEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeNormalStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltNormalStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeNormalEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltNormalEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeHighWarnStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltHighWarnStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeHighWarnEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltHighWarnEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeHighProtStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltHighProtStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("voltGaugeHighProtEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.VoltHighProtEndValue = new RangeValue(tmp_int); }
            //电流表盘
            gauge_node = group_node.SelectSingleNode("curGaugeRangeStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurRangeStartValue = tmp_int; }

            gauge_node = group_node.SelectSingleNode("curGaugeRangeEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurRangeEndValue = tmp_int; }

            gauge_node = group_node.SelectSingleNode("curGaugeMajorIntervalCount");
            if (gauge_node != null && uint.TryParse(gauge_node.InnerText, out tmp_uint))
            { studioCtrl.CurMajorIntervalCount = tmp_uint; }

            gauge_node = group_node.SelectSingleNode("curGaugeLowProtStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurLowProtStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeLowProtEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurLowProtEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeLowWarnStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurLowWarnStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeLowWarnEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurLowWarnEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeNormalStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurNormalStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeNormalEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurNormalEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeHighWarnStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurHighWarnStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeHighWarnEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurHighWarnEndValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeHighProtStartValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurHighProtStartValue = new RangeValue(tmp_int); }

            gauge_node = group_node.SelectSingleNode("curGaugeHighProtEndValue");
            if (gauge_node != null && int.TryParse(gauge_node.InnerText, out tmp_int))
            { studioCtrl.CurHighProtEndValue = new RangeValue(tmp_int); }
        }
        #endregion
        #region private void XmlGetTeleMeter(XmlNode group_node)
        private void XmlGetTeleMeter(XmlNode group_node)
        {
            // Builds the display lists and block layout, then 20 pack copies and the staging
            // copies.
            teleMeterCellList.Clear();
            teleMeterOtherList.Clear();
            teleMeterBlockList.Clear();
            teleMeterModules.Clear();
            teleMeterTmprList.Clear();
            otherList.Clear();

            XmlNodeList meterBlockList = group_node.SelectNodes("teleMeter_Block");
            foreach (XmlNode meterBlock_node in meterBlockList)
            {
                ProtoclMeterBlock meterBlockInfo = new ProtoclMeterBlock();
                // bool.Parse accepts "true" or "false" in any letter case and throws otherwise.
                meterBlockInfo.NumFieldEnable = bool.Parse(meterBlock_node.SelectSingleNode("NumFieldEnable").InnerText);
                meterBlockInfo.MeterNum = 0;
                meterBlockInfo.MeterType = meterBlock_node.SelectSingleNode("teleMeterType").InnerText;
                // Cell and other blocks start where their list currently ends, so several blocks
                // append; temperature blocks always start at 0.
                if (meterBlockInfo.MeterType == "Cell")
                    meterBlockInfo.MeterStart = teleMeterCellList.Count;
                else if (meterBlockInfo.MeterType == "Tmpr")
                    meterBlockInfo.MeterStart = 0;
                else
                    meterBlockInfo.MeterStart = teleMeterOtherList.Count;

                XmlNodeList meterNodeList = meterBlock_node.SelectNodes("teleMeterNode");
                foreach (XmlNode meter_node in meterNodeList)
                {
                    DigitVar telemeterItem = XmlNodeGetDigitVar(meter_node);
                    // A meter named like a fixed display variable is merged into it, and that same
                    // object goes into the list, so decoded values reach the gauges.
                    DigitVar existVar = GetExistDigitVar(telemeterItem.VarName);
                    if (existVar != null)
                    {
                        DigitVar.CopyTo(existVar, telemeterItem, existVar.IsExist);
                        telemeterItem = existVar;
                    }
                    if (meterBlockInfo.MeterType == "Cell")
                        teleMeterCellList.Add(telemeterItem);
                    else if (meterBlockInfo.MeterType == "Tmpr")
                        teleMeterTmprList.Add(telemeterItem);
                    else
                        teleMeterOtherList.Add(telemeterItem);

                    meterBlockInfo.MeterNum++;
                }
                teleMeterBlockList.Add(meterBlockInfo);
            }

            // Each of the 20 packs gets its own copies of the cell and other meters.
            for (int i = 0; i < 20; i++)
            {
                PackInfoVar pack = new PackInfoVar(i);
                foreach (DigitVar teleDVar in teleMeterCellList)
                {
                    DigitVar teleDVarPX = new DigitVar();
                    DigitVar.CopyTo(teleDVarPX, teleDVar, false);
                    pack.teleMeterCellList.Add(teleDVarPX);
                }
                foreach (DigitVar teleDVar in teleMeterOtherList)
                {
                    DigitVar teleDVarPX = new DigitVar();
                    DigitVar.CopyTo(teleDVarPX, teleDVar, false);
                    // Pack copies whose names match the Pack* variables become the pack's voltage,
                    // current and capacity references.
                    if (teleDVarPX.VarName == PackVoltDigitVar.VarName)
                        pack.voltDigitVar = teleDVarPX;
                    else if (teleDVarPX.VarName == PackAmpDigitVar.VarName)
                        pack.ampDigitVar = teleDVarPX;
                    else if (teleDVarPX.VarName == PackCurCapDigitVar.VarName)
                        pack.curCapDigitVar = teleDVarPX;
                    else if (teleDVarPX.VarName == PackAllCapDigitVar.VarName)
                        pack.allCapDigitVar = teleDVarPX;

                    pack.teleMeterOtherList.Add(teleDVarPX);
                }

                StudioCtrl.packInfoList.Add(pack);
            }

            // The staging copies match the display lists index for index.
            teleMeterCellListPX.Clear();
            foreach (DigitVar teleDVar in teleMeterCellList)
            {
                DigitVar teleDVarPX = new DigitVar();
                DigitVar.CopyTo(teleDVarPX, teleDVar, false);
                teleMeterCellListPX.Add(teleDVarPX);
            }

            teleMeterOtherListPX.Clear();
            foreach (DigitVar teleDVar in teleMeterOtherList)
            {
                DigitVar teleDVarPX = new DigitVar();
                DigitVar.CopyTo(teleDVarPX, teleDVar, false);
                teleMeterOtherListPX.Add(teleDVarPX);
            }

            teleMeterTmprListPX.Clear();
            foreach (DigitVar teleDVar in teleMeterTmprList)
            {
                DigitVar teleDVarPX = new DigitVar();
                DigitVar.CopyTo(teleDVarPX, teleDVar, false);
                teleMeterTmprListPX.Add(teleDVarPX);
            }

            displaytelemeterList.Clear();
            foreach (DigitVar var in teleMeterOtherList)
            {
                // Meters merged into the voltage or current variables carry IsExist true from
                // GetExistDigitVar and are left out of this list.
                if (!var.IsExist)
                    displaytelemeterList.Add(var);
            }
        }

        private DigitVar GetExistDigitVar(string varName)
        {
            DigitVar retVar;
            // Only voltage and current are flagged IsExist; the other fixed variables are returned
            // without the flag.
            if (varName == BatVoltDigitVar.VarName)
            {
                retVar = BatVoltDigitVar;
                retVar.IsExist = true;
            }
            else if (varName == BatAmpDigitVar.VarName)
            {
                retVar = BatAmpDigitVar;
                retVar.IsExist = true;
            }
            else if (varName == BatCurCapDigitVar.VarName)
                retVar = BatCurCapDigitVar;
            else if (varName == BatAllCapDigitVar.VarName)
                retVar = BatAllCapDigitVar;
            else if (varName == cellMaxVoltDigit.VarName)
                retVar = cellMaxVoltDigit;
            else if (varName == cellAvrVoltDigit.VarName)
                retVar = cellAvrVoltDigit;
            else if (varName == cellMinVoltDigit.VarName)
                retVar = cellMinVoltDigit;
            else if (varName == EnvirTmprDigit.VarName)
                retVar = EnvirTmprDigit;
            else if (varName == PowerTmprDigit.VarName)
                retVar = PowerTmprDigit;
            else if (varName == CyclesDigit.VarName)
                retVar = CyclesDigit;
            else
                retVar = null;

            return retVar;
        }
        #endregion
        #region private void XmlGetTeleCtrl(XmlNode group_node)
        private void XmlGetTeleCtrl(XmlNode group_node)
        {
            teleCtrlList.Clear();
            XmlNodeList nodeList = group_node.SelectNodes("teleControl");
            foreach (XmlNode signal_node in nodeList)
            {
                CtrlVar item = XmlNodeGetCtrlVar(signal_node);
                teleCtrlList.Add(item);
            }
        }
        private CtrlVar XmlNodeGetCtrlVar(XmlNode node)
        {
            // Negative or non-numeric indexes fail to parse, and a bit index of 8 or more throws
            // with the control's name.
            string name = node.SelectSingleNode("Name").InnerText;
            string ctrlType = node.SelectSingleNode("Type").InnerText;

            int byteIndex = (int)UInt32.Parse(node.SelectSingleNode("ByteIndex").InnerText);
            int bitIndex = (int)UInt32.Parse(node.SelectSingleNode("BitIndex").InnerText);
            if (!(bitIndex < 8))
                throw new Exception(string.Format("{0} BitIndex error", name));
            return new CtrlVar(name, byteIndex, bitIndex, ctrlType);
        }
        #endregion
        #region private void XmlGetTeleState(XmlNode group_node)
        private void XmlGetTeleState(XmlNode group_node)
        {
            teleStateList.Clear();
            gbStateList.Clear();
            normalStateList.Clear();
            warnStateList.Clear();

            teleStateBlockList.Clear();
            XmlNodeList signalBlockList = group_node.SelectNodes("teleSignal_block");
            foreach (XmlNode stateBlock_node in signalBlockList)
            {
                ProtoclStateBlock stateBlockInfo = new ProtoclStateBlock();
                stateBlockInfo.NumFieldEnable = bool.Parse(stateBlock_node.SelectSingleNode("NumFieldEnable").InnerText);
                stateBlockInfo.ByteNum = 0;
                stateBlockInfo.SignalType = stateBlock_node.SelectSingleNode("SignalType").InnerText;
                //GB类型
                if (stateBlockInfo.SignalType == "GB_Byte")
                {
                    XmlNodeList stateNodeList = stateBlock_node.SelectNodes("teleSignalGB");
                    foreach (XmlNode node in stateNodeList)
                    {
                        StateVar stateItem = XmlNodeGetStateVarGB(node);
                        gbStateList.Add(stateItem);
                        // Each GB node takes one byte.
                        stateBlockInfo.ByteNum += 1;
                    }
                }
                //扩展类型  EXT——BIT
                else if (stateBlockInfo.SignalType == "Ext_Bit")
                {
                    
                    // ByteNumAdjust is required for Ext_Bit blocks.
                    stateBlockInfo.ByteNumAdjust = int.Parse(stateBlock_node.SelectSingleNode("ByteNumAdjust").InnerText);
                    int maxByteIndex = 0;
                    XmlNodeList stateNodeList = stateBlock_node.SelectNodes("teleSignal");
                    foreach (XmlNode node in stateNodeList)
                    {
                        StateVar stateItem = XmlNodeGetStateVar(node);
                        teleStateList.Add(stateItem);
                        if (stateItem.ByteIndex > maxByteIndex)
                            maxByteIndex = stateItem.ByteIndex;

                        // Normal states linked to a digit variable are left out of the normal
                        // list; every other type goes to the warning list.
                        if (stateItem.StateType == "Normal")

                        {
                            if (stateItem.LinkDigitVar == null)//如果没有连接到数据模块就加入
                                normalStateList.Add(stateItem);
                        }
                        else
                            warnStateList.Add(stateItem);

                    }
                    
                    // The block's byte count is the highest byte index plus 1; for example,
                    // indexes 0 to 3 give 4.
                    stateBlockInfo.ByteNum = maxByteIndex + 1;
                }
                //工作状态
                else if (stateBlockInfo.SignalType == "Mode_Byte")
                {
                    // The mode table is cleared for each Mode_Byte block. Values are hex (for
                    // example, "1A" is 26), and a repeated value makes Add throw.
                    modeTextDictionary.Clear();
                    XmlNodeList stateNodeList = stateBlock_node.SelectNodes("modeText");
                    foreach (XmlNode node in stateNodeList)
                    {

                        int value = Convert.ToUInt16(node.SelectSingleNode("value").InnerText, 16);
                        modeTextDictionary.Add(value, node.SelectSingleNode("text").InnerText);
                    }
                    stateBlockInfo.ByteNum = 1;
                }
                teleStateBlockList.Add(stateBlockInfo);
            }


            // Every pack gets state copies made with StateVar.CopyToWithoutLink.
            foreach (PackInfoVar pvar in StudioCtrl.packInfoList)
            {
                foreach (StateVar stateItem in teleStateList)
                {
                    StateVar newItem = new StateVar();
                    StateVar.CopyToWithoutLink(newItem, stateItem);
                    pvar.teleStateList.Add(newItem);
                }
                foreach (StateVar stateItem in gbStateList)
                {
                    StateVar newItem = new StateVar();
                    StateVar.CopyToWithoutLink(newItem, stateItem);
                    pvar.gbStateList.Add(newItem);
                }
            }


            // The staging state lists are made the same way and match the display lists index for
            // index.
            teleStateListPX.Clear();
            foreach (StateVar stateItem in teleStateList)
            {
                StateVar newItem = new StateVar();
                StateVar.CopyToWithoutLink(newItem, stateItem);
                teleStateListPX.Add(newItem);
            }

            gbStateListPX.Clear();
            foreach (StateVar stateItem in gbStateList)
            {
                StateVar newItem = new StateVar();
                StateVar.CopyToWithoutLink(newItem, stateItem);
                gbStateListPX.Add(newItem);
            }
        }
        #endregion
        #region private void XmlGetAdjustPara(XmlNode group_node)
        private void XmlGetAdjustPara(XmlNode group_node)
        {
            adjustParaList.Clear();
            // View indexes run from 0 in file order.
            int i = 0;
            XmlNodeList nodeList = group_node.SelectNodes("int_para");
            foreach (XmlNode signal_node in nodeList)
            {
                ParaIntVar item = XmlNodeGetIntParaVar(signal_node);
                item.ViewIndex = i++;
                adjustParaList.Add(item);
            }
        }
        #endregion
        #region private void XmlGetIntPara(XmlNode group_node)
        private void XmlGetIntPara(XmlNode group_node)
        {
            intParaList.Clear();
            // View indexes run from 0 in file order.
            int i = 0;
            XmlNodeList nodeList = group_node.SelectNodes("int_para");
            foreach (XmlNode signal_node in nodeList)
            {
                ParaIntVar item = XmlNodeGetIntParaVar(signal_node);
                item.ViewIndex = i++;
                intParaList.Add(item);
            }
        }
        private ParaIntVar XmlNodeGetIntParaVar(XmlNode node)
        {
            // ParaIndex is hex; for example, "1A" is 26. A missing or unparsable Max gives
            // decimal.MaxValue (all 96 bits set), a missing Min gives decimal.MinValue, and a
            // missing Value gives 0.
            string name = node.SelectSingleNode("Name").InnerText;
            string unit = node.SelectSingleNode("UnitName").InnerText;
            int byteNum = (int)UInt32.Parse(node.SelectSingleNode("ByteNum").InnerText);
            decimal scale = decimal.Parse(node.SelectSingleNode("Scale").InnerText);
            int paraIndex = Convert.ToInt16(node.SelectSingleNode("ParaIndex").InnerText, 16);
            decimal maxValue;
            try { maxValue = decimal.Parse(node.SelectSingleNode("Max").InnerText); }
            catch { maxValue = new decimal(-1, -1, -1, false, 0); }
            decimal minValue;
            try { minValue = decimal.Parse(node.SelectSingleNode("Min").InnerText); }
            catch { minValue = new decimal(-1, -1, -1, true, 0); }
            decimal varValue;
            try { varValue = decimal.Parse(node.SelectSingleNode("Value").InnerText); }
            catch { varValue = 0; }

            return new ParaIntVar(name, unit, byteNum, scale, paraIndex, minValue, maxValue, varValue);
        }
        #endregion
        #region void XmlGetBitPara(XmlNode group_node)
        void XmlGetBitPara(XmlNode group_node)
        {
            //启用参数字节组
            studioCtrl.CP_BitParaStartIndex = Convert.ToUInt16(group_node.SelectSingleNode("bitParaStartIndex").InnerText, 16);
            // The start index (read on the previous line) is hex. One group parameter per byte is
            // created with index start+i, and each bit parameter is tied to the group at its
            // ByteIndex; an index outside the groups throws and fails the load.
            studioCtrl.CP_BitParaByteNum = (int)UInt32.Parse(group_node.SelectSingleNode("bitParaByteNum").InnerText);

            bitParaGroupList.Clear();
            for (int i = 0; i < studioCtrl.CP_BitParaByteNum; i++)
            {
                ParaIntVar item = new ParaIntVar("BitGroup" + i, "", 1, 1, studioCtrl.CP_BitParaStartIndex + i, 0, 0xff, 0);
                bitParaGroupList.Add(item);
            }
            bitParaList.Clear();
            XmlNodeList nodeList = group_node.SelectNodes("bit_para");
            foreach (XmlNode signal_node in nodeList)
            {
                ParaBitVar item = XmlNodeGetBitParaVar(signal_node);
                bitParaList.Add(item);
            }
        }
        private ParaBitVar XmlNodeGetBitParaVar(XmlNode node)
        {
            string name = node.SelectSingleNode("Name").InnerText;
            int byteIndex = (int)UInt32.Parse(node.SelectSingleNode("ByteIndex").InnerText);
            int bitIndex = (int)UInt32.Parse(node.SelectSingleNode("BitIndex").InnerText);
            return new ParaBitVar(name, byteIndex, bitIndex, bitParaGroupList[byteIndex]);
        }
        #endregion
        #region  LoadCanProtocolTemplate(XmlNode xmlNode)        
        private void LoadCanProtocolTemplate(XmlNode xmlNode)
        {
            // Entries start unselected.
            ObservableCollection<CustomPotocolSwitchModel> canTypeList = new ObservableCollection<CustomPotocolSwitchModel>();
            XmlNodeList nodeList = xmlNode.SelectNodes("canTypeBlock");
            foreach (XmlNode signal_node in nodeList)
            {
                canTypeList.Add(XmlNodeGetCustomCanVar(signal_node));
            }
            studioCtrl.CanProtocolList = canTypeList;
        }
        #endregion
        #region LoadSerialPortProtocolTemplate(XmlNode xmlNode)
        private void LoadSerialPortProtocolTemplate(XmlNode xmlNode)
        {
            ObservableCollection<CustomPotocolSwitchModel> canTypeList = new ObservableCollection<CustomPotocolSwitchModel>();
            XmlNodeList nodeList = xmlNode.SelectNodes("serialPortTypeBlock");
            foreach (XmlNode signal_node in nodeList)
            {
                canTypeList.Add(XmlNodeGetCustomCanVar(signal_node));
            }
            studioCtrl.SerialPortProtocolList = canTypeList;
        }
        #endregion
        #region  XmlNodeGetCustomCanVar(XmlNode node)
        private CustomPotocolSwitchModel XmlNodeGetCustomCanVar(XmlNode node)
        {
            string name = node.SelectSingleNode("Name").InnerText;
            int canType = (int)UInt32.Parse(node.SelectSingleNode("Type").InnerText);
            return new CustomPotocolSwitchModel(name, canType, false);
        }

        #endregion
        #region private void LoadHistoryWarnTemplate(XmlNode warnRoot)
        //加载历史告警模版
        private void LoadHistoryWarnTemplate(XmlNode warnRoot)
        {
            // The local list hides the warnStateList field, and both template fields get new list
            // objects.
            List<StateVar> warnStateList = new List<StateVar>();
            XmlNodeList nodeList = warnRoot.SelectNodes("teleSignal");
            foreach(XmlNode signal_node in nodeList)
            {
                warnStateList.Add(XmlNodeGetStateVar(signal_node));
            }
            List<DigitVar> meterList = new List<DigitVar>();
            XmlNodeList teleMeterNodeList = warnRoot.SelectNodes("teleMeter");
            foreach (XmlNode meter_node in teleMeterNodeList)
            {
                meterList.Add(XmlNodeGetDigitVar(meter_node));
            }
            HistoryRecordStateList = warnStateList;
            historyRecordDigitList = meterList;
        }


        #region private DigitVar XmlNodeGetDigitVar(XmlNode node)
        private DigitVar XmlNodeGetDigitVar(XmlNode node)
        {
            // All four nodes are required, and each number must parse.
            string name = node.SelectSingleNode("Name").InnerText;
            string unit = node.SelectSingleNode("UnitName").InnerText;
            int byteNum = (int)UInt32.Parse(node.SelectSingleNode("ByteNum").InnerText);
            
            float scale = float.Parse(node.SelectSingleNode("Scale").InnerText);
            return new DigitVar(name, unit, scale, byteNum);
        }
        #endregion
        #region private StateVar XmlNodeGetStateVar(XmlNode node)
        private StateVar XmlNodeGetStateVar(XmlNode node)
        {
            // Link nodes are optional: a missing node throws inside the try and leaves the link
            // null. Names are resolved against lists that are already loaded.
            string name = node.SelectSingleNode("Name").InnerText;
            string type = node.SelectSingleNode("Type").InnerText;
            int byteIndex = (int)UInt32.Parse(node.SelectSingleNode("ByteIndex").InnerText);
            int bitIndex = (int)UInt32.Parse(node.SelectSingleNode("BitIndex").InnerText);
            StateVar retItem = new StateVar(name, byteIndex, bitIndex, type, null, null);
            //协议文件里面定义的关联项注意要在这进行添加
            //遥测数据
            try
            {
                string telemeter = node.SelectSingleNode("LinkTeleMeterName").InnerText;
                retItem.LinkDigitVar = getLinkDigitVarByName(telemeter);
            }
            catch
            {
                retItem.LinkDigitVar = null;
            }
            try
            {
                string ctrlStr = node.SelectSingleNode("linkTeleCtrlName").InnerText;
                retItem.LinkCtrlVar = getLinkCtrlVarByName(ctrlStr);
            }
            catch
            {
                retItem.LinkCtrlVar = null;
            }
            return retItem;
        } 
        #endregion
        private StateVar XmlNodeGetStateVarGB(XmlNode node)
        {
            string name = node.SelectSingleNode("Name").InnerText;
            string type = node.SelectSingleNode("Type").InnerText;
            // GB states have no bit position; byte index 255 marks them.
            StateVar retItem = new StateVar(name, 255, 0, type, null, null);
            //协议GB节点也有可能定义了关联字段
            try
            {
                string telemeter = node.SelectSingleNode("LinkTeleMeterName").InnerText;
                retItem.LinkDigitVar = getLinkDigitVarByName(telemeter);
            }
            catch
            {
                retItem.LinkDigitVar = null;
            }
            try
            {
                string ctrlStr = node.SelectSingleNode("linkTeleCtrlName").InnerText;
                retItem.LinkCtrlVar = getLinkCtrlVarByName(ctrlStr);
            }
            catch
            {
                retItem.LinkCtrlVar = null;
            }
            return retItem;
        }
        #region findExistDigit
        private DigitVar getLinkDigitVarByName(string name)
        {
            // Searches the cell list, then temperature, then other; the first match wins.
            foreach (DigitVar v in teleMeterCellList)
            {
                if (v.VarName == name)
                    return v;
            }
            foreach (DigitVar v in teleMeterTmprList)
            {
                if (v.VarName == name)
                    return v;
            }
            foreach (DigitVar v in teleMeterOtherList)
            {
                if (v.VarName == name)
                    return v;
            }
            return null;
        }
        #endregion
        #region private CtrlVar getLinkCtrlVarByName(string name)
        private CtrlVar getLinkCtrlVarByName(string name)
        {
            foreach (CtrlVar v in teleCtrlList)
            {
                if (v.CtrlName == name)
                    return v;
            }
            return null;
        }
        #endregion
        #region private void LinkToTeleCtrlByName(StateVar stateVar, string teleMeterName)
        private void LinkToTeleCtrlByName(StateVar stateVar, string teleMeterName)
        {

        }
        #endregion
        #endregion

        #region //读取参数文件
        #region private void LoadParamValueFile(string fileName)
        private void LoadParamValueFile(string fileName)
        {
            // Throws on the wrong file type or a bad number; values set before that point remain.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);
            //第一步 加载模块的基础信息
            XmlElement xmlRoot = xmlDoc.DocumentElement;
            if ("Parameter" != xmlRoot.SelectSingleNode("filetype").InnerText)
                throw new Exception((string)Application.Current.Resources["xml_NoParamsFile"]);
            //读取模块名称
            studioCtrl.ParaModualName = xmlRoot.SelectSingleNode("modualName").InnerText;

            //读取数值型参数变量
            XmlNodeList para_nodeList = xmlRoot.SelectNodes("parameter");
            foreach (XmlNode para_node in para_nodeList)
            {
                // Parameters are matched by name, and names not in the protocol are ignored.
                string nameStr = para_node.SelectSingleNode("Name").InnerText;
                decimal valueDemi = decimal.Parse(para_node.SelectSingleNode("Value").InnerText);
                for (int i = 0; i < intParaList.Count; i++)
                {
                    if (nameStr == intParaList[i].VarName)
                    {
                        intParaList[i].VarValue = valueDemi;
                        break;
                    }
                }
            }
            //读取位参数变量
            int[] fileComBits_Sort = new int[bitParaGroupList.Count];
            // Groups missing from the file count as 0, so their bits become false.
            for (int i = 0; i < bitParaGroupList.Count; i++)
                fileComBits_Sort[i] = 0;
            XmlNodeList bit_para_group_nodeList = xmlRoot.SelectNodes("param_bit_group");
            foreach (XmlNode pbit_groupS_node in bit_para_group_nodeList)
            {
                string groupName = pbit_groupS_node.SelectSingleNode("Name").InnerText;
                // Group values are hex.
                int groupValue = Convert.ToUInt16(pbit_groupS_node.SelectSingleNode("Value").InnerText, 16);
                for (int i = 0; i < bitParaGroupList.Count; i++)
                {
                    if (groupName == bitParaGroupList[i].VarName)
                    {
                        fileComBits_Sort[i] = groupValue;
                        break;
                    }
                }
            }
            for (int i = 0; i < bitParaList.Count; i++)
            {
                ParaBitVar para = bitParaList[i];
                if (para.ByteIndex < bitParaGroupList.Count)
                {
                    if ((fileComBits_Sort[para.ByteIndex] & (1 << para.BitIndex)) != 0)
                        para.VarValue = true;
                    else
                        para.VarValue = false;
                }
            }
        }
        #endregion
        #endregion
        #region //数据表初始化
        #region private void InitHistoryWarnDataTable()
        //预制历史实时警报记录表结构
        private void InitHistoryWarnDataTable()
        {
            // Column captions come from the current language.
            historyRecordDataTable.Columns.Clear();

            DataColumn numColumn = new DataColumn((string)Application.Current.Resources["HistoryForm_Num"]);
            numColumn.DataType = Type.GetType("System.Int32");
            historyRecordDataTable.Columns.Add(numColumn);
            DataColumn dateColumn = new DataColumn((string)Application.Current.Resources["HistoryForm_Date"]);
            dateColumn.DataType = Type.GetType("System.DateTime");
            historyRecordDataTable.Columns.Add(dateColumn);
            DataColumn timeColumn = new DataColumn((string)Application.Current.Resources["HistoryForm_Time"]);
            timeColumn.DataType = Type.GetType("System.DateTime");
            historyRecordDataTable.Columns.Add(timeColumn);
            DataColumn modeColumn = new DataColumn((string)Application.Current.Resources["HistoryForm_Mode"]);
            modeColumn.DataType = Type.GetType("System.String");
            historyRecordDataTable.Columns.Add(modeColumn);
            DataColumn warnColumn = new DataColumn((string)Application.Current.Resources["HistoryForm_Warn"]);
            warnColumn.DataType = Type.GetType("System.String");
            historyRecordDataTable.Columns.Add(warnColumn);
            foreach (DigitVar var in historyRecordDigitList)
            {
                // Value columns are named "Name(Unit)" and must be unique within the table.
                DataColumn columnValue = new DataColumn($"{var.VarName}({var.VarUnit})");
                columnValue.DataType = Type.GetType("System.Single");
                historyRecordDataTable.Columns.Add(columnValue);
            }
            
        }
        #endregion

        #region private void InitRealTimeRecordDataTable()
        private void InitRealTimeRecordDataTable()
        {
            // Column order: row number, pack, date, time, mode, warnings, then the staging cells,
            // temperatures, others and the three cell statistics.
            realRecordDataDefList.Clear();

            foreach (DigitVar item in this.teleMeterCellListPX)
                realRecordDataDefList.Add(item);
            foreach (DigitVar item in this.teleMeterTmprListPX)
                realRecordDataDefList.Add(item);
            foreach (DigitVar item in this.teleMeterOtherListPX)
                realRecordDataDefList.Add(item);
            realRecordDataDefList.Add(cellMaxVoltDigitPX);
            realRecordDataDefList.Add(cellAvrVoltDigitPX);
            realRecordDataDefList.Add(cellMinVoltDigitPX);

            realRecordDataTable.Columns.Clear();

            DataColumn numColumn = new DataColumn((string)Application.Current.Resources["RealTimeForm_Num"]);
            numColumn.DataType = Type.GetType("System.Int32");
            realRecordDataTable.Columns.Add(numColumn);
            // The pack column's caption is fixed text.
            DataColumn packColumn = new DataColumn("Pack#");
            packColumn.DataType = Type.GetType("System.Int32");
            realRecordDataTable.Columns.Add(packColumn);
            DataColumn dateColumn = new DataColumn((string)Application.Current.Resources["RealTimeForm_Date"]);
            dateColumn.DataType = Type.GetType("System.DateTime");
            realRecordDataTable.Columns.Add(dateColumn);
            DataColumn timeColumn = new DataColumn((string)Application.Current.Resources["RealTimeForm_Time"]);
            timeColumn.DataType = Type.GetType("System.DateTime");
            realRecordDataTable.Columns.Add(timeColumn);
            DataColumn modeColumn = new DataColumn((string)Application.Current.Resources["RealTimeForm_Mode"]);
            modeColumn.DataType = Type.GetType("System.String");
            realRecordDataTable.Columns.Add(modeColumn);
            DataColumn warnColumn = new DataColumn((string)Application.Current.Resources["RealTimeForm_Warn"]);
            warnColumn.DataType = Type.GetType("System.String");
            realRecordDataTable.Columns.Add(warnColumn);
            foreach (DigitVar var in realRecordDataDefList)
            {
                DataColumn columnValue = new DataColumn($"{var.VarName}({var.VarUnit})");
                columnValue.DataType = Type.GetType("System.Single");
                realRecordDataTable.Columns.Add(columnValue);
            }
        }
        #endregion
        #endregion
        #region //设定通信指示灯动画
        private void InitCommStatusLedAnimation()
        {
            #region initColor 定义动画过程颜色
            // Transmit and good-receive blink green, errors blink red, and the off colour is fully
            // transparent.
            Color rcvErrOnColor = Color.FromArgb(0xff, 0xff, 0, 0);
            Color txdOnColor = Color.FromArgb(0xff, 0, 0xff, 0);
            Color rcvOkOnColor = Color.FromArgb(0xff, 0, 0xff, 0);

            Color blinkOffColor = Color.FromArgb(0, 0xff, 0xff, 0xff);


            #endregion

            // The LED stays on for 0.3 s after a transmit and 0.8 s after a reply.
            TxdStoryBoard = initBlinkLedStoryBoard("txdAnimatedBrush", txdOnColor, blinkOffColor, 0.3);
            RcvOkStoryBoard = initBlinkLedStoryBoard("rcvOkAnimatedBrush", rcvOkOnColor, blinkOffColor, 0.8);
            RcvErrStoryBoard = initBlinkLedStoryBoard("rcvErrAnimatedBrush", rcvErrOnColor, blinkOffColor, 0.8);
        }
        #region private Storyboard initBlinkLedStoryBoard(string solidBrushName, Color blinkOnColor, Color blinkOffColor)
        private Storyboard initBlinkLedStoryBoard(string solidBrushName, Color blinkOnColor, Color blinkOffColor, double seconds)
        {
            // One-second colour animation on the named brush: on at 0 s, off at the given time.
            // FillBehavior.Stop returns the brush to its base colour when the animation ends. The
            // brush is found by name when the storyboard begins with the window as its container.
            ColorAnimationUsingKeyFrames colorAnima = new ColorAnimationUsingKeyFrames();
            colorAnima.Duration = TimeSpan.FromSeconds(1);
            colorAnima.FillBehavior = FillBehavior.Stop;
            colorAnima.KeyFrames.Add(new DiscreteColorKeyFrame(blinkOnColor, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            colorAnima.KeyFrames.Add(new DiscreteColorKeyFrame(blinkOffColor, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds))));

            Storyboard.SetTargetName(colorAnima, solidBrushName);
            Storyboard.SetTargetProperty(colorAnima, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(colorAnima);
            return myStoryboard;
        }
        #endregion
        #endregion

        #region //点亮指示灯
        private void BlinkCommStatus(CommunicationStatus which)
        {
            // Any status other than Txd and RcvOk blinks the error LED.
            if (which == CommunicationStatus.Txd)
                TxdStoryBoard.Begin(this);
            else if (which == CommunicationStatus.RcvOk)
                RcvOkStoryBoard.Begin(this);
            else
                RcvErrStoryBoard.Begin(this);
        }
        #endregion

        public enum CommunicationStatus
        {
            Txd = 0,
            RcvOk,
            RcvError
        };
        #region //绑定各种数据
        public void InitDataBinding()
        {
            // The placeholder text is taken from the current language.
            NonWarnStateVar = new StateVar((string)Application.Current.Resources["DataDefine_NoneWarn"], 0, 0, "Normal", null, null);


            logInfoList.Add(string.Format("{0} 程序启动.", DateTime.Now));
            tabSource.Add(studioCtrl);
           
            // A port counts as chosen from start-up on.
            studioCtrl.CommPortSelected = true;
        }
        #endregion

        #region //从协议文件的数据变量模版中连接重要的数据变量
        private void Link_XML_Defined_DigitVar()
        {
            // The fixed display variables are XAML resources; the parser and decoder write into
            // these same objects.
            BatVoltDigitVar = (DigitVar)this.FindResource("BatVoltDigitVar");
            BatAmpDigitVar = (DigitVar)this.FindResource("BatAmpDigitVar");
            BatCurCapDigitVar = (DigitVar)this.FindResource("BatCurCapDigitVar");
            BatAllCapDigitVar = (DigitVar)this.FindResource("BatAllCapDigitVar");
            EnvirTmprDigit = (DigitVar)this.FindResource("envirTmprDigit");
            PowerTmprDigit = (DigitVar)this.FindResource("powerTmprDigit");
            CyclesDigit = (DigitVar)this.FindResource("cyclesDigit");
            cellMaxVoltDigit = (DigitVar)this.FindResource("cellMaxVoltDigit");
            cellMaxVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MaxCellVolt"];
            // The staging copies start from the display variables' settings.
            DigitVar.CopyTo(cellMaxVoltDigitPX, cellMaxVoltDigit, false);
            cellAvrVoltDigit = (DigitVar)this.FindResource("cellAvrVoltDigit");
            cellAvrVoltDigit.VarName = (string)Application.Current.Resources["MainForm_AvgCellVolt"];
            DigitVar.CopyTo(cellAvrVoltDigitPX, cellAvrVoltDigit, false);
            cellMinVoltDigit = (DigitVar)this.FindResource("cellMinVoltDigit");
            cellMinVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MinCellVolt"];
            DigitVar.CopyTo(cellMinVoltDigitPX, cellMinVoltDigit, false);
            NonWarnStateVar = new StateVar((string)Application.Current.Resources["DataDefine_NoneWarn"], 0, 0, "Normal", null, null);

            // Replaced by the decoded "SOC" variable when a telemeter reply contains one.
            studioCtrl.BatSOCVar = new DigitVar();

            cellMaxVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MaxCellVolt"];
            cellMinVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MinCellVolt"];
            studioCtrl.MaxVoltCellHeader = (string)Application.Current.Resources["BackGround_MaxVolt"];
            studioCtrl.MinVoltCellHeader = (string)Application.Current.Resources["BackGround_MinVolt"];

            // Pack statistics start at zero.
            PackVoltDigitVar.VarValue = 0;
            PackAmpDigitVar.VarValue = 0;
            studioCtrl.PackCellMaxVolt = 0;
            studioCtrl.PackCellMaxIndex = 0;
            studioCtrl.PackCellMinVolt = 0;
            studioCtrl.PackCellMinIndex = 0;
            studioCtrl.PackCellAvrVolt = 0;
        }
        #endregion

        #region //置为默认显示数据
        private void SetDefaultAllDisplayData()
        {

            //更新遥测数据
            for (int i = 0; i < teleMeterCellList.Count; i++)
            {
                // Zeroes the displayed values and states; the staging lists keep their values. The
                // warning-list Clear below acts on whichever collection was last set as the bound
                // source.
                teleMeterCellList[i].VarValue = 0;
                teleMeterCellList[i].VarPromptStatus = "";
            }
            for (int i = 0; i < teleMeterOtherList.Count; i++)
            {
                teleMeterOtherList[i].VarValue = 0;
                teleMeterOtherList[i].VarPromptStatus = "";
            }
            for (int i = 0; i < teleMeterTmprList.Count; i++)
            {
                teleMeterTmprList[i].VarValue = 0;
                teleMeterTmprList[i].VarPromptStatus = "";
            }
            for (int i = 0; i < teleStateList.Count; i++)
            {
                teleStateList[i].StateValue = false;
            }
            BatVoltDigitVar.VarValue = 0;
            BatAmpDigitVar.VarValue = 0;
            cellMaxVoltDigit.VarValue = 0;
            cellAvrVoltDigit.VarValue = 0;
            cellMinVoltDigit.VarValue = 0;
            studioCtrl.BatterySOC = 0;
            studioCtrl.WarnAndProtectStateListBox.Clear();
            studioCtrl.WorkModeText = "";


        }
        #endregion

        #region  //组建列表帧
        #region ReqProtocolVerFrame
        private DataFrame ReqProtocolVerFrame()
        {
            // Also records the addressed pack as CurCommPackAdr.
            studioCtrl.CurCommPackAdr = (byte)studioCtrl.CurCommPackIndex;

            // Uses a fixed version byte instead of RemoteProtocolVer, which is set only from this
            // request's reply.
            DataFrame retFrame = new DataFrame(0x20, studioCtrl.ProtocolCmd.CID2_ProtocolVer,
                                                studioCtrl.CurCommPackAdr);
            retFrame.Comment = (string)Application.Current.Resources["MainForm_GetVer"];
            return retFrame;
        }
        #endregion
        
        #region ReqManufactureFrame
        private DataFrame ReqManufactureFrame()
        {
            studioCtrl.CurCommPackAdr = (byte)studioCtrl.CurCommPackIndex;
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer,
                                                studioCtrl.ProtocolCmd.CID2_Manufacture,
                                                studioCtrl.CurCommPackAdr);
            retFrame.Comment = (string)Application.Current.Resources["MainForm_GetManufacturerInfo"];
            return retFrame;
        }
        #endregion
        #region 获取总包数
        private DataFrame ReqPackNumFrame()
        {
            // Addressed to 0 rather than to the current pack.
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer,
                                   studioCtrl.ProtocolCmd.CID2_GetPacksNum, 0);
            retFrame.Comment = (string)Application.Current.Resources["MainForm_GetPackCnt"];
            return retFrame;
        }

        #endregion
        #region SetCanProtocolType
        private DataFrame SetCanProtocolType(Int32 protocolType)
        {
            studioCtrl.CurCommPackAdr = (byte)studioCtrl.CurCommPackIndex;
            ParaInfo paraIndex;
            // One-byte data field holding the protocol type.
            paraIndex.ByteNum = 1;
            paraIndex.Value = protocolType;
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer,
                studioCtrl.ProtocolCmd.CID2_SetCanProtocol,
                studioCtrl.CurCommPackAdr, paraIndex);

            retFrame.Comment = (string)Application.Current.Resources["MainForm_SetCanProtocol"];
            return retFrame;
        }
        #endregion
        #region Set485ProtocolType
        private DataFrame Set485ProtocolType(Int32 protocolType)
        {
            // Same frame shape as SetCanProtocolType, with the 485 command code.
            studioCtrl.CurCommPackAdr = (byte)studioCtrl.CurCommPackIndex;
            ParaInfo paraIndex;
            paraIndex.ByteNum = 1;
            paraIndex.Value = protocolType;
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer,
                studioCtrl.ProtocolCmd.CID2_Set485Protocol,
                studioCtrl.CurCommPackAdr,paraIndex);

            retFrame.Comment = (string)Application.Current.Resources["MainForm_Set485Protocol"];
            return retFrame;
        }
        #endregion

        private DataFrame SetIntParamFrame(ParaIntVar srcPara)
        {
            //设置参数
            ParaInfo paraPackIndex;
            // Data is the pack index (1 byte), the parameter index (1 byte) and the converted
            // value (2 bytes); TreatRcvFrame reads byte 1 back from the request. The displayed
            // pack is addressed.
            paraPackIndex.ByteNum = 1;
            paraPackIndex.Value = studioCtrl.CurDispPackIndex;
            int spackIndex = studioCtrl.CurDispPackIndex;
            ParaInfo paraIndex;
            paraIndex.ByteNum = 1;
            paraIndex.Value = srcPara.ParaIndex;
            ParaInfo paraValue;
            paraValue.ByteNum = 2;
            paraValue.Value = srcPara.ConvertBack(studioCtrl.CP_ParaTmprType);
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara,
                                               spackIndex, paraPackIndex, paraIndex, paraValue);
            retFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_SetIntParam"], studioCtrl.CurDispPackIndex, srcPara.VarName, srcPara.VarValue);
            return retFrame;
        }

        private DataFrame ReqTelemeterFrame()
        {
            // The address and the data byte both carry the addressed pack index.
            ParaInfo pv;
            pv.ByteNum = 0x01;
            pv.Value = studioCtrl.CurCommPackIndex;
            byte indexByte = (byte)studioCtrl.CurCommPackIndex;
            DataFrame myTeleMeterFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_TeleMeter, indexByte, pv);

            myTeleMeterFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_GetTeleMeterData"], indexByte);
            return myTeleMeterFrame;
        }
        private DataFrame ReqTeleStateFrame()
        {
            // Same shape as the telemeter request, with the telestate command code.
            ParaInfo pv;
            pv.ByteNum = 0x01;
            pv.Value = studioCtrl.CurCommPackIndex;
            byte indexByte = (byte)studioCtrl.CurCommPackIndex;
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_TeleState,
                                               indexByte, pv);
            retFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_GetTeleStateData"], indexByte);
            return retFrame;
        }
        private DataFrame ReqHistoryWarnFrame(DataFrame.ReqWarnType type)
        {
            // The type byte is 0 for the first record, 1 for the next and 2 to repeat the current
            // one. The displayed pack is addressed.
            ParaInfo pv;
            pv.ByteNum = 0x01;
            pv.Value = studioCtrl.CurDispPackIndex;
            int packIndex = studioCtrl.CurDispPackIndex;
            string typeStr;
            ParaInfo tv;
            tv.ByteNum = 0x01;
            if (type == DataFrame.ReqWarnType.First)
            {
                tv.Value = 0;
                typeStr = string.Format((string)Application.Current.Resources["DataFrame_GetFirstHisRecord"], studioCtrl.CurDispPackIndex);
            }
            else if (type == DataFrame.ReqWarnType.Next)
            {
                tv.Value = 1;
                typeStr = string.Format((string)Application.Current.Resources["DataFrame_GetNextHisRecord"], studioCtrl.CurDispPackIndex);
            }
            else
            {
                tv.Value = 2;
                typeStr = string.Format((string)Application.Current.Resources["DataFrame_RetryCurHisRecord"], studioCtrl.CurDispPackIndex);
            }
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_GetHistoryData, packIndex, pv, tv);
            retFrame.Comment = typeStr;
            return retFrame;
        }

        private DataFrame ReqParamFrame()
        {
            // Addressed to the displayed pack.
            ParaInfo pv;
            pv.ByteNum = 0x01;
            pv.Value = studioCtrl.CurDispPackIndex;
            int packIndex = studioCtrl.CurDispPackIndex;
            DataFrame retFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_GetAllParas, packIndex, pv);
            retFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_GetAllParams"], studioCtrl.CurDispPackIndex);
            return retFrame;
        }

        #endregion
    }
}
