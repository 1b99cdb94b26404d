/*
 * Displays a history warning table in a DevExpress grid, passes query and close requests to the
 * owner through requestHistoryWarnEvent, and saves the loaded rows to a tab-separated file. The
 * owner must set studioCtrl, historyRecordDigitList and historyRecordDataTable before the window
 * loads, because Loaded builds the columns from the list and binds the grid to the table. The
 * command CanExecute handlers read flags on studioCtrl to enable or disable First, Next, All and
 * Save. The grid and the export both use the same per-variable format helper and the same column
 * order: five fixed columns, then one column per DigitVar.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Gauges;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace BatteryMonitor
{
	/// <summary>
	/// HistoryRecordDialog.xaml 的交互逻辑
	/// </summary>
	public partial class HistoryRecordDialog : DevExpress.Xpf.Core.DXWindow
    {
		/// <summary>
		/// Signature of requestHistoryWarnEvent; the args say which request the dialog is making.
		/// </summary>
		public delegate void infoevent(object sender, RequestHistoryWarnEventArgs e);

		/// <summary>
		/// Read by every CanExecute handler, where null disables all commands, and used as
		/// mainDock's data context.
		/// </summary>
		public StudioCtrl studioCtrl;
		/// <summary>
		/// Its order must match the table's columns after the first five, because the export reads
		/// values from index 5 onward in this list's order.
		/// </summary>
		public List<DigitVar> historyRecordDigitList;
		/// <summary>
		/// Filled outside this class; the grid shows its DefaultView, a live view of the table's
		/// rows.
		/// </summary>
		public DataTable historyRecordDataTable;

		/// <summary>
		/// This event must have a subscriber before the window closes, because the Closing
		/// handler raises it without a null check.
		/// </summary>
		public event infoevent requestHistoryWarnEvent;


		public HistoryRecordDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Columns are created before ItemsSource is set, so the grid binds to the prepared
		/// columns.
		/// </summary>
		private void DXWindow_Loaded(object sender, RoutedEventArgs e)
		{
			InitializeDataGrid();

			historyWarnDataGrid.ItemsSource = historyRecordDataTable.DefaultView;

			mainDock.DataContext = studioCtrl;
		}


		/// <summary>
		/// The close is never cancelled here; the handler only reports a Closing request.
		/// </summary>
		private void DXWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			requestHistoryWarnEvent(this, new RequestHistoryWarnEventArgs(RequestHistoryWarnType.Closing));
		}

		private void CloseButton_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Close() runs DXWindow_Closing, which tells the owner.
			this.Close();
		}

		#region  command：查询记录
		/// <summary>
		/// First and All share this rule: the link must be on and no full upload may be running.
		/// </summary>
		private void RequestFirst_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (studioCtrl == null)
				e.CanExecute = false;
			else
				e.CanExecute = (studioCtrl.LinkOn && !studioCtrl.UploadingAllHistoryWarn);
		}

		private void RequestFirst_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Only forwards the request type; no record is fetched in this class.
			if (requestHistoryWarnEvent != null) {
				requestHistoryWarnEvent(this, new RequestHistoryWarnEventArgs(RequestHistoryWarnType.First));
			}
		}

		/// <summary>
		/// Next also needs studioCtrl.NextHistoryWarn, on top of the First rule.
		/// </summary>
		private void RequestNext_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (studioCtrl == null)
				e.CanExecute = false;
			else 
				e.CanExecute = (studioCtrl.LinkOn && !studioCtrl.UploadingAllHistoryWarn && studioCtrl.NextHistoryWarn);
		}

		private void RequestNext_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			
			if (requestHistoryWarnEvent != null) {
				requestHistoryWarnEvent(this, new RequestHistoryWarnEventArgs(RequestHistoryWarnType.Next));
			}
		}

		private void RequestAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (studioCtrl == null)
				e.CanExecute = false;
			else
				e.CanExecute = (studioCtrl.LinkOn && !studioCtrl.UploadingAllHistoryWarn);
		}

		private void RequestAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (requestHistoryWarnEvent != null) {
				requestHistoryWarnEvent(this, new RequestHistoryWarnEventArgs(RequestHistoryWarnType.All));
			}
		}
		#endregion

		#region  创建数据表格：内容、格式、绑定

		/// <summary>
		/// Each fixed column uses one localized resource string as both its header and its binding
		/// path, so the table's column names must equal those strings. The variable columns use
		/// "Name(Unit)"; for example, VarName "Voltage" and VarUnit "V" give header and path
		/// "Voltage(V)".
		/// </summary>
		private void InitializeDataGrid()
		{
			//定义列头 Style
			Style gridStyle = (Style)this.FindResource("GridColumnHeaderStyle");

			//定义序号列
			var gridColNum = new DevExpress.Xpf.Grid.GridColumn();
			var editColNum = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			gridColNum.Header = (string)Application.Current.Resources["HistoryForm_Num"];
			if (gridStyle != null) gridColNum.HeaderStyle = gridStyle;
			var bindingColNum = new System.Windows.Data.Binding();
			bindingColNum.Path = new PropertyPath((string)Application.Current.Resources["HistoryForm_Num"]);
			gridColNum.Binding = bindingColNum;
			editColNum.DisplayFormat = "{0}";
			gridColNum.EditSettings = editColNum;
			//添加到表格中
			historyWarnDataGrid.Columns.Add(gridColNum);

			//定义日期列
			var gridColDate = new DevExpress.Xpf.Grid.GridColumn();
			var editColDate = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			gridColDate.Header = (string)Application.Current.Resources["HistoryForm_Date"];
			if (gridStyle != null) gridColDate.HeaderStyle = gridStyle;
			var bindingColDate = new System.Windows.Data.Binding();
			bindingColDate.Path = new PropertyPath((string)Application.Current.Resources["HistoryForm_Date"]);
			// Both the binding and the edit settings get the format; the spaces pad the cell text.
			bindingColDate.StringFormat = " {0:yyyy-MM-dd} ";
			gridColDate.Binding = bindingColDate;
			editColDate.DisplayFormat = " {0:yyyy-MM-dd} ";
			gridColDate.EditSettings = editColDate;
			//添加到表格中
			historyWarnDataGrid.Columns.Add(gridColDate);

			//定义时间列
			var gridColTime = new DevExpress.Xpf.Grid.GridColumn();
			var editColTime = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			gridColTime.Header = (string)Application.Current.Resources["HistoryForm_Time"];
			if (gridStyle != null) gridColTime.HeaderStyle = gridStyle;
			var bindingColTime = new System.Windows.Data.Binding();
			bindingColTime.Path = new PropertyPath((string)Application.Current.Resources["HistoryForm_Time"]);
			bindingColTime.StringFormat = " {0:HH:mm:ss} ";
			gridColTime.Binding = bindingColTime;
			editColTime.DisplayFormat = " {0:HH:mm:ss} ";
			gridColTime.EditSettings = editColTime;
			//添加到表格中
			historyWarnDataGrid.Columns.Add(gridColTime);

			//定义报警类型列
			var gridColWarnType = new DevExpress.Xpf.Grid.GridColumn();
			var editColWarnType = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			gridColWarnType.Header = (string)Application.Current.Resources["HistoryForm_Mode"];
			if (gridStyle != null) gridColWarnType.HeaderStyle = gridStyle;
			var bindingColWarnType = new System.Windows.Data.Binding();
			bindingColWarnType.Path = new PropertyPath((string)Application.Current.Resources["HistoryForm_Mode"]);
			bindingColWarnType.StringFormat = " {0} ";
			gridColWarnType.Binding = bindingColWarnType;
			editColWarnType.DisplayFormat = " {0} ";
			gridColWarnType.EditSettings = editColWarnType;
			//添加到表格中
			historyWarnDataGrid.Columns.Add(gridColWarnType);

			//定义报警信号列
			var gridColDigitAnswer = new DevExpress.Xpf.Grid.GridColumn();
			var editColDigitAnswer = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			gridColDigitAnswer.Header = (string)Application.Current.Resources["HistoryForm_Warn"];
			if (gridStyle != null) gridColDigitAnswer.HeaderStyle = gridStyle;
			var bindingColDigitAnswer = new System.Windows.Data.Binding();
			bindingColDigitAnswer.Path = new PropertyPath((string)Application.Current.Resources["HistoryForm_Warn"]);
			bindingColDigitAnswer.StringFormat = " {0} ";
			gridColDigitAnswer.Binding = bindingColDigitAnswer;
			editColDigitAnswer.DisplayFormat = " {0} ";
			gridColDigitAnswer.EditSettings = editColDigitAnswer;
			//添加到表格中
			historyWarnDataGrid.Columns.Add(gridColDigitAnswer);

			//定义量数据列
			foreach (var tmp in historyRecordDigitList) {
				//定义一系列列
				var gridColSeries = new DevExpress.Xpf.Grid.GridColumn();
				var editColSeries = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
				gridColSeries.Header = string.Format("{0}({1})", tmp.VarName, tmp.VarUnit);
				if (gridStyle != null) gridColSeries.HeaderStyle = gridStyle;
				var bindingCol = new System.Windows.Data.Binding();
				// Built the same way as the header, so it must match the table column name
				// exactly.
				bindingCol.Path = new PropertyPath(string.Format("{0}({1})", tmp.VarName, tmp.VarUnit));
				// The format comes from VarScale; the export uses the same helper, so the file
				// shows the same rounding as the grid.
				bindingCol.StringFormat = RealTimeRecordDialog.GetStringFormat(tmp.VarScale, "");
				gridColSeries.Binding = bindingCol;
				editColSeries.DisplayFormat = RealTimeRecordDialog.GetStringFormat(tmp.VarScale, "");
				gridColSeries.EditSettings = editColSeries;
				//添加到表格中
				historyWarnDataGrid.Columns.Add(gridColSeries);
			}
		}
		#endregion


		#region  command：保存所有记录（不是打印）
		/// <summary>
		/// The link is not required here, because saving uses only rows already loaded; at least
		/// one row must exist.
		/// </summary>
		private void SaveAllHistoryRecord_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (studioCtrl == null)
				e.CanExecute = false;
			else
				e.CanExecute = (!studioCtrl.UploadingAllHistoryWarn && historyRecordDataTable.Rows.Count > 0);
		}

		private void SaveAllHistoryRecord_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			//save to excel file
			Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
			// The file gets an .xls extension, but its content is tab-separated text.
			saveFileDialog.Filter = "xls files (*.xls)|*.xls|All files (*.*)|*.*";
			// Name is the localized prefix, a space, then the current year, month and day, an
			// underscore, and the hour and minute.
			saveFileDialog.FileName = string.Format(Application.Current.Resources["HistoryForm_HistoryData"] + " {0:yyyyMMdd_HHmm}", DateTime.Now);
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;

			if (saveFileDialog.ShowDialog() == true) {
				StringBuilder csvBuilder = recordDataTableToCSV("\t", "\r\n");
				// Written with Encoding.Default, the platform's default text encoding.
				File.WriteAllText(saveFileDialog.FileName, csvBuilder.ToString(), Encoding.Default);
			}
		}

		/// <summary>
		/// Writes the column captions, then one line per row. Every field, including the last, is
		/// followed by p_ColumnChar, so each line ends with a separator before p_RowChar. With two
		/// variables, each data line holds seven fields.
		/// </summary>
		private StringBuilder recordDataTableToCSV(string p_ColumnChar, string p_RowChar)
		{
			StringBuilder sbuilder = new StringBuilder();
			//column name
			foreach (DataColumn dc in historyRecordDataTable.Columns) {
				sbuilder.Append(dc.Caption);
				sbuilder.Append(p_ColumnChar);
			}
			sbuilder.Append(p_RowChar);
			//record data
			foreach (DataRow dr in historyRecordDataTable.Rows) {
				object[] objs = dr.ItemArray;
				//序号
				sbuilder.Append((Int32)objs[0]);
				sbuilder.Append(p_ColumnChar);
				//"{0:yyyy-MM-dd}" ☆率形式很重要
				sbuilder.AppendFormat("{0:yyyy-MM-dd}", (DateTime)objs[1]);
				sbuilder.Append(p_ColumnChar);
				//"{0:HH:mm:ss}"
				sbuilder.AppendFormat("{0:HH:mm:ss}", (DateTime)objs[2]);
				sbuilder.Append(p_ColumnChar);
				sbuilder.Append(objs[3]);
				sbuilder.Append(p_ColumnChar);
				sbuilder.Append(objs[4]);
				sbuilder.Append(p_ColumnChar);
				//n个量数值
				int i = 5;
				foreach (var digit in historyRecordDigitList) {
					float value = (float)objs[i++];
					string strFormat = RealTimeRecordDialog.GetStringFormat(digit.VarScale, "");
					sbuilder.AppendFormat(strFormat, value);
					sbuilder.Append(p_ColumnChar);
				}
				sbuilder.Append(p_RowChar);
			}

			return sbuilder;
		}


		#endregion
		
    }

	/// <summary>
	/// Carries the request type from the dialog to the subscriber.
	/// </summary>
	public class RequestHistoryWarnEventArgs : EventArgs
	{
		/// <summary>
		/// Set only by the constructor.
		/// </summary>
		public RequestHistoryWarnType Request;

		public RequestHistoryWarnEventArgs(RequestHistoryWarnType request)
		{
			Request = request;
		}
	}
}
