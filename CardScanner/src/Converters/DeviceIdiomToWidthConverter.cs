using System.Globalization;

namespace CardScanner.Converters
{
    /// <summary>
    /// Portrait width of a page's content by device idiom: the full width on a phone, 75% of it on
    /// larger devices.
    /// </summary>
    public class DeviceIdiomToWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DeviceInfo.Current.Idiom == DeviceIdiom.Phone ? App.fullPortraitWidth : App.desiredPortraitWidth;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
