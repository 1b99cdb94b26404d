/*
 * A prompt window that waits for an operation's reply and counts timer ticks while it waits. The
 * constructor starts a DispatcherTimer. Each tick adds one to tickCount, and when the count
 * reaches totalCount the timer stops and the time-out text is shown. Setting Result stops the
 * timer and shows the success or failure text from the application resources. On success the
 * window also closes itself when autoDisappear is set. The window is its own DataContext, so every
 * setter raises PropertyChanged to update the XAML bindings.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using DevExpress.Xpf.Core;

namespace BatteryMonitor
{
    /// <summary>
    /// The operation prompt: shows the operation while its reply is awaited, then the success, the
    /// failure with ErrMsg, or a time-out when no reply came in totalCount ticks of period ms.
    /// </summary>
    public partial class TransitionWindow : DXWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that creates it, so
        /// WaitTimer_Tick and the setters it calls run on the UI thread.
        /// </summary>
        private DispatcherTimer waitTimer = new DispatcherTimer();
        private int tickCount = 0;
        private int totalCount;
        private bool autoDisappear;

        /// <summary>
        /// The time-out comes after totalCount × period ms, for example 10 ticks of 500 ms give 5
        /// s. If totalCount is 0 or less, tickCount never equals it, so no time-out is shown and
        /// the timer runs until Result is set or the window closes.
        /// </summary>
        public TransitionWindow(int totalCount, int period, bool autoDisappear)
        {
            this.totalCount = totalCount;
            this.autoDisappear = autoDisappear;
            waitTimer.Interval = TimeSpan.FromMilliseconds(period);
            waitTimer.Tick += WaitTimer_Tick;
            waitTimer.Start();
            InitializeComponent();
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        private string operationText;
        public string OperationText
        {
            get { return operationText; }
            set
            {
                operationText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("OperationText"));
            }
        }
        /// <summary>
        /// Shown while waiting, until a result or the time-out replaces it.
        /// </summary>
        private string resultText = "...";
        public string ResultText
        {
            get { return resultText; }
            set
            {
                resultText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ResultText"));
            }
        }
        private string errMsg;
        public string ErrMsg
        {
            get { return errMsg; }
            set
            {
                errMsg = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ErrMsg"));
            }
        }
        private bool result;
        /// <summary>
        /// Set by the reply handler: true for success, false for failure (ErrMsg tells why).
        /// </summary>
        public bool Result
        {
            get { return result; }
            set
            {
                // The timer stops before anything else so that a later tick cannot overwrite this
                // result with the time-out text.
                waitTimer.Stop();
                result = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Result"));
                if (value)
                {
                    ResultText = (string)Application.Current.Resources["BackGround_Sucess"];
                    // On failure the window stays open, so ErrMsg can be read and the close button
                    // used.
                    if (autoDisappear)
                        Close();
                }
                else
                    ResultText = (string)Application.Current.Resources["CommandEntity_MsgBoxFail"];
            }
        }

        private void WaitTimer_Tick(object sender, EventArgs e)
        {
            tickCount++;
            // The check is for equality, so the time-out fires once. If Result is set after the
            // time-out, it still replaces the time-out text.
            if (tickCount == totalCount)
            {
                waitTimer.Stop();
                ResultText = (string)Application.Current.Resources["ProgressForm_TimeOut"];
            }
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            // Stops the timer so it does not go on ticking against a closed window.
            waitTimer.Stop();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
