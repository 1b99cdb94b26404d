/*
 * Shows the communication record table held by studioCtrl, which the caller must assign before the
 * window loads, since Loaded makes it the data context and the toolbar handlers read its
 * FrameRecordTable. Save writes that table as tab-separated text to a file the user picks, and
 * Clear removes every row from it. Closing the window raises requestClose so the owner can react.
 * CommunicationRecord is a change-notifying model of one exchange, holding request and response
 * text, their info texts and an acknowledgement error flag.
 */
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BatteryMonitor
{
    /// <summary>
    /// 通信记录界面
    /// </summary>
    public partial class FrameRecordDialog : DXWindow
    {
        public delegate void infoevent(object sender);

        //通知上层关闭
        public event infoevent requestClose;
        /// <summary>
        /// Must be non-null before Loaded, Save or Clear runs; each of them dereferences it without
        /// a check.
        /// </summary>
        public StudioCtrl studioCtrl;

        public ObservableCollection<CommunicationRecord> recordframeList = new ObservableCollection<CommunicationRecord>();

        public FrameRecordDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Turns the timestamp into text usable in a file name: a value shaped like "yyyy/MM/dd
        /// hh:mm:ss" becomes "yyyyMMdd_hhmmss".
        /// </summary>
        private string ReplaceChars(string input)
        {
            if (input == null) return "";

            input = input.Replace(" ", "_").Replace(":", "").Replace("/", "");
            return input;
        }

        private void Save_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            //// 用户按保存时我们要保存报表中的所有内容,创建记录条数时间戳，避免覆盖
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = "*.xls";
            dlg.AddExtension = true;
            dlg.Filter = "xls files (*.xls)|*.xls|All files (*.*)|*.*";
            dlg.OverwritePrompt = true;
            dlg.CheckPathExists = true;
            dlg.FileName = "DataRecord_" + ReplaceChars(System.DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss"));



            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as not saving.
            if (dlg.ShowDialog() == true && dlg.FileName != null)
            {
                string path = dlg.FileName;       // 取得文件路径
                // Passing false for append replaces any existing file. Encoding.Default depends on
                // the runtime: the system ANSI code page on .NET Framework, UTF-8 on .NET Core and
                // later.
                using (System.IO.StreamWriter stream =
          new System.IO.StreamWriter(path, false, Encoding.Default)) //覆盖原来的文件
                {
                    //写当前报表的标题，无index
                    StringBuilder sb = new StringBuilder();
                    // The header is built only when the table exists and has columns; otherwise an
                    // empty first line is still written below.
                    if (studioCtrl.FrameRecordTable != null && studioCtrl.FrameRecordTable.Columns.Count > 0)
                    {
                        for (int i = 0; i < recordTable.Columns.Count; i++)
                        {
                            string caption = studioCtrl.FrameRecordTable.Columns[i].Caption;
                            if (caption != "保留")
                            {
                                // Every caption is followed by a tab, the last one too, so each
                                // line ends in a tab; data rows below keep the same column order
                                // and skipping.
                                sb.Append(caption).Append("\t");
                            }

                        }
                    }
                    stream.WriteLine(sb.ToString());


                    // Writes one line per DataTable row, in the table's row order.
                    for (int i = 0; i < studioCtrl.FrameRecordTable.Rows.Count; i++)
                    {
                        //调度记录行
                        StringBuilder sbRow = new StringBuilder();

                        // A DBNull cell prints as an empty string, so missing values keep their
                        // column position.
                        for (int j = 0; j < recordTable.Columns.Count; j++)
                        {
                            // Each cell is written as its ToString() text followed by a tab. Cells
                            // of "保留" columns are left out, as in the header line.
                            if (studioCtrl.FrameRecordTable.Columns[j].Caption != "保留")
                                sbRow.Append(studioCtrl.FrameRecordTable.Rows[i][j].ToString() + "\t");
                        }

                        stream.WriteLine(sbRow.ToString());

                    }
                    stream.Flush();//写入
                    stream.Close();
                }


            }
        }

        private void Clear_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {

            // Empties the same table that Save writes, so saving after a clear produces only the
            // header line.
            studioCtrl.FrameRecordTable.Rows.Clear();
        }
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //绑定数据源
            mainDockPanel.DataContext = studioCtrl;

            // A static DevExpress switch: it turns off the grid's detection of data-source changes
            // made off the UI thread for every grid in the process, not just this window's.
            DXGridDataController.DisableThreadingProblemsDetection = true;

        }
        private void DXWindow_Closed(object sender, EventArgs e)
        {

            // Passes this window so a handler can tell which dialog closed; with no subscribers
            // nothing is raised.
            if (requestClose != null) requestClose(this);
        }

        private void BarCheckItem_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {

        }
    }

    //跟中上层界面是一致的
    public class CommunicationRecord : INotifyPropertyChanged
    {
        #region "INotifyPropertyChanged"
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter below calls this even when the new value equals the old one, so bound
        /// controls refresh on every assignment.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);//这儿的 PropertyChanged只是自己在上面定义的，不是系统的
            }
        }

        #endregion
        /// <summary>
        /// Starts false, so a record built by either constructor is not marked as an
        /// acknowledgement error until set.
        /// </summary>
        private bool isAckError = false;
        public bool IsAckError
        {
            get
            {
                return isAckError;
            }
            set
            {
                isAckError = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsAckError"));
            }
        }
        private string requestText;
        public string RequestText
        {
            get
            {
                return requestText;
            }
            set
            {
                requestText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("RequestText"));
            }
        }
        private string responseText;
        public string ResponseText
        {
            get
            {
                return responseText;
            }
            set
            {
                responseText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ResponseText"));
            }
        }

        private string reqInfoText;
        public string ReqInfoText
        {
            get
            {
                return reqInfoText;
            }
            set
            {
                reqInfoText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ReqInfoText"));
            }
        }

        private string ackInfoText;
        public string AckInfoText
        {
            get
            {
                return ackInfoText;
            }
            set
            {
                ackInfoText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("AckInfoText"));
            }
        }

        public CommunicationRecord()
        {


        }

        /// <summary>
        /// 构造函数-
        /// </summary>
        /// <param name="reqInfo">请求的info</param>
        public CommunicationRecord(string reqInfo, string reqText, string ackText, string ackInfo)
        {
            // Parameters map by position: reqInfo to ReqInfoText, reqText to RequestText, ackText
            // to ResponseText, ackInfo to AckInfoText. Going through the setters raises
            // PropertyChanged, which nothing can have subscribed to yet.
            ReqInfoText = reqInfo;
            RequestText = reqText;
            ResponseText = ackText;
            AckInfoText = ackInfo;

        }
    }
}
