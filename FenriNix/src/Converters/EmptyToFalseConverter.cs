using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenriNix.Converters
{
    public class EmptyToFalseConverter : IValueConverter
    {
        /// <summary>
        /// Null, an empty string, or any value whose ToString() is empty gives false. Everything
        /// else gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value?.ToString());

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
