// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.WindowsUI), which no registry here
// serves: only the members that BatteryMonitor calls, built on the nearest WPF classes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/windowsui", "DevExpress.Xpf.WindowsUI")]

namespace DevExpress.Xpf.WindowsUI
{
    /// <summary>
    /// A bar of buttons, shown while IsOpen.
    /// </summary>
    public class AppBar : WrapPanel
    {
        public bool IsOpen
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }

    public class AppBarButton : Button
    {
        public string Label
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }

    public class AppBarToggleButton : ToggleButton
    {
        public string Label
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
