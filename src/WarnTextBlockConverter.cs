/*
 * Multi-binding converter that builds a fresh TextBlock showing a warning's module number, time,
 * mode and text on four lines. Each line is prefixed by a label taken from application resources.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace BatteryMonitor
{
    [ValueConversion(typeof(object[]), typeof(TextBlock))]
    public class WarnTextBlockConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {

            // The bound values must arrive in this order, as int, DateTime, string and string; a
            // wrong type throws InvalidCastException.
            int moduleId = (int)values[0];
            DateTime time = (DateTime)values[1];
            string mode = (string)values[2];
            string warningText = (string)values[3];

            TextBlock result = new TextBlock();
            result.Padding = new System.Windows.Thickness(5);
            result.LineHeight = 18;


            // string.Format uses the current thread culture here rather than the culture argument,
            // which affects how the time is printed.
            result.Text = string.Format((string)System.Windows.Application.Current.Resources["Converter_Num"] + "{0}\n"
           + (string)System.Windows.Application.Current.Resources["Converter_Time"] + "{1}\n"
           + (string)System.Windows.Application.Current.Resources["Converter_Mode"] + "{2}\n"
           + (string)System.Windows.Application.Current.Resources["Converter_Warn"] + "{3}", moduleId, time, mode, warningText);

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion works in one direction only, so a two-way multi-binding fails on
            // write-back.
            throw new NotSupportedException();
        }
    }
}
