/*
 * Maps a boolean to one of two configurable strings, and maps text back to true only when it
 * equals TextOnTrue. The class derives from DependencyObject so that both strings can be
 * dependency properties, set in XAML or bound.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace BatteryMonitor
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class StateTextConverter : DependencyObject, IValueConverter
    {
        //The TextOnTrue DependencyProperty
        public static readonly DependencyProperty TextOnTrueProperty =
            DependencyProperty.Register("TextOnTrue", typeof(string), typeof(StateTextConverter));

        //The TextOnFalse DependencyProperty
        public static readonly DependencyProperty TextOnFalseProperty =
            DependencyProperty.Register("TextOnFalse", typeof(string), typeof(StateTextConverter));

        //True Text
        public string TextOnTrue
        {
            // No default metadata is registered, so this returns null until a value is assigned.
            get { return (string)GetValue(TextOnTrueProperty); }
            set { SetValue(TextOnTrueProperty, value); }
        }

        //False Text
        public string TextOnFalse
        {
            get { return (string)GetValue(TextOnFalseProperty); }
            set { SetValue(TextOnFalseProperty, value); }
        }

        /// <summary>
        /// The input is unboxed, so a null or non-bool value throws.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            //Get boolean value to convert
            bool booleanValue = (bool)value;

            //Return string form of boolean
            if (booleanValue)
                return this.TextOnTrue;
            else
                return this.TextOnFalse;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. With TextOnTrue "On", the text "on" converts
        /// to false. If TextOnTrue was never set, a null value converts to true. If both texts are
        /// equal, every match returns true.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            //Get string value to convert back
            string stringValue = (string)value;

            //Return boolean form of string
            if (stringValue == this.TextOnTrue)
                return true;
            else
                return false;
        }
    }
}
