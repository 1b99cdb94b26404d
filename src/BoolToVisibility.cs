/*
 * WPF value converter that turns a boolean into a Visibility and back, so a bool property can
 * decide whether an element is shown.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace BatteryMonitor
{
   
    /// <summary>
    ///     Converts a <c>System.Boolean</c> to a <c>System.Windows.Visibility</c>.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibility : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Visibility result;


            if ((bool)value)
            {
                result = Visibility.Visible;
            }
            else
            {
                // False gives Hidden rather than Collapsed, so the element still keeps its space
                // in the layout.
                result = Visibility.Hidden;
            }

            return result;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            bool result;

            // Hidden and Collapsed both map back to false; only Visible gives true.
            if ((Visibility)value == Visibility.Visible)
                result = true;
            else
                result = false;

            return result;
        }
    }

}
