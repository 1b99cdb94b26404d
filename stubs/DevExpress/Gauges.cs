// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Gauges), which no registry here serves:
// only the members that BatteryMonitor calls. The digital gauge is a plain text block.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/gauges", "DevExpress.Xpf.Gauges")]

namespace DevExpress.Xpf.Gauges
{
    public struct RangeValue
    {
        public RangeValue(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }

    /// <summary>
    /// Shows its Text, which is bindable.
    /// </summary>
    public class DigitalGaugeControl : TextBlock
    {
        public DigitalGaugeControl()
        {
            FontFamily = new System.Windows.Media.FontFamily("Consolas");
            FontSize = 28;
        }

        public DigitalClassicModel Model { get; set; }
        public SevenSegmentsView SymbolView { get; set; }
        public List<DigitalGaugeLayer> Layers { get; } = new List<DigitalGaugeLayer>();
    }

    public class DigitalClassicModel
    {
    }

    public class SevenSegmentsView
    {
    }

    public class DigitalGaugeLayer
    {
    }
}
