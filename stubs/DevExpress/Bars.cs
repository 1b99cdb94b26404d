// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Bars), which no registry here serves:
// only the members that BatteryMonitor calls, built on the nearest WPF classes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : RoutedEventArgs
    {
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ToolBarControl : ToolBar
    {
        public bool AllowQuickCustomization { get; set; }
        public bool AllowCustomizationMenu { get; set; }
        public bool ShowDragWidget { get; set; }
    }

    /// <summary>
    /// A button that raises ItemClick when clicked.
    /// </summary>
    public class BarButtonItem : Button
    {
        public event ItemClickEventHandler ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            if (ItemClick != null)
                ItemClick(this, new ItemClickEventArgs());
        }
    }

    /// <summary>
    /// A toggle button that raises CheckedChanged when it is checked or unchecked.
    /// </summary>
    public class BarCheckItem : ToggleButton
    {
        public event ItemClickEventHandler CheckedChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            RaiseCheckedChanged();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            RaiseCheckedChanged();
        }

        private void RaiseCheckedChanged()
        {
            if (CheckedChanged != null)
                CheckedChanged(this, new ItemClickEventArgs());
        }
    }
}
