/*
 * Window start-up, settings, pack selection and several UI actions. PowerOnLoadProtocol picks a
 * protocol file during construction. DXWindow_Loaded and InitFlag copy the saved settings into
 * studioCtrl and the serial port and prepare the frame-log table. Packs are tracked as a bit mask,
 * PacksScanFlag: bit n stands for pack index n and is shown by check box checkBoxPack(n+1). The
 * per-box handlers, GetNextPackIndex and the one-second dispatcherTimer1 use this mask to step the
 * addressed pack. FramesEnterQueue is the common entry for sending requests; the remaining code
 * opens dialogs, switches language, records real-time data to files and colours chart points.
 */
using System;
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
using System.IO.Ports;
using Microsoft.Win32;
using System.Diagnostics;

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
    public partial class MainWindow
    {
        #region private void PowerOnLoadProtocol()
        /// <summary>
        /// Three sources are tried in order: a fixed protocol file in the Agreement folder under
        /// the application's start-up path, then the path saved in settings, then a scan of an
        /// Agreement folder relative to the current directory. Link_XML_Defined_DigitVar must run
        /// first, because the parser writes names into the fixed display variables it fetches.
        /// </summary>
        private void PowerOnLoadProtocol()
        {
            Link_XML_Defined_DigitVar();
            string fileName = Settings.Default.ProtocolFileName;
            string protocolFileName = System.Windows.Forms.Application.StartupPath + "\\Agreement\\KESTREL_16S_V20_EN.xml";
            if (File.Exists(protocolFileName))
            {
                // The language code is the two characters before ".xml", lower-cased; for example,
                // a path ending in "_EN.xml" gives "en".
                I18N.CurrentLanguage = protocolFileName.ToLower().Substring(protocolFileName.Length - 6, 2);
                // The return message is not checked here. On failure ProtocolLoaded stays false,
                // which keeps BuildLink disabled.
                ProtocolFileTreatMain(protocolFileName);
                Settings.Default.ProtocolFileName = protocolFileName;
                Settings.Default.Save();
            }
            else if (File.Exists(fileName))
            {
                // The same language rule is applied to the saved path.
                I18N.CurrentLanguage = fileName.ToLower().Substring(fileName.Length - 6, 2);
                ProtocolFileTreatMain(fileName);
            }
            else
            {
                // These relative paths resolve against the current directory, not the start-up
                // path used above.
                if (!Directory.Exists("Agreement"))
                {
                    Directory.CreateDirectory("Agreement");
                }
                else
                {
                    // An empty folder only shows a message; nothing is loaded.
                    if (Directory.GetFiles("Agreement").Length == 0)
                    {
                        System.Windows.MessageBox.Show((string)System.Windows.Application.Current.Resources["MainForm_MessageBoxContent"], (string)System.Windows.Application.Current.Resources["MainForm_MessageBoxTitle"], MessageBoxButton.OK, MessageBoxImage.Question);
                    }
                   else
                    {
                        // In this branch no file is loaded. A matching name only changes the saved
                        // ProtocolFileName in memory, and the current language decides which of
                        // the two file names is stored. Any other language shows a message for
                        // each matching file.
                        foreach (string file in Directory.GetFiles("Agreement"))
                        {
                            if (file.Contains("16S_V20_ADDR")) // 16Sv2.0地址模式
                            {
                                if (I18N.CurrentLanguage == "zh")
                                {
                                    Properties.Settings.Default.ProtocolFileName = Directory.GetCurrentDirectory() + "\\Agreement\\16S_V20_ADDR.xml";
                                    break;
                                }
                               else if (I18N.CurrentLanguage == "en")
                                {
                                    Properties.Settings.Default.ProtocolFileName = Directory.GetCurrentDirectory() + "\\Agreement\\16S_V20_ADDR_EN.xml";
                                    break;
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show((string)System.Windows.Application.Current.Resources["MainForm_MessageBoxContent"], (string)System.Windows.Application.Current.Resources["MainForm_MessageBoxTitle"], MessageBoxButton.OK, MessageBoxImage.Question);
                                }

                            }
                        }
                    }
                }
            }
            // The grid binds to studioCtrl whether or not a protocol was loaded.
            mainWinGrid.DataContext = studioCtrl;
        }

        #endregion
        #region private void InitFlag()
        /// <summary>
        /// Called after a protocol is loaded at run time. It repeats the settings part of
        /// DXWindow_Loaded without creating timers.
        /// </summary>
        private void InitFlag()
        {
            // Pack indices return to 0, so the first requests after loading address pack 0.
            studioCtrl.reqDispPackIndex = 0;
            studioCtrl.CurDispPackIndex = 0;
            studioCtrl.CurCommPackIndex = 0;

            studioCtrl.PacksScanFlag = Settings.Default.PacksFlag;
            studioCtrl.LoopDispDuty = Settings.Default.LoopDispDuty;
            //串口
            this.serialPort1.PortName = Settings.Default.PortName;
            this.serialPort1.BaudRate = Settings.Default.BaudRate;
            this.serialPort1.DataBits = Settings.Default.DataBits;
            this.serialPort1.StopBits = Settings.Default.StopBits;
            this.serialPort1.Parity = Settings.Default.Parity;
            this.serialPort1.ReadTimeout = 6000;
            this.selectWarnStateListBoxSource(true);
            // Clearing first avoids a DuplicateNameException from adding columns that
            // DXWindow_Loaded already created.
            studioCtrl.FrameRecordTable.Columns.Clear();
            studioCtrl.FrameRecordTable.Columns.Add("Direction", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Time", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Type", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Format", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Data", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Remarks", typeof(String));

            // The selection is first taken from the port and baudRate fields, then replaced by the
            // saved port name when ports exist. The baud rate always ends up as the saved value.
            portsComboBox.ItemsSource = ports;
            portsComboBox.SelectedItem = this.port;
            baudrateComboBox.ItemsSource = baudRateArray;
            baudrateComboBox.SelectedItem = this.baudRate;
            if (ports.Length == 0)
                System.Windows.MessageBox.Show((string)System.Windows.Application.Current.Resources["MainForm_PortNoExit"]);
            else
                portsComboBox.SelectedItem = Settings.Default.PortName;
            baudrateComboBox.SelectedItem = Settings.Default.BaudRate;
            SetPacksCheckState(studioCtrl.PacksScanFlag);
            // Counts the set bits from 1 to 20; bit 0 is not counted. For example, PacksScanFlag
            // 0x0A (bits 1 and 3) gives 2.
            studioCtrl.TotalPackCnt = Enumerable.Range(1, 20).Count(n => (studioCtrl.PacksScanFlag & (1u << n)) != 0);
            // Recreated so that its text comes from the current language.
            NonWarnStateVar = new StateVar((string)Application.Current.Resources["DataDefine_NoneWarn"], 0, 0, "Normal", null, null);
            studioCtrl.DispLoopScan = false;
        }
        #endregion

        #region private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        /// <summary>
        /// Runs once when the window loads. It applies the saved size limits, serial settings and
        /// pack mask, creates the two timers, builds the bindings and LED animations, and fetches
        /// the link-status storyboard.
        /// </summary>
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = studioCtrl.SoftWareName;
            // The saved window size is used as the minimum size.
            this.MinWidth = Settings.Default.MainWinWidth;
            this.MinHeight = Settings.Default.MainWinHeight;

            studioCtrl.reqDispPackIndex = 0;
            studioCtrl.CurDispPackIndex = 0;
            studioCtrl.CurCommPackIndex = 0;
            studioCtrl.PacksScanFlag = Settings.Default.PacksFlag;
            studioCtrl.LoopDispDuty = Settings.Default.LoopDispDuty;
            //串口
            this.serialPort1.PortName = Settings.Default.PortName;
            this.serialPort1.BaudRate = Settings.Default.BaudRate;
            this.serialPort1.DataBits = Settings.Default.DataBits;
            this.serialPort1.StopBits = Settings.Default.StopBits;
            this.serialPort1.Parity = Settings.Default.Parity;
            this.serialPort1.ReadTimeout = 6000;
            dispatcherTimer1 = new DispatcherTimer();
            dispatcherTimer1.Tick += new EventHandler(dispatcherTimer1_Tick);
            // dispatcherTimer1 ticks every second from here on and drives pack looping.
            dispatcherTimer1.Interval = new TimeSpan(0, 0, 0, 1);
            dispatcherTimer1.Start();

            freshDelayTimer = new DispatcherTimer();
            freshDelayTimer.Tick += new EventHandler(freshDelayTimer_Tick);
            // The interval is read once here. SendCommRequest sets it again from FreshDutyTimeSpan
            // before each restart, and only SendCommRequest starts this timer.
            freshDelayTimer.Interval = studioCtrl.FreshDutyTimeSpan;
            this.selectWarnStateListBoxSource(true);
            // Columns are added without clearing. InitFlag clears them before re-adding when a
            // protocol is loaded later.
            studioCtrl.FrameRecordTable.Columns.Add("Direction", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Time", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Type", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Format", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Data", typeof(String));
            studioCtrl.FrameRecordTable.Columns.Add("Remarks", typeof(String));

            portsComboBox.ItemsSource = ports;
            portsComboBox.SelectedItem = this.port;
            baudrateComboBox.ItemsSource = baudRateArray;
            baudrateComboBox.SelectedItem = this.baudRate;
            if (ports.Length == 0)
                System.Windows.MessageBox.Show((string)System.Windows.Application.Current.Resources["MainForm_PortNoExit"]);
            else
                portsComboBox.SelectedItem = Settings.Default.PortName;
            baudrateComboBox.SelectedItem = Settings.Default.BaudRate;
            SetPacksCheckState(studioCtrl.PacksScanFlag);
            studioCtrl.TotalPackCnt = Enumerable.Range(1, 20).Count(n => (studioCtrl.PacksScanFlag & (1u << n)) != 0);
            studioCtrl.DispLoopScan = false;
            this.InitDataBinding();
            this.InitCommStatusLedAnimation();
            TabGroup.ItemsSource = tabSource;

            // Begun when the link comes up and stopped when it goes down.
            linkStatusStoryBoard = (Storyboard)this.FindResource("linkStatusStoryBoard");
        }
        #endregion
       #region private void SetPortOK()
        /// <summary>
        /// Copies the combo choices into the port and the in-memory settings. The baud-rate cast
        /// needs a selected item. With more than one pack counted, the addressed pack starts at the
        /// lowest enabled index (see GetCurValidPackIndex).
        /// </summary>
        private void SetPortOK()
        {
            this.serialPort1.PortName = (string)portsComboBox.SelectedItem;
            this.serialPort1.BaudRate = (int)baudrateComboBox.SelectedItem;

            Settings.Default.PortName = this.serialPort1.PortName;
            Settings.Default.BaudRate = this.serialPort1.BaudRate;
            Settings.Default.DataBits = this.serialPort1.DataBits;
            Settings.Default.StopBits = this.serialPort1.StopBits;
            Settings.Default.Parity = this.serialPort1.Parity;
            if (studioCtrl.TotalPackCnt > 1)
                studioCtrl.CurCommPackIndex = GetCurValidPackIndex();
        }
        #endregion

        #region private void checkBoxPack_Checked(object sender, RoutedEventArgs e)
        private void checkBoxPack_Checked(object sender, RoutedEventArgs e)
        {
            // Takes the count from the totalPackCnt field. Loop scanning runs only with two or
            // more packs.
            studioCtrl.TotalPackCnt = totalPackCnt;
            if (studioCtrl.TotalPackCnt > 1)
            {
                studioCtrl.DispLoopScan = true;
            }
            else //当只有一个模块时候不能时能设置
            {
                studioCtrl.DispLoopScan = false;
            }
        }
        #endregion
        #region private void GetPacksCheckState()
        /// <summary>
        /// Sets CurCommPackIndex to n-1 for checked box n. Boxes are tested from 2 to 21 and each
        /// match overwrites the previous one, so the highest checked box wins; for example, boxes 3
        /// and 7 checked give index 6. With no box checked the index is left unchanged.
        /// </summary>
        private void GetPacksCheckState()
        {
            if (checkBoxPack2.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 1;
            }
            if (checkBoxPack3.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 2;
            }
            if (checkBoxPack4.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 3;
            }
            if (checkBoxPack5.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 4;
            }
            if (checkBoxPack6.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 5;
            }
            if (checkBoxPack7.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 6;
            }
            if (checkBoxPack8.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 7;
            }
            if (checkBoxPack9.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 8;
            }
            if (checkBoxPack10.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 9;
            }
            if (checkBoxPack11.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 10;
            }
            if (checkBoxPack12.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 11;
            }
            if (checkBoxPack13.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 12;
            }
            if (checkBoxPack14.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 13;
            }
            if (checkBoxPack15.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 14;
            }
            if (checkBoxPack16.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 15;
            }
            if (checkBoxPack17.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 16;
            }
            if (checkBoxPack18.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 17;
            }
            if (checkBoxPack19.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 18;
            }
            if (checkBoxPack20.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 19;
            }
            if (checkBoxPack21.IsChecked == true)
            {
                studioCtrl.CurCommPackIndex = 20;
            }
        }
        #endregion
        #region private void SetPacksCheckState(uint flags)
        private void SetPacksCheckState(uint flags)
        {
            // Mirrors the mask into the check boxes: bit n (value 1 << n) drives checkBoxPack(n+1)
            // for n from 1 to 20. Bit 0 has no box here.
            checkBoxPack2.IsChecked = ((flags & 0x02) != 0);
            checkBoxPack3.IsChecked = ((flags & 0x04) != 0);
            checkBoxPack4.IsChecked = ((flags & 0x08) != 0);
            checkBoxPack5.IsChecked = ((flags & 0x10) != 0);
            checkBoxPack6.IsChecked = ((flags & 0x20) != 0);
            checkBoxPack7.IsChecked = ((flags & 0x40) != 0);
            checkBoxPack8.IsChecked = ((flags & 0x80) != 0);
            checkBoxPack9.IsChecked = ((flags & 0x100) != 0);

            checkBoxPack10.IsChecked = ((flags & 0x200) != 0);
            checkBoxPack11.IsChecked = ((flags & 0x400) != 0);
            checkBoxPack12.IsChecked = ((flags & 0x800) != 0);
            checkBoxPack13.IsChecked = ((flags & 0x1000) != 0);
            checkBoxPack14.IsChecked = ((flags & 0x2000) != 0);
            checkBoxPack15.IsChecked = ((flags & 0x4000) != 0);
            checkBoxPack16.IsChecked = ((flags & 0x8000) != 0);
            checkBoxPack17.IsChecked = ((flags & 0x10000) != 0);
            checkBoxPack18.IsChecked = ((flags & 0x20000) != 0);

            checkBoxPack19.IsChecked = ((flags & 0x40000) != 0);
            checkBoxPack20.IsChecked = ((flags & 0x80000) != 0);
            checkBoxPack21.IsChecked = ((flags & 0x100000) != 0);
        }
        #endregion

        #region private void DXWindow_Closed(object sender, EventArgs e)
        private void DXWindow_Closed(object sender, EventArgs e)
        {
            // A modeless record window would otherwise stay open after the main window closes.
            if (realTimeRecordDialog != null)
                realTimeRecordDialog.Close();

            // Administrator mode is cleared when the window closes.
            studioCtrl.Administrator = false;
        }
        #endregion
        #region private void dispatcherTimer1_Tick(object sender, EventArgs e)
        private void dispatcherTimer1_Tick(object sender, EventArgs e)
        {
            // Runs every second.
            studioCtrl.TimeUpdate = true;
            {
                // With two or more packs the display loops. With one pack or none, the addressed
                // pack follows the check boxes; with an empty mask and checkPack unchecked, it
                // falls back to pack 0.
                if (studioCtrl.TotalPackCnt > 1)
                    studioCtrl.DispLoopScan = true;
                else
                {
                    studioCtrl.DispLoopScan = false;
                    GetPacksCheckState();
                    if (studioCtrl.PacksScanFlag == 0x0 && !checkPack.IsChecked.Value)
                        studioCtrl.CurCommPackIndex = 0;
                }
            }

            // The counter counts one-second ticks, so LoopDispDuty is in seconds. With
            // LoopDispDuty 5, the addressed pack moves every fifth tick to the next enabled pack
            // after the one currently displayed.
            if (studioCtrl.DispLoopScan && studioCtrl.LinkOn)
            {
                scanDutyCount++;
                if (scanDutyCount >= studioCtrl.LoopDispDuty)
                {
                    studioCtrl.CurCommPackIndex = GetNextPackIndex(studioCtrl.CurDispPackIndex);
                    scanDutyCount = 0;
                }
            }


        }
        #endregion
        #region void selectWarnStateListBoxSource(bool compact)
        /// <summary>
        /// In compact mode the list shows only active, non-"Normal" states, plus the placeholder
        /// when none are active and the link is up. Otherwise the full warning list is bound and
        /// warnOnList is emptied.
        /// </summary>
        void selectWarnStateListBoxSource(bool compact)
        {
            //清空警告列表内容
            if (compact)
            {
                warnOnList.Clear();
                foreach (StateVar item in warnStateList)
                {
                    if (item.StateValue && item.StateType != "Normal")
                        warnOnList.Add(item);
                }
                if (warnOnList.Count == 0 && studioCtrl.LinkOn)
                {
                    NonWarnStateVar.StateValue = true;
                    warnOnList.Add(NonWarnStateVar);
                }
                studioCtrl.WarnAndProtectStateListBox = warnOnList;
            }
            else
            {
                warnOnList.Clear();
                studioCtrl.WarnAndProtectStateListBox = warnStateList;
            }
        }
        #endregion
        #region byte GetCurValidPackIndex()
        /// <summary>
        /// Returns the lowest set bit from 0 to 19; for example, 0x0C gives 2. If none of those
        /// bits is set, the loop ends at 20.
        /// </summary>
        byte GetCurValidPackIndex()
        {
            int res = 0;
            while (res < 20)
            {
                if ((studioCtrl.PacksScanFlag & (1L << res)) != 0)
                {
                    break;
                }
                res++;
            }

            return (byte)res;
        }
        #endregion
        #region int GetNextPackIndex(int curPackIndex)
        /// <summary>
        /// Searches forward from curPackIndex for the next set bit, wrapping from 20 to 1, for at
        /// most 20 steps. Index 0 is never reached by the search, and an empty mask gives 0. For
        /// example, mask 0x0A (bits 1 and 3) with current index 3: steps 4 to 20 fail, 21 wraps to
        /// 1, bit 1 is set, so 1 is returned. If no bit from 1 to 20 is set, the last index tried
        /// is returned.
        /// </summary>
        int GetNextPackIndex(int curPackIndex)
        {
            int nextIndex = curPackIndex;
            for (int i = 0; i < 20; i++)
            {
                nextIndex++;
                if (nextIndex > 20) nextIndex = 1;
                if (studioCtrl.PacksScanFlag == 0x0)
                {
                    nextIndex = 0;
                    break;
                }
                else if ((studioCtrl.PacksScanFlag & (1L << nextIndex)) != 0)
                {
                    break;
                }
            }
            return nextIndex;
        }
        #endregion
        #region void FramesEnterQueue(params DataFrame[] frameArray)
        /// <summary>
        /// All requests enter the send path here. If nothing is queued and no exchange runs, the
        /// first frame is sent now and the rest are queued; otherwise every frame is queued in
        /// order. SendCommRequest then sends one queued frame after each completed exchange. The
        /// first branch reads frameArray[0], so at least one frame must be passed.
        /// </summary>
        void FramesEnterQueue(params DataFrame[] frameArray)
        {
            int i = 0;
            if (commReqQueue.Count == 0 && !backgroundWorker.IsBusy)
            {
                TxdRequestFrame(frameArray[0]);
                i++;
            }
            for (int j = i; j < frameArray.Length; j++)
            {
                commReqQueue.Enqueue(frameArray[j]);
            }
        }
        #endregion
        #region void UpdateWarnOnStateData(ObservableCollection<StateVar> viewList,PackInfoVar pack)
        /// <summary>
        /// Rebuilds the list from one pack's state copies. viewList is emptied first, so each
        /// active non-"Normal" state is added once, and the placeholder is added only when none are
        /// active.
        /// </summary>
        void UpdateWarnOnStateData(ObservableCollection<StateVar> viewList, PackInfoVar pack)
        {
            viewList.Clear();
            foreach (StateVar srcVar in pack.teleStateList)
            {
                if (srcVar.StateType == "Normal")
                    continue;
                int index = viewList.IndexOf(srcVar);
                if (index == -1 && srcVar.StateValue)
                {
                    viewList.Add(srcVar);
                    if (NonWarnStateVar.StateValue)
                    {
                        NonWarnStateVar.StateValue = false;
                        viewList.Remove(NonWarnStateVar);
                    }
                }
                else if (index != -1 && !srcVar.StateValue)
                {
                    viewList.RemoveAt(index);
                }
            }
            if (viewList.Count == 0)
            {
                NonWarnStateVar.StateValue = true;
                viewList.Add(NonWarnStateVar);
            }
        }
        #endregion

        #region  void UpdateWarnOnStateData(ObservableCollection<StateVar> viewList,ObservableCollection<StateVar> srcList)
        /// <summary>
        /// Incremental update of the compact warning list, done only when CompactWarn is on.
        /// Entries stay in the order they turned on: newly active states are appended and states
        /// that turned off are removed. The placeholder is removed when a state turns on and added
        /// back when the list empties. The list is then set as the bound source.
        /// </summary>
        void UpdateWarnOnStateData(ObservableCollection<StateVar> viewList, ObservableCollection<StateVar> srcList)
        {
            if (!studioCtrl.CompactWarn)
                return;
            //根据视图中告警变量是否被更新为true，或是更新为false
            foreach (StateVar srcVar in srcList)
            {
                if (srcVar.StateType == "Normal")
                    continue;
                int index = viewList.IndexOf(srcVar);
                if (index == -1)//不存在变量
                {
                    if (srcVar.StateValue)//现在是真，打开告警
                    {
                        viewList.Add(srcVar);
                        if (NonWarnStateVar.StateValue)
                        {
                            NonWarnStateVar.StateValue = false;
                            viewList.Remove(NonWarnStateVar);
                        }
                    }
                }
                else
                {
                    if (!srcVar.StateValue)//现在为假，关闭告警
                        viewList.RemoveAt(index);
                }
            }
            if (viewList.Count == 0)
            {
                NonWarnStateVar.StateValue = true;
                viewList.Add(NonWarnStateVar);
            }
            studioCtrl.WarnAndProtectStateListBox = viewList;
        }
        #endregion

        #region //气泡指示处理打开操作提示对话框
        private void RequestSendEvent_Trigger(object sender, RequestSendEventArgs e)
        {
            // Dialogs send frames through the same queue as the window's own requests.
            FramesEnterQueue(e.FrameToSend );
        }

      
        /// <summary>
        /// The prompt window is modal. While it is open, the field lets TreatRcvFrame and
        /// TreatReceiveError set its result or error text; the field is cleared once the window
        /// closes.
        /// </summary>
        private void OpenOperationPromptDialog(string operationText)
        {


            operationPromptDialog = new TransitionWindow(10, 1000, false);
            operationPromptDialog.OperationText = operationText;
            operationPromptDialog.ShowDialog();

            operationPromptDialog = null;//释放资源并准备下一次使用
        }
        #endregion

        #region //对话框类命令响应动作
        private void scheduleButton_ItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The schedule dialog sends frames through the queue and opens prompt windows through
            // the window.
            RemoteScheduleDialog scheduleDialog = new RemoteScheduleDialog();
            scheduleDialog.studioCtrl = studioCtrl;
            scheduleDialog.openPromptDialogEvent += new OpenPromptDialogEvent(this.OpenOperationPromptDialog);
            scheduleDialog.requestSendEvent += new RemoteScheduleDialog.infoevent(this.RequestSendEvent_Trigger);

            scheduleDialog.ShowDialog();
        }

        /// <summary>
        /// The dialog works on copies of the settings. On OK, the values are written back to
        /// settings, studioCtrl and the serial port's framing. Port name and baud rate reach the
        /// port only through the combo boxes and SetPortOK at the next link.
        /// </summary>
        private void settingButton_ItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ConfigDialog config = new ConfigDialog();
            config.studioCtrl = studioCtrl;
            config.port = Settings.Default.PortName;
            config.baudRate = Settings.Default.BaudRate;
            config.dataBits = Settings.Default.DataBits;
            config.stopBits = Settings.Default.StopBits;
            config.parity = Settings.Default.Parity;
            config.remoteFreshMode = studioCtrl.FreshMode;
            config.remoteFreshDuty = studioCtrl.FreshDuty;
            config.loopDispDuty = studioCtrl.LoopDispDuty;
            // The dialog's mask has no place for bit 0, so bit n here is bit n-1 there; for
            // example, 0x0A becomes 0x05, and the left shift on OK restores it.
            config.packsScanFlag = studioCtrl.PacksScanFlag >> 1;

            if (config.ShowDialog() == true)
            {
                Settings.Default.PortName = config.port;
                Settings.Default.BaudRate = config.baudRate;
                Settings.Default.DataBits = config.dataBits;
                Settings.Default.StopBits = config.stopBits;
                Settings.Default.Parity = config.parity;
                this.serialPort1.DataBits = config.dataBits;
                this.serialPort1.StopBits = config.stopBits;
                this.serialPort1.Parity = config.parity;
                studioCtrl.FreshMode = config.remoteFreshMode;
                studioCtrl.FreshDuty = config.remoteFreshDuty;
                studioCtrl.LoopDispDuty = config.loopDispDuty;
                studioCtrl.PacksScanFlag = config.packsScanFlag << 1;
                Settings.Default.PacksFlag = studioCtrl.PacksScanFlag;
                Settings.Default.LoopDispDuty = studioCtrl.LoopDispDuty;
                // The pack count comes from the dialog rather than being counted from the mask.
                studioCtrl.TotalPackCnt = config.totalPackCnt;
                SetPacksCheckState(studioCtrl.PacksScanFlag);
                portsComboBox.SelectedItem = config.port;
                baudrateComboBox.SelectedItem = config.baudRate;
            }
        }

        private void loginButton_ItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            LoginDialog loginDialog = new LoginDialog();
            loginDialog.studioCtrl = studioCtrl;
            loginDialog.ShowDialog();
        }

        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {

            // Opens a modeless multi-pack view that shares studioCtrl.
            MultPackView mpv = new MultPackView();
            mpv.studioCtrl = studioCtrl;
            mpv.Show();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Before the view opens, loop scanning is forced on, pack 1 is addressed and every
            // pack's summary is reset.
            studioCtrl.DispLoopScan = true;
            studioCtrl.CurCommPackIndex = 1;
            clearMultiPackBuffer();
            MultPackView mpv = new MultPackView();
            mpv.studioCtrl = studioCtrl;
            mpv.Show();

        }
        void clearMultiPackBuffer()
        {
            // Each pack summary is set to "OffLine" with zero values and cell indexes.
            for (int i = 0; i < StudioCtrl.packInfoList.Count; i++)
            {
                StudioCtrl.packInfoList[i].PackState = "OffLine";
                StudioCtrl.packInfoList[i].PackVoltage = 0.0f;
                StudioCtrl.packInfoList[i].PackCurrent = 0.0f;
                StudioCtrl.packInfoList[i].CurCapacity = 0.0f;
                StudioCtrl.packInfoList[i].AllCapacity = 0.0f;
                StudioCtrl.packInfoList[i].AvrCellVolt = 0.0f;
                StudioCtrl.packInfoList[i].MaxCellVolt = 0.0f;
                StudioCtrl.packInfoList[i].MinCellVolt = 0.0f;
                StudioCtrl.packInfoList[i].MaxCellVoltIndex = 0;
                StudioCtrl.packInfoList[i].MinCellVoltIndex = 0;


            }
        }


        //直接在项目窗口点击更改串口时，更改此处
        private void portComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // The port list is read again each time the list opens; this local array hides the
            // field of the same name. With no ports, BuildLink is disabled through
            // CommPortSelected.
            string[] ports = SerialPort.GetPortNames();
            portsComboBox.ItemsSource = ports;

            if (ports.Count() <= 0)
            {
                studioCtrl.CommPortSelected = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }
        //保存窗口布局
        private void savelayout_ItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // RestoreBounds gives the normal-window size even when the window is maximized.
            // DXWindow_Loaded uses these values as the minimum size.
            Settings.Default.MainWinHeight = this.RestoreBounds.Height;
            Settings.Default.MainWinWidth = this.RestoreBounds.Width;
        }
        private void reset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Forces the link state to off; the port and the worker are not touched here.
            studioCtrl.LinkStatus = LinkStatusEnum.LINK_OFF;
        }


        private void checkBoxPack1_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void SetPackAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any integer is accepted as the addressed pack. Non-numeric text shows a message
                // instead.
                int tempAdd = 0;
                if (int.TryParse(PackAddr.Text, out tempAdd))
                    studioCtrl.CurCommPackIndex = tempAdd;
                else
                    System.Windows.MessageBox.Show((string)System.Windows.Application.Current.Resources["MainForm_MessageBoxInvalid"], (string)System.Windows.Application.Current.Resources["MainForm_MessageBoxError"], MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception error)
            {
                System.Windows.MessageBox.Show(error.Message, (string)System.Windows.Application.Current.Resources["MainForm_MessageBoxError"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void checkBoxPack2_Checked(object sender, RoutedEventArgs e)
        {
            // Box n stands for bit n-1 and pack index n-1. Checking sets the bit, adds one to the
            // pack count and addresses that pack; unchecking clears the bit and subtracts one. An
            // indeterminate (null) state changes neither. Loop scanning then follows the count: on
            // with two or more packs, off otherwise.
            if (checkBoxPack2.IsChecked == true)
            {
                studioCtrl.PacksScanFlag |= 2;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 1;
            }
            else if (checkBoxPack2.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 1);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack3_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 2 (0x04) and pack index 2.
            if ((bool)checkBoxPack3.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 4;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 2;
            }
            else if (checkBoxPack3.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 2);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack4_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 3 (0x08) and pack index 3.
            if ((bool)checkBoxPack4.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 8;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 3;
            }
            else if (checkBoxPack4.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 3);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack5_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 4 (0x10) and pack index 4.
            if ((bool)checkBoxPack5.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x10;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 4;
            }
            else if (checkBoxPack5.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 4);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack6_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 5 (0x20) and pack index 5.
            if ((bool)checkBoxPack6.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x20;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 5;
            }
            else if (checkBoxPack6.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 5);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack7_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 6 (0x40) and pack index 6.
            if ((bool)checkBoxPack7.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x40;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 6;
            }
            else if (checkBoxPack7.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 6);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack8_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 7 (0x80) and pack index 7.
            if ((bool)checkBoxPack8.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x80;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 7;
            }
            else if (checkBoxPack8.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 7);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack9_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 8 (0x100) and pack index 8.
            if ((bool)checkBoxPack9.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x100;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 8;
            }
            else if (checkBoxPack9.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 8);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack10_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 9 (0x200) and pack index 9.
            if ((bool)checkBoxPack10.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x200;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 9;
            }
            else if (checkBoxPack10.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 9);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack11_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 10 (0x400) and pack index 10.
            if ((bool)checkBoxPack11.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x400;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 10;
            }
            else if (checkBoxPack11.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 10);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }

        private void checkBoxPack12_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 11 (0x800) and pack index 11.
            if ((bool)checkBoxPack12.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x800;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 11;
            }
            else if (checkBoxPack12.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 11);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack13_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 12 (0x1000) and pack index 12.
            if ((bool)checkBoxPack13.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x1000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 12;
            }
            else if (checkBoxPack13.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 12);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack14_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 13 (0x2000) and pack index 13.
            if ((bool)checkBoxPack14.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x2000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 13;
            }
            else if (checkBoxPack14.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 13);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack15_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 14 (0x4000) and pack index 14.
            if ((bool)checkBoxPack15.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x4000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 14;
            }
            else if (checkBoxPack15.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 14);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack16_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 15 (0x8000) and pack index 15.
            if ((bool)checkBoxPack16.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x8000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 15;
            }
            else if (checkBoxPack16.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 15);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack17_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 16 (0x10000) and pack index 16.
            if ((bool)checkBoxPack17.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x10000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 16;
            }
            else if (checkBoxPack17.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 16);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack18_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 17 (0x20000) and pack index 17.
            if ((bool)checkBoxPack18.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x20000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 17;
            }
            else if (checkBoxPack18.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 17);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack19_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 18 (0x40000) and pack index 18.
            if ((bool)checkBoxPack19.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x40000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 18;
            }
            else if (checkBoxPack19.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 18);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack20_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 19 (0x80000) and pack index 19.
            if ((bool)checkBoxPack20.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x80000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 19;
            }
            else if (checkBoxPack20.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 19);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        private void checkBoxPack21_Checked(object sender, RoutedEventArgs e)
        {
            // Same rules as checkBoxPack2_Checked, for bit 20 (0x100000) and pack index 20.
            if ((bool)checkBoxPack21.IsChecked)
            {
                studioCtrl.PacksScanFlag |= 0x100000;
                studioCtrl.TotalPackCnt += 1;
                studioCtrl.CurCommPackIndex = 20;
            }
            else if (checkBoxPack21.IsChecked == false)
            {
                studioCtrl.PacksScanFlag = clrBit(studioCtrl.PacksScanFlag, 20);
                studioCtrl.TotalPackCnt -= 1;
            }
            if (studioCtrl.TotalPackCnt <= 1)
                studioCtrl.DispLoopScan = false;
            else
                studioCtrl.DispLoopScan = true;
        }
        #region uint clrBit(uint src, byte bitindex)
        uint clrBit(uint src, byte bitindex)
        {
            // Clears one bit; for example, clrBit(0x0A, 1) gives 0x08.
            return src & ~(1u << bitindex);
        }
        #endregion

        /// <summary>
        /// 中文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zh_ItemClick(object sender, RoutedEventArgs e)
        {
            // Switching language changes resource lookups, so captions are read again and both
            // record tables are rebuilt with new column names. Old record rows are dropped because
            // their columns were replaced. The choice is stored in the in-memory settings.
            I18N.CurrentLanguage = "zh";
            cellMaxVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MaxCellVolt"];
            cellMinVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MinCellVolt"];
            studioCtrl.MaxVoltCellHeader = (string)Application.Current.Resources["BackGround_MaxVolt"];
            studioCtrl.MinVoltCellHeader = (string)Application.Current.Resources["BackGround_MinVolt"];
            InitRealTimeRecordDataTable();
            realRecordDataTable.Rows.Clear();
            InitHistoryWarnDataTable();

            Properties.Settings.Default.Language = I18N.CurrentLanguage;

        }
        /// <summary>
        /// 英文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void en_ItemClick(object sender, RoutedEventArgs e)
        {
            // Same steps as zh_ItemClick, for English.
            I18N.CurrentLanguage = "en";
            cellMaxVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MaxCellVolt"];
            cellMinVoltDigit.VarName = (string)Application.Current.Resources["MainForm_MinCellVolt"];
            studioCtrl.MaxVoltCellHeader = (string)Application.Current.Resources["BackGround_MaxVolt"];
            studioCtrl.MinVoltCellHeader = (string)Application.Current.Resources["BackGround_MinVolt"];
            InitRealTimeRecordDataTable();
            realRecordDataTable.Rows.Clear();
            InitHistoryWarnDataTable();

            Properties.Settings.Default.Language = I18N.CurrentLanguage;

        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Queues a manufacturer-information request for the addressed pack.
            FramesEnterQueue(ReqManufactureFrame());
        }

        private void CheckPack_Click(object sender, RoutedEventArgs e)
        {

        }

        private void snButton_ItemClick(object sender, RoutedEventArgs e)
        {
            // The serial-number dialog sends frames through the queue and opens prompt windows
            // through the window.
            SNSettingDialog snSetting = new SNSettingDialog();
            snSetting.studioCtrl = studioCtrl;
            snSetting.requestSendEvent += new SNSettingDialog.infoevent(this.RequestSendEvent_Trigger);
            snSetting.openPromptDialogEvent += new OpenPromptDialogEvent(this.OpenOperationPromptDialog);

            snSetting.ShowDialog();
        }

        private void downloadButton_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //设置外部程序的启动参数startinfo
                Process updateprocess = new Process();
                // The updater is started from the current directory with the language code as its
                // only argument. A missing file or a start failure is shown in a message box.
                updateprocess.StartInfo.Arguments = I18N.CurrentLanguage;
                updateprocess.StartInfo.FileName = Directory.GetCurrentDirectory() + "/FirmwareUpdate.exe";
                updateprocess.StartInfo.CreateNoWindow = true;
                updateprocess.Start();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

     
        private void BarCheckItem_ItemClick(object sender, RoutedEventArgs e)
        {
            // The sender must be the toggle button; the as-cast gives null for any other sender.
            DevExpress.Xpf.WindowsUI.AppBarToggleButton enterItem = sender as DevExpress.Xpf.WindowsUI.AppBarToggleButton;
            if ((bool)enterItem.IsChecked)
            {
                try
                {
                    if (!Directory.Exists("RealTimeRecord"))
                    {
                        Directory.CreateDirectory("RealTimeRecord");
                    }
                    // Files are named from the current minute, for example
                    // RealTimeRecord\yyyyMMdd_HHmm_Pack_2.xls. TreatRcvFrame later appends each
                    // row to the file of the pack that row belongs to.
                    string baseFileName = $@"RealTimeRecord\{DateTime.Now:yyyyMMdd_HHmm}";
                    studioCtrl.DigitRecordSyncFileName = baseFileName;
                    #region 建立最大16模块的表头
                    StringBuilder builder = new StringBuilder();
                    //使用Tab分隔
                    string separator = "\t";
                    string lineSeparator = "\r\n";
                    // The header skips column 0 (the row number) to match dataRowToCSV, which also
                    // starts at column 1.
                    foreach (DataColumn dataColumn in realRecordDataTable.Columns)
                    {
                        if (dataColumn == realRecordDataTable.Columns[0])//序号不输出
                            continue;
                        builder.Append(dataColumn.Caption);
                        builder.Append(separator);//TAB 制表符而不是分割，需要使用工具打开
                    }
                    builder.Append(lineSeparator);
                    // Only bits 0 to 15 are tested here. With an empty mask, the same Pack_0 file
                    // is rewritten on every pass and ends up holding one header. Files for the
                    // same minute are overwritten.
                    for (int i = 0; i < 16; i++)
                    {
                        if (studioCtrl.PacksScanFlag == 0x0)
                        {
                            string finalFileStr = $@"{baseFileName}_Pack_0.xls";
                            // UnicodeEncoding.Default is the inherited Encoding.Default, so the
                            // text is written in the system's default encoding.
                            File.WriteAllText(finalFileStr, builder.ToString(), UnicodeEncoding.Default);
                        }
                        else
                        {
                            if ((studioCtrl.PacksScanFlag & (1L << i)) != 0)
                            {
                                string finalFileStr = $@"{baseFileName}_Pack_{i}.xls";
                                File.WriteAllText(finalFileStr, builder.ToString(), UnicodeEncoding.Default);
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    string msg = (string)Application.Current.Resources["RealTimeForm_CreateFileFail"] + ex.Message;
                    System.Windows.MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Recording starts even if file creation failed.
                studioCtrl.DigitRecording = true;
            }
            else
            {
                studioCtrl.DigitRecording = false;
            }           
        }
   


        private void chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            // Each point's Tag must be a DigitVar. Its prompt status picks the colour, and unknown
            // statuses get the orange default.
            DrawOptions drawOptions = e.DrawOptions;
            DigitVar var = (DigitVar)e.SeriesPoint.Tag;
            Color newColor;
            switch (var.VarPromptStatus)
            {
                case "ProtectOn": newColor = Color.FromArgb(255, 255, 0, 0); break;
                case "WarnOn": newColor = Color.FromArgb(255, 255, 255, 0); break;
                case "NormalOn": newColor = Color.FromArgb(255, 200, 252, 190); break;
                case "OverOn": newColor = Color.FromArgb(255, 245, 150, 91); break;
                case "UnderOn": newColor = Color.FromArgb(255, 239, 93, 252); break;
                case "OtherOn": newColor = Color.FromArgb(255, 128, 128, 128); break;
                default: newColor = Color.FromArgb(255, 249, 170, 15); break;
            }
            // A balancing cell gets the balance text appended to its label; for other cells, any
            // balance text is removed.
            if (var.IsBalance)
            {
                e.LabelText += "   "+ (string)Application.Current.Resources["MainForm_OnBalance"];
            }
            else
            {
                if(e.LabelText.Contains((string)Application.Current.Resources["MainForm_OnBalance"]))
                 e.LabelText = e.LabelText.Replace((string)Application.Current.Resources["MainForm_OnBalance"], "");
                    
            }
            drawOptions.Color = newColor;

        }
        #endregion
    }
}
