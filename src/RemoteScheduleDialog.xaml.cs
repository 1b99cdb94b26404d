/*
 * Lets the user start or stop scheduled recording for the pack shown in studioCtrl by sending a
 * request frame. On load, the window binds its own StartTime, EndTime and DutySeconds to mainGrid,
 * with defaults of now, one day later and 10. Checking the start box validates the values and
 * builds a start frame holding both times and the interval. Unchecking it builds a stop frame
 * instead. Either frame goes out through requestSendEvent, and its Comment is passed to
 * openPromptDialogEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BatteryMonitor
{
    /// <summary>
    /// RemoteScheduleDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RemoteScheduleDialog : DevExpress.Xpf.Core.DXWindow, System.ComponentModel.INotifyPropertyChanged
    {
        public RemoteScheduleDialog()
        {
            InitializeComponent();
        }
        public delegate void infoevent(object sender, RequestSendEventArgs e);
        public event infoevent requestSendEvent;
        public event OpenPromptDialogEvent openPromptDialogEvent;
        public StudioCtrl studioCtrl;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        private DateTime startTime;
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("StartTime"));
            }
        }
        private DateTime endTime;
        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("EndTime"));
            }
        }
        private int dutySeconds;
        public int DutySeconds
        {
            get { return dutySeconds; }
            set
            {
                dutySeconds = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("DutySeconds"));
            }
        }

        private void BarCheckItem_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (StartCheckbox.IsChecked.Value)
            {
                string msg = string.Empty;
                // Both checks always run, so their messages add up, and any message at all blocks
                // sending.
                if (StartTime >= EndTime)
                    msg = (string)Application.Current.Resources["ScheduleForm_MomentError"];
                if (DutySeconds <= 0)
                    msg += (string)Application.Current.Resources["ScheduleForm_IntervalError"];
                if (msg != string.Empty)
                {
                    MessageBox.Show(msg, (string)Application.Current.Resources["ScheduleForm_DataError"], MessageBoxButton.OK, MessageBoxImage.Error);
                    // Nothing was sent, so the box is unchecked again without sending a stop.
                    StartCheckbox.CheckedChanged -= BarCheckItem_CheckedChanged;
                    StartCheckbox.IsChecked = false;
                    StartCheckbox.CheckedChanged += BarCheckItem_CheckedChanged;
                    return;
                }
                StartCheckbox.Content = (string)Application.Current.Resources["ScheduleForm_Start"];
                DataFrame dataframe = ReqStartScheduleRecordFrame(StartTime, EndTime, DutySeconds);
                // Both events are raised without a null check, so the owner must subscribe to
                // both, and set studioCtrl, before the box is used.
                requestSendEvent(this, new RequestSendEventArgs(dataframe));
                openPromptDialogEvent(dataframe.Comment);
            }
            else
            {
                // Unchecking skips validation and always sends the stop request.
                StartCheckbox.Content = (string)Application.Current.Resources["ScheduleForm_Stop"];
                DataFrame dataframe = ReqStopScheduleRecordFrame();
                requestSendEvent(this, new RequestSendEventArgs(dataframe));
                openPromptDialogEvent(dataframe.Comment);
            }
        }

        private void BarButtonItem_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mainGrid.DataContext = this;
            StartTime = DateTime.Now;
            EndTime = StartTime.AddDays(1);
            DutySeconds = 10;
        }
        /// <summary>
        /// Packs the schedule into 14 fields, 17 bytes in all. A one-byte code 0x10 comes first.
        /// The start time follows, with the year in two bytes and month, day, hour, minute and
        /// second in one byte each, and the end time in the same layout. The interval comes last,
        /// in two bytes. For example, a start at 08:30:15 gives hour 8, minute 30 and second 15.
        /// </summary>
        private DataFrame ReqStartScheduleRecordFrame(DateTime startDateTime, DateTime endDateTime, int interval)
        {
            // ParaInfo is a struct, as the field-by-field setup of an unassigned local shows, so
            // each array element already exists and its fields can be set directly.
            ParaInfo[] paras = new ParaInfo[14];
            //0x10 开始定时记录点
            paras[0].Value = 16; paras[0].ByteNum = 1;
            paras[1].Value = startDateTime.Year; paras[1].ByteNum = 2;
            paras[2].Value = startDateTime.Month; paras[2].ByteNum = 1;
            paras[3].Value = startDateTime.Day; paras[3].ByteNum = 1;
            paras[4].Value = startDateTime.Hour; paras[4].ByteNum = 1;
            paras[5].Value = startDateTime.Minute; paras[5].ByteNum = 1;
            paras[6].Value = startDateTime.Second; paras[6].ByteNum = 1;
            //结束时刻
            paras[7].Value = endDateTime.Year; paras[7].ByteNum = 2;
            paras[8].Value = endDateTime.Month; paras[8].ByteNum = 1;
            paras[9].Value = endDateTime.Day; paras[9].ByteNum = 1;
            paras[10].Value = endDateTime.Hour; paras[10].ByteNum = 1;
            paras[11].Value = endDateTime.Minute; paras[11].ByteNum = 1;
            paras[12].Value = endDateTime.Second; paras[12].ByteNum = 1;
            // Only two bytes carry the interval, so the value must fit that width.
            paras[13].Value = interval; paras[13].ByteNum = 2;

            // The frame targets whichever pack is currently displayed, at the time of the click.
            int curPackIndex = studioCtrl.CurDispPackIndex;
            DataFrame dataframe = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_ScheduleRecord, curPackIndex, paras);
            dataframe.Comment = (string)Application.Current.Resources["DataFrame_OpenScheduleRecord"];
            return dataframe;
        }
        private DataFrame ReqStopScheduleRecordFrame()
        {
            // A single one-byte field, 0x1F, makes up the whole stop request; pack, protocol
            // version and command are the same as for the start frame.
            ParaInfo paraItem; paraItem.ByteNum = 1; paraItem.Value = 0x1F;  //关闭定时记录
            int curPackIndex = studioCtrl.CurDispPackIndex;
            DataFrame dataframe = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_ScheduleRecord, curPackIndex, new ParaInfo[] { paraItem });
            dataframe.Comment = (string)Application.Current.Resources["DataFrame_OpenScheduleRecord"];
            return dataframe;
        }
    }
}
