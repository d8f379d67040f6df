/*
 * Parses the value's string form as a hex color with Color.FromHex. A null value gives Gray.
 */
using System;
using System.Text;
using Xamarin.Forms;

namespace FenriNix.Converters
{
    public sealed class HexColorConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? Color.Gray : Color.FromHex(value.ToString());
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
