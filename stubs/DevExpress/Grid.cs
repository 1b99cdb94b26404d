// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Grid, DevExpress.Xpf.Editors.Settings,
// DevExpress.Data), which no registry here serves: only the members that BatteryMonitor calls,
// built on the WPF DataGrid.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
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

    /// <summary>
    /// A WPF DataGrid inside. It is wrapped rather than derived from, because DataGrid has its own
    /// AutoGenerateColumns of another type.
    /// </summary>
    public class GridControl : ContentControl
    {
        private readonly DataGrid dataGrid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };

        public GridControl()
        {
            Content = dataGrid;
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridControl),
                new PropertyMetadata(null, (d, e) => ((GridControl)d).dataGrid.ItemsSource = (IEnumerable)e.NewValue));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ObservableCollection<DataGridColumn> Columns
        {
            get { return dataGrid.Columns; }
        }

        /// <summary>
        /// None keeps only the columns that the code adds; AddNew makes one per data field.
        /// </summary>
        public AutoGenerateColumnsMode AutoGenerateColumns
        {
            get { return dataGrid.AutoGenerateColumns ? AutoGenerateColumnsMode.AddNew : AutoGenerateColumnsMode.None; }
            set { dataGrid.AutoGenerateColumns = value == AutoGenerateColumnsMode.AddNew; }
        }

        private TableView view;
        public TableView View
        {
            get { return view; }
            set
            {
                view = value;
                dataGrid.IsReadOnly = !value.AllowEditing;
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
