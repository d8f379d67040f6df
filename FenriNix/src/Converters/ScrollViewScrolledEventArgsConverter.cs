/*
 * Turns ScrolledEventArgs into a ScrollOffset, copying the horizontal and vertical scroll
 * positions. Any other value, null included, raises an ArgumentException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenriNix.Converters
{
    public class ScrollOffset
    {
        public double X { get; set; }
        public double Y { get; set; }


        /// <summary>
        /// Both coordinates default to 0. The converter uses the parameterless form and then sets X
        /// and Y in its initializer.
        /// </summary>
        public ScrollOffset (double x = 0, double y = 0)
        {
            X = x;
            Y = y;
        }
    }

    public sealed class ScrollViewScrolledEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scrollArgs = value as ScrolledEventArgs;
            if (scrollArgs == null)
                throw new ArgumentException("Expected value to be of type ScrolledEventArgs", nameof(value));

            return new ScrollOffset {
                X = scrollArgs.ScrollX,
                Y = scrollArgs.ScrollY
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
