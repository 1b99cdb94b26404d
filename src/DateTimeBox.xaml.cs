/*
 * Holds an editable date and time in the Time dependency property and mirrors it in six integer
 * fields, one per component, each exposed as a bindable property. Setting a component property
 * builds a whole DateTime from all six fields and writes it to Time. When the stored value
 * changes, OnTimeChanged copies the new components back into the fields, raises PropertyChanged
 * for Time and all six components, and raises the bubbling TimeChanged routed event. Setting Time
 * directly, from code or a binding, takes the same callback path, so the fields and Time stay in
 * step either way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// DateTimeBox.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimeBox : UserControl, INotifyPropertyChanged
    {

        #region "INotifyPropertyChanged"
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);//这儿的 PropertyChanged只是自己在上面定义的，不是系统的
            }
        }
        /// <summary>
        /// Raises one PropertyChanged per name, in the order given, so listeners see Time before
        /// the component names when OnTimeChanged calls it.
        /// </summary>
        private void OnMultiPropertyChanged(params String[] nameArray)
        {
            foreach (String name in nameArray)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// A plain field rather than a dependency property, so bindings to EditBackground see a new
        /// brush only through the PropertyChanged event the setter raises.
        /// </summary>
        private System.Windows.Media.Brush editBackground;//编辑框的背景色
        public System.Windows.Media.Brush EditBackground
        {
            get
            {
                return editBackground;
            }
            set
            {
                editBackground = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EditBackground"));
            }
        }
        /// <summary>
        /// The registered default value does not run OnTimeChanged, so the constructor fills the
        /// six component fields from the default Time.
        /// </summary>
        private int year;
        public int Year
        {
            get
            {
                return year;
            }
            set
            {
                year = value;
                // Every component setter rebuilds Time from all six fields, so together they must
                // form a valid date. A year or month change moves the day back to the last day of
                // a shorter month, for example Day 31 with Month 2 gives Day 28 or 29.
                day = Math.Min(day, DateTime.DaysInMonth(year, month));
                Time = new DateTime(year, month, day, hour, minute, second);
                // When Time actually changed, OnTimeChanged has already raised all seven names, so
                // listeners get Year and Time a second time here; an unchanged value leaves only
                // these two notifications.
                OnMultiPropertyChanged(new String[] { "Year", "Time" });
            }
        }
        private int month;
        public int Month
        {
            get
            {
                return month;
            }
            set
            {
                month = value;
                // DaysInMonth throws ArgumentOutOfRangeException for a month outside 1 to 12, so
                // Month 13 fails here before any DateTime is built.
                day = Math.Min(day, DateTime.DaysInMonth(year, month));
                Time = new DateTime(year, month, day, hour, minute, second);
                OnMultiPropertyChanged(new String[] { "Month", "Time" });
            }
        }

        private int day;
        public int Day
        {
            get
            {
                return day;
            }
            set
            {
                day = value;
                // Day is not clamped: Day 31 while Month is 4 makes the DateTime constructor throw
                // ArgumentOutOfRangeException instead of moving to the 30th.
                Time = new DateTime(year, month, day, hour, minute, second);
                OnMultiPropertyChanged(new String[] { "Day", "Time" });
            }
        }

        private int hour;
        public int Hour
        {
            get
            {
                return hour;
            }
            set
            {
                hour = value;
                // Each rebuild passes no milliseconds, so the sub-second part of Time, which the
                // DateTime.Now default carries, is dropped on the first component edit.
                Time = new DateTime(year, month, day, hour, minute, second);
                OnMultiPropertyChanged(new String[] { "Hour", "Time" });
            }
        }

        private int minute;
        public int Minute
        {
            get
            {
                return minute;
            }
            set
            {
                minute = value;
                Time = new DateTime(year, month, day, hour, minute, second);
                OnMultiPropertyChanged(new String[] { "Minute", "Time" });
            }
        }

        private int second;
        public int Second
        {
            get
            {
                return second;
            }
            set
            {
                second = value;
                Time = new DateTime(year, month, day, hour, minute, second);
                OnMultiPropertyChanged(new String[] { "Second", "Time" });
            }
        }



        //Time对应成员的声明和定义 及PropertyMetadata构造函数的参数PropertyChangedCallback委托相关的函数等
        public static readonly DependencyProperty TimeProperty = DependencyProperty
                .Register("Time", typeof(System.DateTime), typeof(DateTimeBox),
                new FrameworkPropertyMetadata(System.DateTime.Now,
                                   new PropertyChangedCallback(OnTimeChanged)));
      
        /// <summary>
        /// Bindings, styles and animations can set TimeProperty without calling this setter, so all
        /// syncing work lives in OnTimeChanged rather than here.
        /// </summary>
        public DateTime Time
        {
            get
            {
                return (DateTime)GetValue(TimeProperty);
            }
            set
            {
                SetValue(TimeProperty, value);//这部分是一个重点，这儿是Time对应的成员调用方式
            }
        }
        

        public static readonly RoutedEvent TimeChangedEvent = EventManager.RegisterRoutedEvent("TimeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateTimeBox));
        public event RoutedEventHandler TimeChanged
        {
            add { AddHandler(TimeChangedEvent, value); }
            remove { RemoveHandler(TimeChangedEvent, value); }
        }
        /// <summary>
        /// WPF runs this callback only when the stored Time changes, so assigning an equal DateTime
        /// raises neither the notifications nor TimeChanged from here.
        /// </summary>
        private static void OnTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimeBox dateTimeBox = (DateTimeBox)sender;
            DateTime newTime = (DateTime)e.NewValue;
            // Writes the backing fields, not the properties, so no DateTime is built from a mix of
            // old and new components and no further SetValue happens.
            dateTimeBox.year = newTime.Year;
            dateTimeBox.month = newTime.Month;
            dateTimeBox.day = newTime.Day;
            dateTimeBox.hour = newTime.Hour;
            dateTimeBox.minute = newTime.Minute;
            dateTimeBox.second = newTime.Second;

            dateTimeBox.OnMultiPropertyChanged(new string[] { "Time", "Year", "Month", "Day", "Hour", "Minute", "Second" });
            RoutedEventArgs re = new RoutedEventArgs(DateTimeBox.TimeChangedEvent, dateTimeBox);
            dateTimeBox.RaiseEvent(re);//引发TimeChanged事件
        }
        #endregion

        public DateTimeBox()
        {
            InitializeComponent();
            // Passing the same value as old and new is enough because the callback reads only
            // NewValue. The registered default is DateTime.Now captured once at registration, so
            // every instance without its own Time starts from that same moment.
            OnTimeChanged(this, new DependencyPropertyChangedEventArgs(TimeProperty, Time, Time));
        }
    }
}
