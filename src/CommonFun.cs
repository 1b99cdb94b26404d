using System.Windows.Controls;

namespace BatteryMonitor
{
    public static class CommonFun
    {
        /// <summary>
        /// True when the row at rowIndex exists and one of its bindings fails validation.
        /// </summary>
        public static bool DataGridRowHasError(DataGrid dataGrid, int rowIndex)
        {
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            return row != null && Validation.GetHasError(row);
        }
    }
}
