/*
 * Defines a fixed set of 24 WPF routed UI commands, such as LoadProtocol, BuildLink and
 * SaveAllHistoryRecord. A static constructor creates each command once, and a read-only static
 * property exposes it, so every reference in the program gets the same instance. The commands hold
 * no behaviour of their own. Executing one routes it through the element tree, and only a
 * CommandBinding for that same instance supplies its Execute and CanExecute handlers.
 */
using System.Windows.Input;

namespace BatteryMonitor
{
    /// <summary>
    /// Used only through its static members; instances carry no state.
    /// </summary>
    public class StudioCommands
    {
        /// <summary>
        /// Backing fields for the commands; each is assigned once in the static constructor and
        /// never reassigned, since only getters expose them.
        /// </summary>
        private static RoutedUICommand loadProtocol;
        private static RoutedUICommand loadParamValueFile;
        private static RoutedUICommand saveParamFile;
        private static RoutedUICommand upLoadAllParams;
        private static RoutedUICommand downLoadAllParams;
        private static RoutedUICommand buildLink;
        private static RoutedUICommand breakLink;
        private static RoutedUICommand manualFlash;
        private static RoutedUICommand autoFlash;
        private static RoutedUICommand sendTeleCtrl;
        private static RoutedUICommand sendOnePara;
        private static RoutedUICommand readBoardTime;
        private static RoutedUICommand setBoardTime; 
        private static RoutedUICommand viewHistoryWarn;
        private static RoutedUICommand sendTeleAdjust;
        private static RoutedUICommand teleAdjustManage;
        private static RoutedUICommand viewFrameRecord;
        private static RoutedUICommand viewDigitRecord;        
        private static RoutedUICommand switchCanProtocol;
        private static RoutedUICommand switchSerialPortProtocol;
        private static RoutedUICommand requestFirstHistoryRecord;
        private static RoutedUICommand requestNext;
        private static RoutedUICommand requestAll;
        private static RoutedUICommand saveAllHistoryRecord;

        /// <summary>
        /// Runs once, before the first access to any static member of this type, so every property
        /// getter returns a fully built command and never null. Each command gets the same string
        /// for Text and Name, with StudioCommands as its owner type.
        /// </summary>
        static StudioCommands()
        {
            // Text is the display string that a MenuItem bound to the command shows when it has no
            // Header of its own, so such an item bound to LoadProtocol reads "LoadProtocol".
            loadProtocol = new RoutedUICommand(
                "LoadProtocol",
                "LoadProtocol",
                typeof(StudioCommands));

            loadParamValueFile = new RoutedUICommand(
                "LoadParamValueFile",
                "LoadParamValueFile",
                typeof(StudioCommands));

            saveParamFile = new RoutedUICommand(
                "SaveParamFile",
                "SaveParamFile",
                typeof(StudioCommands));
            // No input gestures are passed, so none of these commands has a keyboard shortcut
            // unless an InputBinding is attached to it.
            upLoadAllParams = new RoutedUICommand(
               "UpLoadAllParams",
               "UpLoadAllParams",
               typeof(StudioCommands));

            downLoadAllParams = new RoutedUICommand(
                "DownLoadAllParams",
                "DownLoadAllParams",
                typeof(StudioCommands));
            // BuildLink and BreakLink are separate instances, so each needs its own CommandBinding
            // and CanExecute logic.
            buildLink = new RoutedUICommand(
                "BuildLink",
                "BuildLink",
                typeof(StudioCommands));

            breakLink = new RoutedUICommand(
                "BreakLink",
                "BreakLink",
                typeof(StudioCommands));

            manualFlash = new RoutedUICommand(
                "ManualFlash",
                "ManualFlash",
                typeof(StudioCommands));
            autoFlash = new RoutedUICommand(
                "AutoFlash",
                "AutoFlash",
                typeof(StudioCommands));
            sendTeleCtrl = new RoutedUICommand(
               "SendTeleCtrl",
               "SendTeleCtrl",
               typeof(StudioCommands));
            sendOnePara = new RoutedUICommand(
              "SendOnePara",
              "SendOnePara",
              typeof(StudioCommands));
            readBoardTime = new RoutedUICommand(
               "ReadBoardTime",
               "ReadBoardTime",
               typeof(StudioCommands));
            setBoardTime = new RoutedUICommand(
                "SetBoardTime",
                "SetBoardTime",
                typeof(StudioCommands));
            viewHistoryWarn = new RoutedUICommand(
                "ViewHistoryWarn",
                "ViewHistoryWarn",
                typeof(StudioCommands));
            sendTeleAdjust = new RoutedUICommand(
                "SendTeleAdjust",
                "SendTeleAdjust",
                typeof(StudioCommands));
            teleAdjustManage = new RoutedUICommand(
                "TeleAdjustManage",
                "TeleAdjustManage",
                typeof(StudioCommands));
            viewFrameRecord= new RoutedUICommand(
                "ViewFrameRecord",
                "ViewFrameRecord",
                typeof(StudioCommands));
            viewDigitRecord = new RoutedUICommand(
                "ViewDigitRecord",
                "ViewDigitRecord",
                typeof(StudioCommands));            
            // Owner type plus Name identify a command; each Name here is unique within
            // StudioCommands.
            switchCanProtocol = new RoutedUICommand(
                "SwitchCanProtocol",
                "SwitchCanProtocol",
                typeof(StudioCommands));            
            switchSerialPortProtocol = new RoutedUICommand(
                "SwitchSerialPortProtocol",
                "SwitchSerialPortProtocol",
                typeof(StudioCommands));            
            // RequestFirstHistoryRecord, RequestNext and RequestAll are independent commands;
            // nothing here orders them, so any sequence between them is up to their handlers.
            requestFirstHistoryRecord = new RoutedUICommand(
                "RequestFirstHistoryRecord",
                "RequestFirstHistoryRecord",
                typeof(StudioCommands));
            requestNext = new RoutedUICommand(
                "RequestNext",
                "RequestNext",
                typeof(StudioCommands));
            requestAll = new RoutedUICommand(
                "RequestAll",
                "RequestAll",
                typeof(StudioCommands));
            saveAllHistoryRecord = new RoutedUICommand(
                "SaveAllHistoryRecord",
                "SaveAllHistoryRecord",
                typeof(StudioCommands));


        }

