/*
 * Turns an FFImageLoading SuccessEventArgs into an ImageSizeInfo that holds the loaded image's
 * original pixel width and height. Any other value, null included, raises an ArgumentException.
 * ConvertBack hands the value back unchanged.
 */
using FFImageLoading.Args;
using Xamarin.Forms;

namespace FenriNix.Converters
{

    using System;
    using System.Globalization;

    public class ImageSizeInfo
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }


        /// <summary>
        /// Both sizes default to 0. The converter calls this constructor with no arguments and then
        /// sets both properties in its object initializer.
        /// </summary>
        public ImageSizeInfo (int w = 0, int h = 0)
        {
            OriginalWidth = w;
            OriginalHeight = h;
        }
    }

    public sealed class CachedImageSuccessEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageEvt = value as SuccessEventArgs;
            if (imageEvt == null)
                throw new ArgumentException("Expected value to be of type SuccessEventArgs", nameof(value));

            return new ImageSizeInfo {
                OriginalWidth = imageEvt.ImageInformation.OriginalWidth,
                OriginalHeight = imageEvt.ImageInformation.OriginalHeight
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
