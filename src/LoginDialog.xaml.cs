using System.Configuration;
using System.Windows;

using DevExpress.Xpf.Core;

namespace BatteryMonitor
{
    /// <summary>
    /// Administrator login: the user name and password must equal appSettings UserName and
    /// Password. A right pair sets studioCtrl.Administrator, which unlocks the sending commands.
    /// </summary>
    public partial class LoginDialog : DXWindow
    {
        public StudioCtrl studioCtrl;

        public LoginDialog()
        {
            InitializeComponent();
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            string userName = userNameTextBox.Text;
            string password = passwordBox.Password;
            if (userName != string.Empty && password != string.Empty
                && userName == ConfigurationManager.AppSettings["UserName"]
                && password == ConfigurationManager.AppSettings["Password"])
            {
                studioCtrl.Administrator = true;
                this.Close();
            }
            else
            {
                DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"],
                    (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"],
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
