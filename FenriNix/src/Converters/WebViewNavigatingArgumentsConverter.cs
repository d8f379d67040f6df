/*
 * Checks that the value is a WebNavigatingEventArgs and passes it through unchanged. Anything
 * else, null included, raises an ArgumentException. ConvertBack always throws
 * NotImplementedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenriNix.Converters
{
    public class WebViewNavigatingArgumentsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var webArgs = value as WebNavigatingEventArgs;
            if (webArgs is null)
            {
                throw new ArgumentException("Expected value to be of type WebNavigatingEventArgs", nameof(value));
            }

            return webArgs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
