/*
 * Binding converter that lowercases string values with the binding's culture; any other value, and
 * every value converted back, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RingToneMaker.Utils
{
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;
            if (stringValue != null)
            {
                return stringValue.ToLower(culture);
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