        /// <summary>
        /// Read-only accessor; XAML can reach it through x:Static, for example Command="{x:Static
        /// local:StudioCommands.LoadProtocol}", and code through StudioCommands.LoadProtocol.
        /// </summary>
        public static RoutedUICommand LoadProtocol
        {
            get { return loadProtocol; }
        }

        public static RoutedUICommand LoadParamValueFile
        {
            get { return loadParamValueFile; }
        }

        public static RoutedUICommand SaveParamFile
        {
            get { return saveParamFile; }
        }
        public static RoutedUICommand UpLoadAllParams
        {
            get { return upLoadAllParams; }
        }

        public static RoutedUICommand DownLoadAllParams
        {
            get { return downLoadAllParams; }
        }
        public static RoutedUICommand BuildLink
        {
            get { return buildLink; }
        }

        public static RoutedUICommand BreakLink
        {
            get { return breakLink; }
        }

        public static RoutedUICommand ManualFlash
        {
            get { return manualFlash; }
        }
        public static RoutedUICommand AutoFlash
        {
            get { return autoFlash; }
        }
        public static RoutedUICommand SendTeleCtrl
        {
            get { return sendTeleCtrl; }
        }
        public static RoutedUICommand SendOnePara
        {
            get { return sendOnePara; }
        }
        public static RoutedUICommand ReadBoardTime
        {
            get { return readBoardTime; }
        }
        public static RoutedUICommand SetBoardTime
        {
            get { return setBoardTime; }
        }
        public static RoutedUICommand ViewHistoryWarn
        {
            get { return viewHistoryWarn; }
        }
        public static RoutedUICommand SendTeleAdjust
        {
            get { return sendTeleAdjust; }
        }
        public static RoutedUICommand TeleAdjustManage
        {
            get { return teleAdjustManage; }
        }
        public static RoutedUICommand ViewFrameRecord
        {
            get { return viewFrameRecord; }
        }
        public static RoutedUICommand ViewDigitRecord
        {
            get { return viewDigitRecord; }
        }
        public static RoutedUICommand SwitchCanProtocol
        {
            get { return switchCanProtocol; }
        }
        public static RoutedUICommand SwitchSerialPortProtocol
        {
            get { return switchSerialPortProtocol; }
        }
        public static RoutedUICommand RequestFirstHistoryRecord
        {
            get { return requestFirstHistoryRecord; }
        }
        public static RoutedUICommand RequestNext
        {
            get { return requestNext; }
        }
        public static RoutedUICommand RequestAll
        {
            get { return requestAll; }
        }
        /// <summary>
        /// Each getter returns the shared field unchanged, so a bound command compares equal by
        /// reference to StudioCommands.SaveAllHistoryRecord.
        /// </summary>
        public static RoutedUICommand SaveAllHistoryRecord
        {
            get { return saveAllHistoryRecord; }
        }
    }
}
