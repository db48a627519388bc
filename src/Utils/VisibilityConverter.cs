/*
 * Converts a bound boolean to a Visibility, true to Visible and false to Collapsed, and converts
 * back the same way so two-way bindings round-trip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace RingToneMaker.Utils
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws InvalidCastException.
            bool visible = (bool)value;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;
            // Collapsed, the only other value, maps back to false.
            return (visibility == Visibility.Visible) ? true : false;
        }
    }
}
