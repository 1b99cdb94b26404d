// Stand-in for the DevExpress WPF chart (DevExpress.Xpf.Charts), a renderer that no registry here
// serves: a plain bar chart, one bar per item of the series' DataSource, that raises
// CustomDrawSeriesPoint for each bar so the program can set its colour and label.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/charts", "DevExpress.Xpf.Charts")]

namespace DevExpress.Xpf.Charts
{
    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

    public class ChartControl : ContentControl
    {
        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;

        internal void OnCustomDrawSeriesPoint(CustomDrawSeriesPointEventArgs e)
        {
            if (CustomDrawSeriesPoint != null)
                CustomDrawSeriesPoint(this, e);
        }
    }

    /// <summary>
    /// An empty grid in this stub, so no axes are drawn, unlike the DevExpress diagram, which shows
    /// its X and Y axes.
    /// </summary>
    public class XYDiagram2D : System.Windows.Controls.Grid
    {
    }

    public class DrawOptions
    {
        public Color Color { get; set; }
    }

    public class SeriesPoint
    {
        public object Tag { get; set; }
    }

    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public DrawOptions DrawOptions { get; set; }
        public SeriesPoint SeriesPoint { get; set; }
        public string LabelText { get; set; }
    }

    public class BarSideBySideSeries2D : FrameworkElement
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(BarSideBySideSeries2D),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnDataSourceChanged));

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public bool LabelsVisibility { get; set; }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSideBySideSeries2D series = (BarSideBySideSeries2D)d;
            series.Watch(e.OldValue as IEnumerable, false);
            series.Watch(e.NewValue as IEnumerable, true);
        }

        // 数据项或集合变化时重画
        private void Watch(IEnumerable source, bool add)
        {
            if (source == null)
                return;
            INotifyCollectionChanged collection = source as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= Source_CollectionChanged;
                if (add) collection.CollectionChanged += Source_CollectionChanged;
            }
            foreach (object item in source)
            {
                INotifyPropertyChanged notify = item as INotifyPropertyChanged;
                if (notify == null)
                    continue;
                notify.PropertyChanged -= Item_PropertyChanged;
                if (add) notify.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Watch(DataSource, true);
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        private static object Member(object item, string member)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[member];
            return property == null ? null : property.GetValue(item);
        }

        protected override void OnRender(DrawingContext dc)
        {
            ArrayList items = new ArrayList();
            if (DataSource != null)
                foreach (object item in DataSource) items.Add(item);
            if (items.Count == 0)
                return;

            ChartControl chart = null;
            for (DependencyObject parent = VisualTreeHelper.GetParent(this); parent != null && chart == null; parent = VisualTreeHelper.GetParent(parent))
                chart = parent as ChartControl;

            double max = double.Epsilon;
            foreach (object item in items)
                max = Math.Max(max, Math.Abs(Convert.ToDouble(Member(item, ValueDataMember))));

            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            Typeface typeface = new Typeface("Segoe UI");
            double textHeight = 16;
            double slot = ActualWidth / items.Count;
            double barArea = Math.Max(0, ActualHeight - 2 * textHeight);
            for (int i = 0; i < items.Count; i++)
            {
                double value = Convert.ToDouble(Member(items[i], ValueDataMember));
                CustomDrawSeriesPointEventArgs args = new CustomDrawSeriesPointEventArgs();
                args.DrawOptions = new DrawOptions { Color = Colors.Orange };
                args.SeriesPoint = new SeriesPoint { Tag = items[i] };
                args.LabelText = value.ToString("0.###", CultureInfo.CurrentCulture);
                if (chart != null)
                    chart.OnCustomDrawSeriesPoint(args);

                // Each bar's height is its absolute value divided by the largest absolute value,
                // so a negative value is drawn upward like a positive one. The DevExpress bar
                // series draws negative bars below the zero line.
                double height = Math.Abs(value) / max * barArea;
                double top = textHeight + barArea - height;
                dc.DrawRectangle(new SolidColorBrush(args.DrawOptions.Color), null, new Rect(slot * i + slot * 0.1, top, slot * 0.8, height));
                if (LabelsVisibility)
                    dc.DrawText(new FormattedText(args.LabelText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 11, Brushes.Black, pixelsPerDip),
                                new Point(slot * i, top - textHeight));
                object argument = Member(items[i], ArgumentDataMember);
                dc.DrawText(new FormattedText(Convert.ToString(argument), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 11, Brushes.Black, pixelsPerDip),
                            new Point(slot * i, textHeight + barArea));
            }
        }
    }
}
