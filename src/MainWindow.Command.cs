/*
 * Command handlers for the main window's link, refresh, parameter, history, adjustment and
 * protocol-switch actions. Each CanExecute reads studioCtrl state flags such as LinkOn, LinkOff,
 * Linking, Breaking, DispLoopScan and ProtocolLoaded. Handlers that change those flags call
 * CommandManager.InvalidateRequerySuggested so that buttons are re-evaluated. Executed handlers
 * build request frames and pass them to FramesEnterQueue, which starts the background serial
 * exchange; replies come back through BackgroundWorker_RunWorkerCompleted and TreatRcvFrame. Many
 * handlers then open a modal ProgressDialog or prompt window that blocks until the reply handler
 * or a user cancel ends it, and afterwards set the dialog field back to null.
 */
using System;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO.Ports;
using Microsoft.Win32;

using DevExpress.Xpf.Core;
using BatteryMonitor.Properties;


namespace BatteryMonitor
{
    public partial class MainWindow
    {
        private void LoadProtocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Loading a protocol replaces the variable lists that the communication code reads, so
            // it is only offered while there is no link and no link attempt in progress.
            e.CanExecute = studioCtrl.LinkOff && !studioCtrl.Linking;
        }
        private void LoadProtocol_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // The saved language is restored first so that resource lookups during parsing use it.
            // The protocol file's own name suffix then decides the language below.
            I18N.CurrentLanguage = Properties.Settings.Default.Language;

            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
            openDialog.Filter = (string)System.Windows.Application.Current.Resources["CommandEntity_ProtocolFilter"];
            if (openDialog.ShowDialog() == true)
            {
                // Takes the base name up to the first dot. For example, "16S_V20_ADDR_EN.xml"
                // gives "16S_V20_ADDR_EN", which ends with "EN" and selects English below.
                string LanguageName = openDialog.SafeFileName.Substring(0,openDialog.SafeFileName.IndexOf('.'));
                // isReload is true, so the parser skips InitRealTimeRecordDataTable. That table is
                // rebuilt further down, after the language switch, so its column captions come
                // from the new language's resources.
                string retMsg = ProtocolFileTreatMain(openDialog.FileName, true);
                // ProtocolFileTreatMain returns an empty string on success and the caught
                // exception's message otherwise.
                if (retMsg == string.Empty)
                {
                    Settings.Default.ProtocolFileName = openDialog.FileName;
                    string loadOkString = string.Format((string)System.Windows.Application.Current.Resources["CommandEntity_ProtocolLoadSucessTip"], openDialog.FileName, studioCtrl.SoftWareName);
                    System.Windows.MessageBox.Show(loadOkString, (string)System.Windows.Application.Current.Resources["CommandEntity_MsgBoxTips"], MessageBoxButton.OK, MessageBoxImage.Information);
                    // Changing I18N.CurrentLanguage changes what resource lookups return. The
                    // captions held in these variables and headers are therefore read again after
                    // the switch.
                    if (LanguageName.EndsWith("EN"))
                       
                    {
                        I18N.CurrentLanguage = "en";
                        cellMaxVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MaxCellVolt"];
                        cellMinVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MinCellVolt"];
                        studioCtrl.MaxVoltCellHeader = (string)Application.Current.Resources["BackGround_MaxVolt"];
                        studioCtrl.MinVoltCellHeader = (string)Application.Current.Resources["BackGround_MinVolt"];
                     Properties.Settings.Default.Language = I18N.CurrentLanguage;
                   
                    }
                    else
                    {
                        // Any base name that does not end in "EN" selects Chinese, with the same
                        // caption refresh as the English branch.
                        I18N.CurrentLanguage = "zh";
                        cellMaxVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MaxCellVolt"];
                        cellMinVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MinCellVolt"];
                        studioCtrl.MaxVoltCellHeader = (string)Application.Current.Resources["BackGround_MaxVolt"];
                        studioCtrl.MinVoltCellHeader = (string)Application.Current.Resources["BackGround_MinVolt"];
                        Properties.Settings.Default.Language = I18N.CurrentLanguage;
                    }
                    
                    mainWinGrid.DataContext = studioCtrl;
                    // Fetches the fixed display variables from window resources again and resets
                    // the cell-voltage headers and pack statistics.
                    Link_XML_Defined_DigitVar();

                    // Resets pack indices and serial settings from the saved settings and
                    // recreates the frame-log columns. The log rows are cleared on the next line.
                    InitFlag();
                    studioCtrl.FrameRecordTable.Clear();
                    // The table is rebuilt here rather than in the parser (see isReload above).
                    // Old record rows no longer match the new columns, so they are removed right
                    // after.
                    InitRealTimeRecordDataTable();

                    realRecordDataTable.Rows.Clear();
                    // History columns also take their captions from the current language, so they
                    // are rebuilt as well.
                    InitHistoryWarnDataTable();

                    // Marks a port as chosen, so BuildLink becomes available now that a protocol
                    // is loaded.
                    studioCtrl.CommPortSelected = true;
                    Properties.Settings.Default.ProtocolFileName = openDialog.FileName;
                    // Persists the protocol path and language so that PowerOnLoadProtocol can find
                    // them at the next start.
                    Settings.Default.Save();

                }
                else
                {
                    // The failure message shows the path and the parser's error text, then the
                    // application shuts down.
                    string message = string.Format((string)System.Windows.Application.Current.Resources["CommandEntity_ProtocolLoadFailTip"], openDialog.FileName, retMsg);
                    System.Windows.MessageBox.Show(message, (string)System.Windows.Application.Current.Resources["CommandEntity_MsgBoxWarn"], MessageBoxButton.OK, MessageBoxImage.Error);
                    retMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_ProtocolLoadFail"];
                    System.Windows.Application.Current.Shutdown();//协议文件损坏时关闭软件
                }
            }
        }
        private void UpLoadAllParams_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Not offered while loop scanning, because the request is addressed to
            // CurDispPackIndex, and the loop keeps changing which pack is displayed.
            e.CanExecute = studioCtrl.LinkOn && !studioCtrl.DispLoopScan;
        }
        private void UpLoadAllParams_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The frame is sent at once if the worker is idle and the queue is empty; otherwise it
            // waits behind the queued frames.
            FramesEnterQueue(ReqParamFrame());
            // While this flag is set, the GetAllParas reply closes the progress dialog and opens
            // the parameter dialog (see TreatRcvFrame).
            studioCtrl.UploadingAllParas = true;
            progressDialog = new ProgressDialog(5, 1000, false);
            progressDialog.TypeMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_UploadingAllParams"];
            progressDialog.noneDetailText = true;
            progressDialog.userCancelEvent += new ProgressDialog.infoevent(this.On_ReqAllParasUserCancelEvent);

            // Blocks until the reply handler closes the dialog or the user cancels it.
            progressDialog.ShowDialog();
            progressDialog = null;//释放资源
        }
        #region public void On_ReqAllParasUserCancelEvent(object sender)
        /// <summary>
        /// Clearing the flag stops a late reply from opening the parameter dialog. The request that
        /// is already queued or in flight is not withdrawn, so its reply still updates the
        /// parameter lists.
        /// </summary>
        public void On_ReqAllParasUserCancelEvent(object sender)
        {
            studioCtrl.UploadingAllParas = false;
        }
        #endregion
        private void LoadParamValueFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs a loaded protocol, because file values are matched by name against the
            // protocol's parameter lists.
            e.CanExecute = studioCtrl.ProtocolLoaded && !studioCtrl.DispLoopScan;
        }
        private void LoadParamValueFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
                openDialog.Filter = (string)System.Windows.Application.Current.Resources["CommandEntity_ParamsFilter"];
                // ShowDialog returns bool?; the cast reads it as true or false.
                if ((bool)openDialog.ShowDialog())
                {
                    bool retOk;
                    string retMsg;
                    try
                    {
                        // Throws if the file is not a parameter file or a value does not parse.
                        // Values matched before the failure stay in the lists.
                        LoadParamValueFile(openDialog.FileName);
                        retMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_OpenParamsFileSucess"];
                        retOk = true;
                    }
                    catch (Exception ex)
                    {
                        retMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_OpenParamsFileSucess"];
                        string message = string.Format((string)System.Windows.Application.Current.Resources["CommandEntity_MsgBoxMsg"], openDialog.FileName, ex.Message);
                        System.Windows.MessageBox.Show(message, (string)System.Windows.Application.Current.Resources["CommandEntity_MsgBoxFail"], MessageBoxButton.OK, MessageBoxImage.Error);
                        retOk = false;
                    }
                    // The flag is stored even on failure, so that commands depending on
                    // ParamLoaded are re-evaluated by the requery on the next line.
                    studioCtrl.ParamLoaded = retOk;
                    CommandManager.InvalidateRequerySuggested();
                    // The parameter dialog opens only after a successful load and is labelled with
                    // the file's short name.
                    if (studioCtrl.ParamLoaded)
                        ShowParaManageDialog(openDialog.SafeFileName);
                }
                else
                {
                    return;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The dialog receives the same list instances the window holds, so edits made in it change
        /// the window's parameters directly. Frames it asks to send go through
        /// RequestSendEvent_Trigger into the normal request queue, and it opens prompt windows
        /// through OpenOperationPromptDialog. The field is non-null only while the modal dialog is
        /// open.
        /// </summary>
        private void ShowParaManageDialog(string paraSrc)
        {
            paraManageDialog = new ParaManageDialog();
            paraManageDialog.paraSource = paraSrc;
            paraManageDialog.intParaList = intParaList;
            paraManageDialog.bitParaList = bitParaList;
            paraManageDialog.bitParaGroupList = bitParaGroupList;
            paraManageDialog.studioCtrl = studioCtrl;
            paraManageDialog.requestSendEvent += new ParaManageDialog.infoevent(this.RequestSendEvent_Trigger);
            paraManageDialog.openPromptDialogEvent += new OpenPromptDialogEvent(this.OpenOperationPromptDialog);


            paraManageDialog.ShowDialog();

            paraManageDialog = null;//释放资源
        }
        private void BuildLink_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Building a link needs four things: no link, no link attempt in progress, a loaded
            // protocol and a chosen port.
            e.CanExecute = studioCtrl.LinkOff && !studioCtrl.Linking && studioCtrl.ProtocolLoaded && studioCtrl.CommPortSelected;
        }
        private void BuildLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the combo-box choices into the port and the in-memory settings before the
            // port is opened.
            this.SetPortOK();
            if (!serialPort1.IsOpen)
            {
                try
                {
                    serialPort1.PortName = Settings.Default.PortName;
                    // An UnauthorizedAccessException means the port is held by another process. An
                    // IOException means the name does not refer to a usable port. In either case a
                    // message is shown and the method returns before TryBuildLinking.
                    serialPort1.Open();
                }
                catch (UnauthorizedAccessException)
                {
                    string msgInfo = string.Format((string)System.Windows.Application.Current.Resources["CommandEntity_PortBusing"], serialPort1.PortName);
                    System.Windows.MessageBox.Show(msgInfo, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (IOException)
                {
                    string msgInfo = string.Format((string)System.Windows.Application.Current.Resources["CommandEntity_PortInvalid"], serialPort1.PortName);
                    System.Windows.MessageBox.Show(msgInfo, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // Modal: blocks until the version reply closes the progress dialog or the user
            // cancels.
            TryBuildLinking(false);
        }
        /// <summary>
        /// Follows the same flow as TryBuildLinking, but sets RemoteProtocolVer to a fixed value
        /// itself and starts with a telemeter and a telestate request instead of a version request.
        /// With retry false the progress dialog is modal; with retry true it is shown without
        /// blocking.
        /// </summary>
        public void TryMultiPackComm(bool retry)
        {
            studioCtrl.LinkStatus = LinkStatusEnum.LINKING;
            CommandManager.InvalidateRequerySuggested();
            commReqQueue.Clear();
            studioCtrl.RemoteProtocolVer = 0x26;
            FramesEnterQueue(ReqTelemeterFrame(), ReqTeleStateFrame());
            progressDialog = new ProgressDialog(5, 1000, false);
            progressDialog.TypeMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_Connecting"];
            progressDialog.noneDetailText = true;
            progressDialog.userCancelEvent += new ProgressDialog.infoevent(this.On_ReqLinkUserCancelEvent);

            if (!retry)
            {
                progressDialog.ShowDialog();
                progressDialog = null;//释放资源
            }
            else
                progressDialog.Show();

        }
        /// <summary>
        /// Starts a link attempt: the state becomes LINKING, queued requests are dropped and a
        /// version request is sent. The version reply, handled in TreatRcvFrame, switches the state
        /// to LINK_ON, queues the first data requests and closes the progress dialog. While the
        /// state is still LINKING, TreatReceiveError re-queues a failed version request, so the
        /// attempt repeats until it succeeds or is cancelled.
        /// </summary>
        public void TryBuildLinking(bool retry)
        {
            studioCtrl.LinkStatus = LinkStatusEnum.LINKING;
            CommandManager.InvalidateRequerySuggested();
            // Clearing the queue first lets FramesEnterQueue send the version request at once if
            // the worker is idle.
            commReqQueue.Clear();
            FramesEnterQueue(ReqProtocolVerFrame());
            progressDialog = new ProgressDialog(5, 1000, false);
            progressDialog.TypeMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_Connecting"];
            progressDialog.noneDetailText = true;
            progressDialog.userCancelEvent += new ProgressDialog.infoevent(this.On_ReqLinkUserCancelEvent);

            // The retry path is taken from RunWorkerCompleted after repeated timeouts. There, a
            // non-blocking Show lets that handler continue on to SendCommRequest.
            if (!retry)
            {
                progressDialog.ShowDialog();
                progressDialog = null;//释放资源
            }
            else
                progressDialog.Show();

        }
        #region public void On_ReqLinkUserCancelEvent(object sender)
        /// <summary>
        /// Switching to BREAKING makes RunWorkerCompleted close the port and set LINK_OFF when the
        /// running exchange completes. CancelAsync only raises the worker's cancellation flag,
        /// which DoWork reads after its serial read returns.
        /// </summary>
        public void On_ReqLinkUserCancelEvent(object sender)
        {
            // A null progressDialog also lets the timeout path in RunWorkerCompleted start a
            // reconnect again.
            progressDialog = null;
            studioCtrl.LinkStatus = LinkStatusEnum.BREAKING;
            CommandManager.InvalidateRequerySuggested();
            //发送底层事件来取消通讯
            backgroundWorker.CancelAsync();
        }
        #endregion

        private void BreakLink_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Breaking is allowed while linked or while a link attempt runs, but not while a break
            // is already in progress.
            e.CanExecute = (studioCtrl.LinkOn || studioCtrl.Linking) && !studioCtrl.Breaking;
        }
        /// <summary>
        /// Display data is cleared at once. With no request pending the port closes here,
        /// otherwise when the pending request completes.
        /// </summary>
        private void BreakLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
            studioCtrl.LinkStatus = LinkStatusEnum.BREAKING;
            // Display values are zeroed and the record table emptied immediately, whether or not a
            // request is still in flight.
            SetDefaultAllDisplayData();
            realRecordDataTable.Rows.Clear();
            studioCtrl.DigitRecordCount = 0;
            // If an exchange is running, the port is closed later by RunWorkerCompleted, which
            // sees the BREAKING state.
            backgroundWorker.CancelAsync();
            if (!backgroundWorker.IsBusy)
            {
                serialPort1.Close();
                studioCtrl.LinkStatus = LinkStatusEnum.LINK_OFF;
                // Stops the link-status animation that was started when the link came up.
                linkStatusStoryBoard.Stop();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void ManualFlash_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Manual refresh is blocked while auto refresh runs and during a break.
            e.CanExecute = studioCtrl.LinkOn && !studioCtrl.AutoFlash && !studioCtrl.Breaking;
        }
        private void ManualFlash_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The first frame goes out now if the worker is idle. SendCommRequest then sends the
            // rest, one per completed exchange, in this order.
            FramesEnterQueue(ReqProtocolVerFrame(), ReqManufactureFrame(), ReqTelemeterFrame(), ReqTeleStateFrame());
        }

        private void AutoFlash_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = studioCtrl.LinkOn;
        }
        private void AutoFlash_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggling on restarts the refresh cycle. Toggling off ends the cycle at the next
            // SendCommRequest, which stops the refresh timer once AutoFlash is false.
            studioCtrl.AutoFlash = !studioCtrl.AutoFlash;
            // With an empty queue, SendCommRequest(true) sends a request at once when
            // FreshDuty*1000 is below the port's 6000 ms read timeout (for example, FreshDuty 5
            // gives 5000 < 6000); otherwise it starts the refresh timer. TxdRequestFrame drops the
            // frame if an exchange is already running.
            if (studioCtrl.AutoFlash)
                SendCommRequest(true);
        }

        private void autoFlashCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the refresh cycle when the click leaves AutoFlash true.
            if (studioCtrl.AutoFlash)
                SendCommRequest(true);
        }
        private void ViewHistoryWarn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocked while a "read all" history upload runs, because that upload chains its own
            // requests through the queue.
            e.CanExecute = studioCtrl.LinkOn && !studioCtrl.DispLoopScan && !studioCtrl.UploadingAllHistoryWarn;
        }
        private void ViewHistoryWarn_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // Each viewing session starts with an empty table. The dialog shares this table and
            // the digit list, and TreatRcvFrame adds the rows.
            historyRecordDataTable.Clear();

            HistoryRecordDialog hisDialog = new HistoryRecordDialog();
            hisDialog.studioCtrl = studioCtrl;
            hisDialog.historyRecordDigitList = historyRecordDigitList;
            hisDialog.historyRecordDataTable = historyRecordDataTable;
            // Through this event the dialog asks for the first record, the next record or all
            // records.
            hisDialog.requestHistoryWarnEvent += On_RequestHistoryWarnEvent;
            hisDialog.ShowDialog();
        }
        #region public void On_ReqHistoryWarnUserCancelEvent(object sender)
        /// <summary>
        /// Dropping queued frames and clearing the flag stop TreatRcvFrame from chaining further
        /// "next" requests.
        /// </summary>
        public void On_ReqHistoryWarnUserCancelEvent(object sender)
        {
            commReqQueue.Clear();
            studioCtrl.UploadingAllHistoryWarn = false;
        }
        #endregion
        public void On_RequestHistoryWarnEvent(object sender, RequestHistoryWarnEventArgs e)
        {
            // First record: the table is cleared, and the prompt window blocks until the reply
            // handler closes it or marks it done.
            if (e.Request == RequestHistoryWarnType.First)
            {
                historyRecordDataTable.Clear();
                FramesEnterQueue(ReqHistoryWarnFrame(DataFrame.ReqWarnType.First));
                OpenOperationPromptDialog((string)System.Windows.Application.Current.Resources["CommandEntity_ReadFirstHistoryRecord"]);
            }
            else if (e.Request == RequestHistoryWarnType.Next)
            {
                // Next record: the new row is appended after the existing ones.
                FramesEnterQueue(ReqHistoryWarnFrame(DataFrame.ReqWarnType.Next));
                OpenOperationPromptDialog((string)System.Windows.Application.Current.Resources["CommandEntity_ReadNextHistoryRecord"]);
            }
            else if (e.Request == RequestHistoryWarnType.All)
            {
                // Read all: the queue is cleared so the first request goes out at once if the
                // worker is idle. While UploadingAllHistoryWarn is set, a reply with found flag 0
                // queues the next request; flag 1 or an empty reply ends the run and closes the
                // progress dialog.
                historyRecordDataTable.Clear();
                commReqQueue.Clear();
                studioCtrl.UploadingAllHistoryWarn = true;
                FramesEnterQueue(ReqHistoryWarnFrame(DataFrame.ReqWarnType.First));
                progressDialog = new ProgressDialog(5, 1000, false);
                progressDialog.IsHistory = true;
                progressDialog.TypeMsg = (string)System.Windows.Application.Current.Resources["CommandEntity_ReadAllHistoryRecord"];
                progressDialog.noneDetailText = true;
                progressDialog.userCancelEvent += new ProgressDialog.infoevent(this.On_ReqHistoryWarnUserCancelEvent);
                progressDialog.ShowDialog();
                progressDialog = null;//释放资源
            }
            else
            {
                // Any other request type stops a running upload and drops queued frames.
                commReqQueue.Clear();
                studioCtrl.UploadingAllHistoryWarn = false;
            }
        }
        private void TeleAdjustManage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocked during a "read all" history upload, which uses the same queue.
            e.CanExecute = studioCtrl.LinkOn && !studioCtrl.UploadingAllHistoryWarn;
        }
        private void TeleAdjustManage_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // The adjust dialog shares the adjustment-parameter and control lists, and sends its
            // frames through the same queue.
            adjustDialog = new AdjustDialog();
            adjustDialog.adjustParaList = adjustParaList;
            adjustDialog.teleCtrlList = teleCtrlList;
            adjustDialog.studioCtrl = studioCtrl;
            adjustDialog.requestSendEvent += new AdjustDialog.infoevent(this.RequestSendEvent_Trigger);
            adjustDialog.openPromptDialogEvent += new OpenPromptDialogEvent(this.OpenOperationPromptDialog);

            adjustDialog.ShowDialog();
            adjustDialog = null;//释放资源
        }
        private void ViewFrameRecord_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = studioCtrl.LinkOn && !studioCtrl.UploadingAllHistoryWarn;
        }
        private void ViewFrameRecord_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only one frame-log window exists; a second request brings the open one to the front.
            if (frameRecordDialog != null)
            {
                frameRecordDialog.Activate();
            }
            else
            {
                // Logging is switched on when the window opens with an empty log. Closing the
                // window switches it off again.
                if (studioCtrl.FrameRecordTable.Rows.Count == 0 && studioCtrl.LogFrameEnable == false)
                    studioCtrl.LogFrameEnable = true;
                FrameRecordDialog recordDialog = new FrameRecordDialog();
                recordDialog.studioCtrl = studioCtrl;
                recordDialog.recordframeList = recordframeList;
                recordDialog.requestClose += new FrameRecordDialog.infoevent(this.frameRecordDialogClosed_Trigger);
                frameRecordDialog = recordDialog;
                frameRecordDialog.Show();
            }
        }

        private void frameRecordDialogClosed_Trigger(object sender)
        {
            // Clearing the reference allows a new window next time. With LogFrameEnable false,
            // RunWorkerCompleted stops adding rows to the frame table.
            frameRecordDialog = null;
            studioCtrl.LogFrameEnable = false;
        }
        private void ViewDigitRecord_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = studioCtrl.LinkOn && !studioCtrl.UploadingAllHistoryWarn;
        }
        private void ViewDigitRecord_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only one record window exists at a time. It shares realRecordDataTable, which
            // TreatRcvFrame fills while recording is on.
            if (realTimeRecordDialog != null)
            {
                realTimeRecordDialog.Activate();
            }
            else
            {
                realTimeRecordDialog = new RealTimeRecordDialog();
                realTimeRecordDialog.realRecordDataTable = realRecordDataTable;
                realTimeRecordDialog.studioCtrl = studioCtrl;
                realTimeRecordDialog.realRecordDataDefList = realRecordDataDefList;
                realTimeRecordDialog.commandRequest += new RealTimeRecordDialog.infoevent(this.recordWindowCloseEvent_Trigger);
                realTimeRecordDialog.Show();
            }
        }
        #region private void recordWindowCloseEvent_Trigger(object sender, string cmdString)
        private void recordWindowCloseEvent_Trigger(object sender, string cmdString)
        {
            // The window reports closing with the string "Closed"; other strings are ignored.
            if (cmdString == "Closed")
                realTimeRecordDialog = null;
        }
        #endregion
        private void SwitchCanProtocol_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // e.Parameter must be a boxed int; any other type makes the unboxing cast throw
            // InvalidCastException.
            int switchValue = (int)e.Parameter;
            // Works like a radio group: every entry other than the chosen type is deselected.
            foreach (CustomPotocolSwitchModel var in studioCtrl.CanProtocolList)
            {
                if (var.VarType.Equals(switchValue))
                {
                    // If the chosen entry is selected, a switch frame for that type is queued, and
                    // a prompt window blocks until the reply marks it done or it is closed.
                    if (var.IsSelected)
                    {
                        DataFrame frame = SetCanProtocolType(switchValue);
                        FramesEnterQueue(frame);
                        OpenOperationPromptDialog(frame.Comment);
                    }
                    else
                    {
                        var.IsSelected = false;
                        
                    }
                }
                else
                {
                    var.IsSelected = false;
                }

            }
          
            
        }

        private void SwitchSerialPortProtocol_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Applies the same selection rules as SwitchCanProtocol_Executed to the serial-port
            // protocol list and the 485 switch frame.
            int switchValue = (int)e.Parameter;
            foreach (CustomPotocolSwitchModel var in studioCtrl.SerialPortProtocolList)
            {
                if (var.VarType.Equals(switchValue))
                {
                    if (var.IsSelected)
                    {
                        DataFrame frame = Set485ProtocolType(switchValue);
                        FramesEnterQueue(frame);
                        OpenOperationPromptDialog(frame.Comment);
                    }
                    else
                    {
                        var.IsSelected = false;
                   
                    }
                }
                else
                {
                    var.IsSelected = false;
                }
            }


        }
    }
}
