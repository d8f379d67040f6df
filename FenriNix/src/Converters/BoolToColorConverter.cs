/*
 * Maps a bool to a color. False gives Transparent; true looks up the application resource whose
 * key is the converter parameter's string.
 */
using System;
using System.Text;

using Xamarin.Forms;

namespace FenriNix.Converters
{
    public sealed class BoolToColorConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (!(bool)value)
                    return Color.Transparent;

                return Application.Current.Resources[parameter.ToString()];
            }
            catch
            {
                return Color.Transparent;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
