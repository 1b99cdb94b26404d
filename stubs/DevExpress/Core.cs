// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Core), which no registry here serves:
// only the members that BatteryMonitor calls, built on the nearest WPF classes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    /// <summary>
    /// ItemTemplate is the template of each tab's content, as in the DevExpress tab control.
    /// </summary>
    public class DXTabControl : TabControl
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            TabItem tab = (TabItem)element;
            tab.HeaderTemplate = null;
            tab.ContentTemplate = ItemTemplate;
        }
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
