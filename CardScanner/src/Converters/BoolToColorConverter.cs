using System.Globalization;
using CardScanner.Utilities;

namespace CardScanner.Converters
{
    /// <summary>
    /// Colours an input field header: TextPrimary while the field is valid, InputFieldHeaderErrorColor
    /// when it is not.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.GetColorFromColorsDictionary(value is true ? "TextPrimary" : "InputFieldHeaderErrorColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
