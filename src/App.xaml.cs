using System.Windows;
using BatteryMonitor.Properties;

namespace BatteryMonitor
{
    public partial class App : Application
    {
        /// <summary>
        /// The handlers change the settings in memory; they are kept for the next start here.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
