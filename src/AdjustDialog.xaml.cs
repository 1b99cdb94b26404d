/*
 * Builds protocol request frames from what the user picks in this dialog and hands each one to the
 * host through requestSendEvent, then passes the frame's Comment to openPromptDialogEvent. There
 * are four actions: adjust one parameter row, read the remote board time, set it to local time,
 * and switch a control point. Each action's CanExecute requires studioCtrl.LinkOn. All but reading
 * the time also require studioCtrl.Administrator. Every frame carries
 * studioCtrl.RemoteProtocolVer, a command code from studioCtrl.ProtocolCmd and
 * studioCtrl.CurDispPackIndex, so the host must assign studioCtrl and both lists before the window
 * loads.
 */
namespace BatteryMonitor
{
    using DevExpress.Xpf.Core;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// AdjustDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AdjustDialog : DXWindow
    {
        public delegate void infoevent(object sender, RequestSendEventArgs e);
        /// <summary>
        /// Set by the host before showing the dialog; the frame builders and
        /// SendTeleAdjust_CanExecute dereference it without a null check.
        /// </summary>
        public StudioCtrl studioCtrl;
        /// <summary>
        /// Bound as the grid's ItemsSource only in Window_Loaded, so assigning a new list
        /// afterwards does not change what the grid shows.
        /// </summary>
        public List<ParaIntVar> adjustParaList;
        public List<CtrlVar> teleCtrlList;

        /// <summary>
        /// Receives every request frame built by the Executed handlers; when no handler is
        /// attached, the frame is built but nothing is raised and no prompt is opened.
        /// </summary>
        public event infoevent requestSendEvent;
        /// <summary>
        /// Invoked only inside the requestSendEvent null check, right after that event, with the
        /// frame's Comment text.
        /// </summary>
        public event OpenPromptDialogEvent openPromptDialogEvent;

        public AdjustDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window's bindings read from studioCtrl, and the grid and list box take their
            // rows from the host's lists.
            mainGrid.DataContext = studioCtrl;
            adjustDataGrid.ItemsSource = adjustParaList;
            ControlListbox.ItemsSource = teleCtrlList;
        }

        // 遥调
        private void SendTeleAdjust_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command parameter is the row index; a null parameter means no row is targeted,
            // so sending is disabled.
            if (e.Parameter == null)
            {
                e.CanExecute = false;
                return;
            }

            int rowIndex = (int)e.Parameter;

            // The null check covers CanExecute being queried before the grid exists; a row with a
            // validation error cannot be sent.
            if (adjustDataGrid != null && !CommonFun.DataGridRowHasError(adjustDataGrid, rowIndex))
            {
                e.CanExecute = studioCtrl.LinkOn && studioCtrl.Administrator;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void SendTeleAdjust_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 让单元格显示值更新
            adjustDataGrid.CommitEdit();

            // The index comes from the command parameter; reading the row after CommitEdit lets
            // ReqAdjustFrame see the edited value.
            ParaIntVar adjustVar = (ParaIntVar)adjustDataGrid.Items[(int)e.Parameter];
            DataFrame reqframe = ReqAdjustFrame(adjustVar);

            if (requestSendEvent != null)
            {
                requestSendEvent(this, new RequestSendEventArgs(reqframe));
                openPromptDialogEvent(reqframe.Comment);
            }
        }

