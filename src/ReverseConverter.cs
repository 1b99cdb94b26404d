/*
 * Negates a boolean in both binding directions, so a control can follow the opposite of a bool
 * property.
 */
using System;
using System.Windows.Data;
using System.Globalization;
namespace BatteryMonitor
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class ReverseConverter : IValueConverter
    {
        public Object Convert(Object value, System.Type targetType, Object parameter, CultureInfo culture)
        {
            // Unboxing expects a non-null bool; any other value throws.
            bool booleanValue = (bool)value;
            return !booleanValue;
        }
        public Object ConvertBack(Object value, System.Type targetType, Object parameter, CultureInfo culture)
        {
            bool booleanValue = (bool)value;
            return !booleanValue;
        }

    }
}
