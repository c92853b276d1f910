/*
 * Cuts the bound value's text to a character limit chosen by device type and appends an ellipsis
 * when it is cut. ConvertBack runs the same truncation, so it never restores the original text.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace CardScanner.Converters
{
    public class LabelMaxTextConverter : IValueConverter
    {
        /// <summary>
        /// Overwritten at the start of every conversion, so nothing carries over between calls.
        /// </summary>
        private int _maxNumOfCharacters;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through as null instead of becoming text.
            if (value == null)
            {
                return null;
            }

            // The first matching check wins, so the App flags take priority over the tablet idiom;
            // every other device gets 36.
            if (App.IsJOYADevice)
            {
                _maxNumOfCharacters = 16;
            }
            else if (App.IsPhoneAndUnder1000px)
            {
                _maxNumOfCharacters = 23;
            }
            else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                _maxNumOfCharacters = 42;
            }
            else
            {
                _maxNumOfCharacters = 36;
            }

            // Example: with a limit of 23, a 30-character text gives its first 23 characters plus
            // three dots, 26 in all; text of exactly 23 characters is returned as it is.
            if (value.ToString().Length > _maxNumOfCharacters)
            {
                return value.ToString().Substring(0, _maxNumOfCharacters) + "...";
            }

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (App.IsJOYADevice)
            {
                _maxNumOfCharacters = 16;
            }
            else if (App.IsPhoneAndUnder1000px)
            {
                _maxNumOfCharacters = 23;
            }
            else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                _maxNumOfCharacters = 42;
            }
            else
            {
                _maxNumOfCharacters = 36;
            }

            if (value.ToString().Length > _maxNumOfCharacters)
            {
                return value.ToString().Substring(0, _maxNumOfCharacters) + "...";
            }

            return value.ToString();
        }
    }
}