        // 读取下位机时间
        private void ReadBoardTime_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null)
            {
                e.CanExecute = studioCtrl.LinkOn;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ReadBoardTime_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataFrame reqFrame = ReqReadBoardTimeFrame();
            if (requestSendEvent != null)
            {
                requestSendEvent(this, new RequestSendEventArgs(reqFrame));
                openPromptDialogEvent(reqFrame.Comment);
            }
        }
        // 校时
        private void SetBoardTime_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null)
            {
                e.CanExecute = studioCtrl.LinkOn && studioCtrl.Administrator;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void SetBoardTime_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Takes the PC's local time at the moment the command runs.
            DataFrame reqFrame = ReqSetBoardTimeFrame(System.DateTime.Now);
            if (requestSendEvent != null)
            {
                requestSendEvent(this, new RequestSendEventArgs(reqFrame));
                openPromptDialogEvent(reqFrame.Comment);
            }
        }

        private void SendTeleCtrl_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null)
            {
                e.CanExecute = studioCtrl.LinkOn && studioCtrl.Administrator;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void SendTeleCtrl_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CtrlVar ctrlVar = (CtrlVar)e.Parameter;
            DataFrame reqFrame = TeleCtrlFrame(ctrlVar);
            if (requestSendEvent != null)
            {
                requestSendEvent(this, new RequestSendEventArgs(reqFrame));
                openPromptDialogEvent(reqFrame.Comment);
            }
        }

        // 生成请求读取下位机当前时间的报文
        private DataFrame ReqReadBoardTimeFrame()
        {
            int packIndex = studioCtrl.CurDispPackIndex;
            DataFrame dataFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_GetTime, packIndex);
            dataFrame.Comment = (string)Application.Current.Resources["DataFrame_GetRemoteTime"];
            return dataFrame;
        }

        // 生成请求下位机设置时间的报文
        private DataFrame ReqSetBoardTimeFrame(System.DateTime dateTime)
        {
            // ParaInfo is a value type, so the array elements are written in place; the payload
            // totals 7 bytes, with 2 for the year and 1 for each other field.
            ParaInfo[] paraInfos = new ParaInfo[6];
            paraInfos[0].Value = dateTime.Year; paraInfos[0].ByteNum = 2;
            paraInfos[1].Value = dateTime.Month; paraInfos[1].ByteNum = 1;
            paraInfos[2].Value = dateTime.Day; paraInfos[2].ByteNum = 1;
            paraInfos[3].Value = dateTime.Hour; paraInfos[3].ByteNum = 1;
            paraInfos[4].Value = dateTime.Minute; paraInfos[4].ByteNum = 1;
            paraInfos[5].Value = dateTime.Second; paraInfos[5].ByteNum = 1;

            int packIndex = studioCtrl.CurDispPackIndex;
            DataFrame dataFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetTime, packIndex, paraInfos);
            dataFrame.Comment = (string)Application.Current.Resources["DataFrame_SetRemoteTime"];
            return dataFrame;
        }

        private DataFrame ReqAdjustFrame(ParaIntVar setVar)
        {
            // Payload is the parameter index in 1 byte followed by the value in 2 bytes.
            ParaInfo paraNum;
            paraNum.ByteNum = 1;
            paraNum.Value = setVar.ParaIndex;

            ParaInfo paraValue;
            paraValue.ByteNum = 2;
            // ConvertBack turns the displayed value back into the raw integer that goes into the
            // frame.
            paraValue.Value = setVar.ConvertBack(null);

            int packIndex = studioCtrl.CurDispPackIndex;
            DataFrame dataFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_Adjust, packIndex, new ParaInfo[] { paraNum, paraValue });
            // The prompt text is built from the resource template with name, value and unit.
            dataFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_ExecuteAdjust"],
                setVar.VarName, setVar.VarValue, setVar.VarUnit);
            return dataFrame;
        }

        private DataFrame TeleCtrlFrame(CtrlVar ctrlVar)
        {
            ParaInfo paraUnitDev; paraUnitDev.ByteNum = 1; paraUnitDev.Value = studioCtrl.CurDispPackIndex;                    // 机组电池单体号
            int packIndex = studioCtrl.CurDispPackIndex;                    // 包序号
            // The point number flattens byte and bit position, e.g. ByteIndex 2 and BitIndex 3
            // give 2*8+3 = 19.
            ParaInfo paraCtrlNum; paraCtrlNum.ByteNum = 1; paraCtrlNum.Value = ctrlVar.ByteIndex * 8 + ctrlVar.BitIndex;       // 控制点号

            string funcSwitchStr;
            ParaInfo paraFuncSwitch; paraFuncSwitch.ByteNum = 1;
            // Only the "OnOff" type gets a switch code and label: StateValue true sends 16 with
            // the open label, false sends 31 with the close label. Any other type sends 0 with an
            // empty label.
            if (ctrlVar.CtrlType == "OnOff")
            {
                if (ctrlVar.StateValue)
                {
                    paraFuncSwitch.Value = 16; funcSwitchStr = (string)Application.Current.Resources["DataFrame_Open"];
                }
                else
                {
                    paraFuncSwitch.Value = 31; funcSwitchStr = (string)Application.Current.Resources["DataFrame_Close"];
                }
            }
            else
            {
                paraFuncSwitch.Value = 0; funcSwitchStr = "";
            }

            // Payload is three 1-byte fields in the order pack index, point number and switch
            // code.
            DataFrame dataFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_TeleCtrlExt, packIndex, new ParaInfo[] { paraUnitDev, paraCtrlNum, paraFuncSwitch });
            // The template receives pack index, control name, switch label, byte index and bit
            // index, in that order.
            dataFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_ExecuteFuctionSwitch"],
            studioCtrl.CurDispPackIndex, ctrlVar.CtrlName, funcSwitchStr, ctrlVar.ByteIndex, ctrlVar.BitIndex);
            return dataFrame;
        }
    }
}
