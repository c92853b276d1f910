/*
 * Inverts a boolean for bindings, the same way in both directions.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CardScanner.Converters
{
    public class NegativeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or not a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
