/*
 * Builds, entirely in code, the visual tree for a single flight entry, with every control bound by
 * property name to the entry's binding context. The bindings name no source, so they resolve
 * against whatever object is set as, or inherited into, the returned view's BindingContext. Taps
 * on the header or details sections invoke FlightSelectedCommand, passing the context object
 * itself. The three departure rows bind their widths to the same two width properties so their
 * columns stay aligned, and several sections show or hide through boolean properties on the
 * context.
 */
using Xamarin.Forms;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Flights;
using FenriNix.Behaviors;

namespace FenriNix.Controls.StartPageViews
{
    /// <summary>
    /// Displays the list of favourite flights and their information.
    /// </summary>
    [Xamarin.Forms.Xaml.XamlFilePath("Controls/StartPageViews/MyFavoriteFlights.xaml")]
    public partial class MyFavoriteFlights : ContentView
    {
        /// <summary>
        /// Returns a new, independent tree on each call and sets no BindingContext, so it holds no
        /// shared state. Until a context is supplied, the bindings have nothing to read and the
        /// controls stay at their defaults.
        /// </summary>
        private static View CreateFlightItem()
        {
            var header = new StackLayout();
            // Each call to the helper creates a new recognizer, so the header and the details
            // section each hold their own instance bound to the same command.
            header.GestureRecognizers.Add(CreateFlightSelectedGesture());

            var airplaneIcon = new Image();
            // The icon has no Source set here. Only its visibility is driven from the context.
            airplaneIcon.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.IsAirplaneIconVisible));
            header.Children.Add(airplaneIcon);

            header.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.CurrentActiveRemarksString)));
            header.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.ToAirportShortName)));
            header.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.FromAirportShortName)));

            var arrivalDate = CreateBoundLabel(nameof(FlightItemViewModel.ScheduledDate));
            // Shown only while IsArriving on the context evaluates to true.
            arrivalDate.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.IsArriving));
            header.Children.Add(arrivalDate);

            var arrivalDateDetail = CreateBoundLabel(nameof(FlightItemViewModel.ScheduledDate));
            arrivalDateDetail.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.IsArriving));
            header.Children.Add(arrivalDateDetail);

            var destinationInfo = new StackLayout();
            // This one binding shows or hides the image, temperature and local time together,
            // because all three sit inside this stack.
            destinationInfo.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.ShowDestinationInfo), BindingMode.TwoWay);
            var destinationImage = new Image { Aspect = Aspect.AspectFill };
            destinationImage.SetBinding(Image.SourceProperty, nameof(FlightItemViewModel.DestinationImageUrl), BindingMode.TwoWay);
            destinationInfo.Children.Add(destinationImage);
            destinationInfo.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.DestinationTemperature), BindingMode.TwoWay));
            destinationInfo.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.DestinationLocalTime), BindingMode.TwoWay));

            var details = new StackLayout();
            details.GestureRecognizers.Add(CreateFlightSelectedGesture());
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.RemoteAirport)));
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.ViaDestinationsString)));
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.ViaDestinationsString)));
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.FlightId), BindingMode.TwoWay));
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.FlightOperator)));
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.ScheduledTimeString)));
            details.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.CurrentActiveRemarksString)));

            var callAirlineButton = new Button();
            // The "." path binds the parameter to the binding context itself, so
            // CallAirlineCommand receives the whole flight item.
            callAirlineButton.SetBinding(Button.CommandParameterProperty, ".");
            callAirlineButton.SetBinding(Button.CommandProperty, nameof(FlightItemViewModel.CallAirlineCommand));
            callAirlineButton.SetBinding(Button.TextProperty, nameof(FlightItemViewModel.ContactAirline));
            // The call button appears only while HasNegativeStatus is true.
            callAirlineButton.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.HasNegativeStatus));

            // The departure header, value and footer rows line up as columns because they share
            // width bindings. For example, if BagDropHeaderWidth is 80, the bag-drop header, the
            // bag-drop value and the footer boxes bound to it each request a width of 80.
            var departureHeaders = new StackLayout { Orientation = StackOrientation.Horizontal };
            departureHeaders.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.IsDeparting));
            var bagDropHeader = CreateBoundLabel(nameof(FlightItemViewModel.BagDropHeaderText));
            bagDropHeader.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.BagDropHeaderWidth));
            departureHeaders.Children.Add(bagDropHeader);
            var gateHeader = new BoxView();
            gateHeader.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.GateHeaderWidth));
            departureHeaders.Children.Add(gateHeader);

            // Unlike the header and footer rows, this row has no visibility binding of its own.
            // Only its check-in desk label is tied to IsDeparting.
            var departureValues = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The terminal label has no width binding, so it sizes to its text.
            departureValues.Children.Add(CreateBoundLabel(nameof(FlightItemViewModel.TerminalNo)));
            var checkInDesk = CreateBoundLabel(nameof(FlightItemViewModel.CheckInDesk));
            checkInDesk.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.IsDeparting));
            departureValues.Children.Add(checkInDesk);
            var bagDrop = CreateBoundLabel(nameof(FlightItemViewModel.BagDrop));
            bagDrop.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.BagDropHeaderWidth));
            departureValues.Children.Add(bagDrop);
            var gate = CreateBoundLabel(nameof(FlightItemViewModel.Gate));
            gate.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.GateHeaderWidth));
            departureValues.Children.Add(gate);

            var departureFooter = new StackLayout { Orientation = StackOrientation.Horizontal };
            var bagDropSpacer = new BoxView();
            bagDropSpacer.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.BagDropHeaderWidth));
            departureFooter.Children.Add(bagDropSpacer);
            departureFooter.SetBinding(IsVisibleProperty, nameof(FlightItemViewModel.IsDeparting));
            var bagDropFooter = new BoxView();
            bagDropFooter.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.BagDropHeaderWidth));
            departureFooter.Children.Add(bagDropFooter);
            var gateFooter = new BoxView();
            gateFooter.SetBinding(WidthRequestProperty, nameof(FlightItemViewModel.GateHeaderWidth));
            departureFooter.Children.Add(gateFooter);

            // The order of these calls sets the top-to-bottom order of the sections in the
            // finished item.
            var item = new StackLayout();
            item.Children.Add(header);
            item.Children.Add(destinationInfo);
            item.Children.Add(details);
            item.Children.Add(callAirlineButton);
            item.Children.Add(departureHeaders);
            item.Children.Add(departureValues);
            item.Children.Add(departureFooter);
            return item;
        }

        /// <summary>
        /// Creates a new recognizer whose command and parameter both come from the context at tap
        /// time. The parameter is the context object itself.
        /// </summary>
        private static TapGestureRecognizer CreateFlightSelectedGesture()
        {
            var gesture = new TapGestureRecognizer();
            gesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(FlightItemViewModel.FlightSelectedCommand));
            gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return gesture;
        }

        /// <summary>
        /// With the Default mode, the binding uses the default mode of Label.TextProperty. Callers
        /// pass TwoWay explicitly where they want it.
        /// </summary>
        private static Label CreateBoundLabel(string path, BindingMode mode = BindingMode.Default)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path, mode);
            return label;
        }
    }
}
