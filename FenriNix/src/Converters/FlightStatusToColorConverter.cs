/*
 * Picks a resource color for a flight from its first remark. The code is checked before the type.
 * CANCELLED and DELAYED give AlertDarkRed. STARTED and LANDED take their color from the type, and
 * so does any code the switch does not name. GATE_CLOSED always gives DarkGrey. A flight with no
 * remarks, or a value that is not a FlightItemViewModel, gives ServiceBluetoneLight.
 */
using FenriNix.ViewModels.Flights;
using System;
using System.Linq;
using Xamarin.Forms;

namespace FenriNix.Converters
{
    public sealed class FlightStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is FlightItemViewModel flight && flight.Remarks.Count >= 1)
            {
                var mainRemark = flight.Remarks.First();
                switch (mainRemark.Code)
                {
                    case ExtendedRemarkViewModel.RemarkCode.CANCELLED:
                    case ExtendedRemarkViewModel.RemarkCode.DELAYED:
                        return Application.Current.Resources["AlertDarkRed"];
                    case ExtendedRemarkViewModel.RemarkCode.STARTED:
                    case ExtendedRemarkViewModel.RemarkCode.LANDED:
                        // For example, LANDED with POSITIVE gives Green, NEGATIVE gives
                        // AlertDarkRed, and any other type gives DarkGrey.
                        return mainRemark.Type switch {
                            ExtendedRemarkViewModel.RemarkType.POSITIVE => Application.Current.Resources["Green"],
                            ExtendedRemarkViewModel.RemarkType.NEGATIVE => Application.Current.Resources["AlertDarkRed"],
                            _ => Application.Current.Resources["DarkGrey"]
                        };
                    case ExtendedRemarkViewModel.RemarkCode.GATE_CLOSED:
                        return Application.Current.Resources["DarkGrey"];
                }

                // This is the same type-to-color mapping as above, used for codes the switch does
                // not handle.
                return mainRemark.Type switch {
                    ExtendedRemarkViewModel.RemarkType.NEGATIVE => Application.Current.Resources["AlertDarkRed"],
                    ExtendedRemarkViewModel.RemarkType.POSITIVE => Application.Current.Resources["Green"],
                    _ => Application.Current.Resources["DarkGrey"]
                };
            } 
            else 
            {
                return Application
                    .Current
                    .Resources["ServiceBluetoneLight"];
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
