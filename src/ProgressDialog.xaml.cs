/*
 * Shows a progress window while a request waits for a reply, and reports a timeout if no reply
 * comes in time. Once the window has loaded, a thread-pool timer ticks at once and then every
 * period milliseconds, counting ticks. When the count reaches the total given to the constructor,
 * Result is set to false on the UI thread. The caller ends the wait by setting Result to true,
 * which stops the timer and may close the window. Cancelling by button or double-click raises
 * userCancelEvent before closing, and any close disposes the timer.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DevExpress.Xpf.Core;

namespace BatteryMonitor
{
    /// <summary>
    /// ProgressDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressDialog : DXWindow,INotifyPropertyChanged
    {
        //重发计时控件
        public System.Threading.Timer ReSendTimer;
        //当前发送次数
        private int sendCountNow = 0;
        /// <summary>
        /// Number of ticks after which the wait counts as timed out. With 5 and a period of 1000
        /// ms, the fifth tick reports the timeout about 4 s after loading, because the first tick
        /// comes at once.
        /// </summary>
        private int _sendCount;
        /// <summary>
        /// When true, a successful Result closes the window by itself; a failed Result leaves it
        /// open to show the timeout text.
        /// </summary>
        private bool AutoDisappear = false;
        int period;

        public ProgressDialog(int _totalCount,int _period, bool _autoDisappear=false)
        {
            _sendCount = _totalCount;
            this.period = _period;
            AutoDisappear = _autoDisappear;
            InitializeComponent();
            // The window is its own binding source, so TypeMsg, ResultMsg, Result and IsHistory
            // reach the XAML through PropertyChanged.
            this.DataContext = this;    //参照绑定数据的对象
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        public delegate void infoevent(object sender);
        public event infoevent userCancelEvent;
        public bool noneDetailText = true;
        public bool nonCancelButton = false;
        private String typeMsg = "Not init";
        public String TypeMsg
        {
            set
            {
                typeMsg = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TypeMsg"));
            }
            get
            {
                return typeMsg;
            }
        }
        private String resultMsg = "";
        public String ResultMsg
        {
            set
            {
                resultMsg = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ResultMsg"));
            }
            get
            {
                return resultMsg;
            }
        }
        private bool result = true;
        public bool Result
        {
            set
            {
                // The timer is disposed before anything else, so once a result is known no further
                // tick can count towards a timeout.
                ReSendTimer.Dispose();
                result = value;
                if (value)   //成功
                {
                    if (AutoDisappear)
                    {
                        Close();
                    }
                }
                else
                {
                    // The timeout text is looked up in application resources by key, so it follows
                    // the loaded language resources.
                    ResultMsg = (string)Application.Current.Resources["ProgressForm_TimeOut"];
                }
                OnPropertyChanged(new PropertyChangedEventArgs("Result"));
            }
            get
            {
                return result;
            }
        }
        private bool isHistory = false;
        public bool IsHistory
        {
            set
            {
                isHistory = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsHistory"));
            }
            get
            {
                return isHistory;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void DXWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (userCancelEvent != null) userCancelEvent(this);
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (userCancelEvent != null) userCancelEvent(this);
            this.Close();
        }

        private void splashWindow_Closed(object sender, EventArgs e)
        {
            // However the window closes, the timer stops ticking with it. It is null when the
            // window closes before it has loaded.
            ReSendTimer?.Dispose();
        }

        private void splashWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A due time of 0 makes the first tick run immediately. Ticks run on thread-pool
            // threads, which is why every change that touches the window goes through Dispatcher.
            ReSendTimer = new System.Threading.Timer((_) =>
            {
                try
                {
                    if (isHistory)
                    {
                        // In history mode the first tick reports success and no timeout is ever
                        // counted. Result may close the window, so it is set through the
                        // dispatcher.
                        Dispatcher.BeginInvoke(new Action(() => Result = true));
                        return;
                    }
                    sendCountNow++;     //重发计时
                    // The test is equality, not greater-or-equal, so the timeout is reported once
                    // even if more ticks run before the dispatched Result disposes the timer.
                    if (sendCountNow == _sendCount)    //重发次数==上限次数，判断超时
                    {
                        Dispatcher.BeginInvoke(new Action(() => Result=false));
                    }
                }
                catch (Exception ex)
                {
                    ResultMsg = String.Format("{0}\n{1}", GetType(), ex.Message);
                    throw;
                }
            }, null, 0, period);
        }
    }
}
