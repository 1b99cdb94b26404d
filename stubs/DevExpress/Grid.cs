// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Grid, DevExpress.Xpf.Editors.Settings,
// DevExpress.Data), which no registry here serves: only the members that BatteryMonitor calls,
// built on the WPF DataGrid.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew
    }

    public class GridControl : DataGrid
    {
        /// <summary>
        /// None keeps only the columns that the code adds; AddNew makes one per data field.
        /// </summary>
        public new AutoGenerateColumnsMode AutoGenerateColumns
        {
            get { return base.AutoGenerateColumns ? AutoGenerateColumnsMode.AddNew : AutoGenerateColumnsMode.None; }
            set { base.AutoGenerateColumns = value == AutoGenerateColumnsMode.AddNew; }
        }

        private TableView view;
        public TableView View
        {
            get { return view; }
            set
            {
                view = value;
                IsReadOnly = !value.AllowEditing;
            }
        }
    }

    public class TableView
    {
        public bool ShowGroupPanel { get; set; }
        public bool AllowEditing { get; set; } = true;
    }

    public class GridColumn : DataGridTextColumn
    {
        public DevExpress.Xpf.Editors.Settings.TextEditSettings EditSettings { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public class TextEditSettings
    {
        public string DisplayFormat { get; set; }
    }
}

namespace DevExpress.Data
{
    public static class DXGridDataController
    {
        /// <summary>
        /// The WPF DataGrid has no such detection; the flag is only kept.
        /// </summary>
        public static bool DisableThreadingProblemsDetection { get; set; }
    }
}
