/*
 * Window constructor: loads the XAML, clears administrator mode, applies the saved language, loads
 * a protocol through PowerOnLoadProtocol, then fetches the BackgroundWorker declared as a window
 * resource, which the request code reads before every send.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO.Ports;
using Microsoft.Win32;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;
using System.Windows.Markup;
using BatteryMonitor.Properties;
using DevExpress.Xpf.Bars;

namespace BatteryMonitor
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            studioCtrl.Administrator = false;
            I18N.CurrentLanguage = Settings.Default.Language;
            PowerOnLoadProtocol();
            backgroundWorker = (BackgroundWorker)this.FindResource("backGroundWorker");
        }
    }

  
}
