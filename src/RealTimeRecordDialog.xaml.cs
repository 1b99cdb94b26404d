/*
 * Shows a grid of live records per pack and writes them to tab-separated files. The owner fills
 * studioCtrl, realRecordDataTable and realRecordDataDefList before the window loads. On load, grid
 * columns are built in the same order as the table columns: one per fixed field and one per
 * DigitVar. The start button writes header-only files for each scanned pack, hands their base name
 * to studioCtrl and switches recording on. Save exports the whole table grouped by pack, clear
 * empties it and resets the record count, and closing raises commandRequest with "Closed".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;

namespace BatteryMonitor
{
    /// <summary>
    /// RealTimeRecordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimeRecordDialog : DXWindow
    {

        public RealTimeRecordDialog()
        {
            InitializeComponent();
        }

        public delegate void infoevent(object sender, String cmdType);
        public event infoevent commandRequest;
        public StudioCtrl studioCtrl;
        public List<DigitVar> realRecordDataDefList;
        public DataTable realRecordDataTable;


        private void StartButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            BarButtonItem btn = sender as BarButtonItem;
            // The button's caption chooses the action: the caption stored under RealTimeForm_Run
            // starts recording, and any other caption stops it.
            if ((string)btn.Content == (string)Application.Current.Resources["RealTimeForm_Run"])
            {
                try
                {
                    Directory.CreateDirectory("RealTimeRecord");
                    // The base name has no extension, sits under a folder relative to the current
                    // directory and is precise to the minute, so two starts within the same minute
                    // reuse the same files and rewrite their headers.
                    string fileName = string.Format(@"RealTimeRecord\{0:yyyyMMdd_HHmm}", DateTime.Now);
                    studioCtrl.DigitRecordSyncFileName = fileName;  //传递文件名
                    StringBuilder sb = new StringBuilder();
                    string ColumnChar = "\t";
                    string RowChar = "\r\n";
                    foreach (DataColumn dc in realRecordDataTable.Columns)
                    {
                        // The first column is left out of these headers, unlike the save export,
                        // which keeps every caption.
                        if (dc == realRecordDataTable.Columns[0]) continue;
                        sb.Append(dc.Caption);
                        sb.Append(ColumnChar);
                    }
                    sb.Append(RowChar);
                    // PacksScanFlag is treated as a bit mask with bit n standing for pack n, for
                    // packs 0 to 15.
                    for (int packIndex = 0; packIndex < 16; packIndex++)
                    {
                        // A zero mask yields only the Pack_0 file, which is written again on each
                        // pass of the loop.
                        if (studioCtrl.PacksScanFlag == 0x00)
                        {
                            string fn = string.Format("{0}_Pack_{1}.xls", fileName, 0);
                            File.WriteAllText(fn, sb.ToString(), Encoding.Default);
                        }
                        else
                        {
                            // For example, a mask of 0x05 sets bits 0 and 2, giving
                            // base_Pack_0.xls and base_Pack_2.xls and no others.
                            if (((UInt64)studioCtrl.PacksScanFlag & (UInt64)(1 << packIndex)) != 0)
                            {
                                string fn = string.Format("{0}_Pack_{1}.xls", fileName, packIndex);
                                File.WriteAllText(fn, sb.ToString(), Encoding.Default);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string errInfo = (string)Application.Current.Resources["RealTimeForm_CreateFileFail"] + ex.Message;
                    MessageBox.Show(errInfo, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // This sits after the try block, so recording is switched on even when the folder
                // or files could not be created and the error box was shown.
                studioCtrl.DigitRecording = true;
            }
            else
            {
                studioCtrl.DigitRecording = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeDataGrid();
            // The columns are built before the table view is attached. The grid binds each column
            // by name, so the table's column names must equal the binding paths set in
            // InitializeDataGrid.
            recordDataGrid.ItemsSource = realRecordDataTable.DefaultView;
            // Controls inside mainDock bind to studioCtrl, so it must be assigned before the
            // window loads.
            mainDock.DataContext = studioCtrl;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Raised only after the window has closed; with no subscriber, nothing happens.
            if (commandRequest != null) commandRequest(this, "Closed");
        }

        private void SaveButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "xls files (*.xls)|*.xls|All files (*.*)|*.*";
            sfd.FileName = string.Format((string)Application.Current.Resources["RealTimeForm_GroupData"] + " {0:yyyyMMdd_HHmm}", DateTime.Now);
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == true)
            {
                // Fields are separated by tabs and rows by CRLF, so the file carries an .xls name
                // but holds tab-separated text in the platform default encoding.
                StringBuilder sb = recordDataTableToCSV("\t", "\r\n");
                File.WriteAllText(sfd.FileName, sb.ToString(), Encoding.Default);
            }
        }

        /// <summary>
        /// Adds six fixed columns (count, Pack#, date, time, mode, warning) and then one column per
        /// DigitVar. This matches the index order read in recordDataTableToCSV. The header style is
        /// applied only to the count, date and time columns.
        /// </summary>
        private void InitializeDataGrid()
        {
            Style headerStyle = (Style)FindResource("columnHeaderStyle");
            ControlTemplate textCellTemplate = (ControlTemplate)FindResource("celltextTemplate");

            GridColumn columnForCount = new GridColumn();
            TextEditSettings numSetting = new TextEditSettings();
            columnForCount.Header = (string)Application.Current.Resources["RealTimeForm_Num"];
            if (headerStyle != null)
                columnForCount.HeaderStyle = headerStyle;
            Binding bindingForCount = new Binding();
            // The binding path equals the localized header text, so the table's column must carry
            // the same resource string, and a language change alters which column binds.
            bindingForCount.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Num"]);
            columnForCount.Binding = bindingForCount;
            numSetting.DisplayFormat = "{0}";
            columnForCount.EditSettings = numSetting;
            recordDataGrid.Columns.Add(columnForCount);

            GridColumn columnForPackID = new GridColumn();
            columnForPackID.Header = "Pack#";
            Binding bindingForPackID = new Binding();
            // Pack# is a fixed name that is not taken from resources, unlike the other fixed
            // columns.
            bindingForPackID.Path = new PropertyPath("Pack#");
            columnForPackID.Binding = bindingForPackID;
            recordDataGrid.Columns.Add(columnForPackID);

            GridColumn columnForDate = new GridColumn();
            TextEditSettings dateSetting = new TextEditSettings();
            columnForDate.Header = (string)Application.Current.Resources["RealTimeForm_Date"];
            if (headerStyle != null) columnForDate.HeaderStyle = headerStyle;
            columnForDate.EditSettings = dateSetting;
            Binding bindingForDate = new Binding();
            bindingForDate.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Date"]);
            // Date and time values are formatted both by the binding StringFormat and by
            // DisplayFormat, each padded with a space on both sides.
            bindingForDate.StringFormat = " {0:yyyy-MM-dd} ";
            dateSetting.DisplayFormat = " {0:yyyy-MM-dd} ";
            columnForDate.Binding = bindingForDate; recordDataGrid.Columns.Add(columnForDate);

            GridColumn columnForTime = new GridColumn();
            TextEditSettings timeSetting = new TextEditSettings();
            columnForTime.Header = (string)Application.Current.Resources["RealTimeForm_Time"];
            columnForTime.EditSettings = timeSetting;
            if (headerStyle != null)
                columnForTime.HeaderStyle = headerStyle;
            Binding bindingForTime = new Binding();
            bindingForTime.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Time"]);
            bindingForTime.StringFormat = " {0:HH:mm:ss} ";
            columnForTime.Binding = bindingForTime; timeSetting.DisplayFormat = " {0:HH:mm:ss} ";
            recordDataGrid.Columns.Add(columnForTime);

            GridColumn columnState = new GridColumn();
            TextEditSettings modeSetting = new TextEditSettings();
            columnState.Header = (string)Application.Current.Resources["RealTimeForm_Mode"];
            columnState.EditSettings = modeSetting;
            Binding bindingForState = new Binding();
            bindingForState.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Mode"]);
            bindingForState.StringFormat = " {0} ";  modeSetting.DisplayFormat = " {0} ";
            columnState.Binding = bindingForState; recordDataGrid.Columns.Add(columnState);

            GridColumn columnWarning = new GridColumn();
            TextEditSettings warnSetting = new TextEditSettings();
            columnWarning.Header = (string)Application.Current.Resources["RealTimeForm_Warn"];
            columnWarning.EditSettings = warnSetting;
            Binding bindingForWarning = new Binding();
            bindingForWarning.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Warn"]);
            bindingForWarning.StringFormat = " {0} ";
            warnSetting.DisplayFormat = " {0} ";
            columnWarning.Binding = bindingForWarning;
            recordDataGrid.Columns.Add(columnWarning);

            // Each variable's column is named "VarName(VarUnit)"; for example, Voltage and V give
            // "Voltage(V)", which must match the table column name. Its number of decimals follows
            // VarScale through GetStringFormat.
            foreach (DigitVar dib in realRecordDataDefList)
            {   //每行包含一条数据记录
                GridColumn column = new GridColumn();
                TextEditSettings setting = new TextEditSettings();
                column.Header = string.Format("{0}({1})", dib.VarName, dib.VarUnit);
                column.EditSettings = setting;
                Binding binding = new Binding();
                binding.Path = new PropertyPath(string.Format("{0}({1})", dib.VarName, dib.VarUnit));
                binding.StringFormat = GetStringFormat(dib.VarScale, "");
                setting.DisplayFormat = GetStringFormat(dib.VarScale, "");
                column.Binding = binding;
                recordDataGrid.Columns.Add(column);
            }
        }

        /// <summary>
        /// Builds the export text: a header of every column caption, then the rows grouped by pack
        /// from 0 to 15, each group in table order. The table is scanned once per pack, so rows
        /// whose pack number lies outside 0 to 15 are left out. The casts fix the column types:
        /// count and pack as int, date and time as DateTime, each variable as float. Any other
        /// stored type throws InvalidCastException.
        /// </summary>
        private StringBuilder recordDataTableToCSV(string p_ColumnChar, string p_RowChar)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataColumn dc in realRecordDataTable.Columns)
            {
                sb.Append(dc.Caption);
                sb.Append(p_ColumnChar);
            }
            sb.Append(p_RowChar);
            for (int packIndex = 0; packIndex < 16; packIndex++)
            {
                foreach (DataRow dr in realRecordDataTable.Rows)
                {
                    var item = dr.ItemArray;
                    if ((int)item[1] != packIndex) continue;
                    sb.Append((int)item[0]);
                    sb.Append(p_ColumnChar);
                    sb.Append((int)item[1]);
                    sb.Append(p_ColumnChar);
                    sb.AppendFormat("{0:yyyy-MM-dd}", (DateTime)item[2]);
                    sb.Append(p_ColumnChar);
                    sb.AppendFormat("{0:HH:mm:ss}", (DateTime)item[3]);
                    sb.Append(p_ColumnChar);
                    sb.Append(item[4]);
                    sb.Append(p_ColumnChar);
                    sb.Append(item[5]);
                    sb.Append(p_ColumnChar);
                    // Variable values start at index 6, after the six fixed fields, and are read
                    // in realRecordDataDefList order, so that list must follow the table's column
                    // order.
                    int itemIndex = 6;
                    foreach (DigitVar dib in realRecordDataDefList)
                    {
                        float data = (float)item[itemIndex++];
                        string formatString = GetStringFormat(dib.VarScale, "");
                        sb.AppendFormat(formatString, data);
                        sb.Append(p_ColumnChar);
                    }
                    sb.Append(p_RowChar);
                }
            }
            return sb;
        }
        /// <summary>
        /// Maps a scale to a format with as many decimals as the scale has. For example, 0.01f
        /// gives " {0:F2}  " with an empty unit, so 3.456 prints as " 3.46  ". Scales are compared
        /// for exact float equality, so any other value, such as 0.5 or 10, falls back to no
        /// decimals. The unit is appended after the format and followed by a space.
        /// </summary>
        public static string GetStringFormat(float scale, string unitName)
        {
            string ret;
            if (scale == 1) ret = " {0:F0} ";
            else if (scale == 0.1f) ret = " {0:F1} ";
            else if (scale == 0.01f) ret = " {0:F2} ";
            else if (scale == 0.001f) ret = " {0:F3} ";
            else ret = " {0:F0} ";
            return ret + unitName + " ";
        }

        private void ClearButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Resetting DigitRecordCount along with the rows keeps the count on studioCtrl in step
            // with the now empty table.
            realRecordDataTable.Rows.Clear();
            studioCtrl.DigitRecordCount = 0;
            return;
        }

        private void CloseButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.Close();
        }
    }
}
