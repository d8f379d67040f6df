/*
 * Code-behind for a flight details page whose view model comes from a locator and is bound in the
 * constructor. When the binding context becomes a FlightDetailsPageViewModel, the page runs its
 * refresh command once and then swaps in one that reloads the current flight. It then rebuilds the
 * view model's toolbar items, and again whenever Flight changes. On tablets those items are copied
 * onto the page's own toolbar on the main thread. Tap recognizers toggle the codeshares label and
 * the destination panel between compact and expanded layouts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FenriNix.Globalization;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Flights;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Flights
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightDetailsPage : ContentPage
    {
        private bool _isTablet = false;
        private bool _toolbarAdded = false;

        public FlightDetailsPage ()
		{
            // Hidden until the binding-context handler finishes and sets IsVisible back to true.
            this.IsVisible = false;
            // Subscribed before BindingContext is assigned below, so the handler runs for the
            // locator's view model.
            BindingContextChanged += FlightDetailsPage_BindingContextChanged;
			InitializeComponent ();
            BindingContext = ViewModelLocator.Instance.FlightDetailsPageViewModel;
		}

        private void FlightDetailsPage_BindingContextChanged(object sender, EventArgs e)
        {
            if (this.BindingContext is FlightDetailsPageViewModel vm)
            {
                // Runs the command the view model already had, before it is replaced; the
                // replacement is what the Refresh toolbar item later invokes.
                vm?.RefreshFlightCommand.Execute();
                // The new command sets IsRefreshing around the reload and passes the flight's
                // ToAirportShortName under the key "flight"; with a null Flight it only toggles
                // the flag.
                vm.RefreshFlightCommand = new Prism.Commands.DelegateCommand(async () =>
                {
                    vm.IsRefreshing = true;
                    if (vm.Flight != null)
                        await vm.OnAppearingAsync(new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"flight", vm.Flight.ToAirportShortName }
                    }, true);
                    vm.IsRefreshing = false;
                });
                UpdateNavigationBar();
                // Removing before adding keeps a single handler on the view model when the binding
                // context is set more than once.
                vm.PropertyChanged -= Vm_PropertyChanged;
                vm.PropertyChanged += Vm_PropertyChanged;
            }
            this.IsVisible = true;
        }

        /// <summary>
        /// Clears the item list and, when Flight is null, leaves it empty with _toolbarAdded
        /// unchanged, so OnAppearing tries again. Otherwise it adds Information only when
        /// ShowDestinationInfo is true, then Refresh, giving two items or one.
        /// </summary>
        private void UpdateNavigationBar()
        {
            if (this?.BindingContext is FlightDetailsPageViewModel vm)
            {
                vm.ToolBarItems.Clear();
                if (vm?.Flight == null)
                {
                    return;
                }
                if (vm.Flight?.ShowDestinationInfo ?? false)
                {
                    vm.ToolBarItems.Add(new ToolbarItem
                    {
                        Text = Strings.Information,
                        Command = vm.AirportInfoCommand
                    });
                }

                vm.ToolBarItems.Add(new ToolbarItem
                {
                    Text = Strings.Refresh,
                    Command = vm.RefreshFlightCommand
                });

                _toolbarAdded = true;

                // _isTablet is set only in OnAppearing, so rebuilds before the first appearance
                // skip the page toolbar.
                if (_isTablet)
                {
                    // Not awaited; the copy is queued on the main thread because it touches the
                    // page's ToolbarItems.
                    Device.InvokeOnMainThreadAsync(() =>
                    {
                        ToolbarItems.Clear();
                        foreach (var item in vm.ToolBarItems)
                        {
                            ToolbarItems.Add(item);
                        }
                    });
                }
            }
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FlightDetailsPageViewModel.Flight))
            {
                UpdateNavigationBar();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Once set to true, the flag is never reset.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _isTablet = true;
            }
            if (!_toolbarAdded)
            {
                UpdateNavigationBar();
            }

           
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops the animated remarks label when the page goes away.
            AnimatedRemarksLabel?.ShutDown();
        }

        [SuppressMessage("Xamarin.Linker", "XA2002:Avoid self referential type argument to generics", Justification = "Technical DEBT")]
        private async void FlightCodesharesMore_Tapped(object sender, EventArgs e)
        {
            if (this.BindingContext is FlightDetailsPageViewModel vm)
            {
                // Any MaxLines below 255 counts as collapsed. Tapping a collapsed label binds the
                // full codeshares string with up to 255 lines; tapping again restores the short
                // string on one line.
                if (CodesharesLabel.MaxLines < 255)
                {
                    CodesharesLabel.SetBinding(Label.TextProperty, $"{nameof(FlightDetailsPageViewModel.Flight)}.{nameof(FlightItemViewModel.CodesharesStringFull)}");
                    CodesharesLabel.MaxLines = 255;
                }
                else
                {
                    CodesharesLabel.SetBinding(Label.TextProperty, $"{nameof(FlightDetailsPageViewModel.Flight)}.{nameof(FlightItemViewModel.CodesharesString)}");
                    CodesharesLabel.MaxLines = 1;
                }
            }
        }

        private async void DestinationInfo_Tapped(object sender, EventArgs e)
        {
            if (BindingContext is FlightDetailsPageViewModel vm)
            {
                // Center alignment marks the compact layout. Expanding uses star heights 1, 2 and
                // 1, which share the space 25%, 50% and 25%. Collapsing restores 0.15, 0.5 and
                // 0.35, which sum to 1.
                if (DestinationInfo.VerticalOptions.Alignment == LayoutAlignment.Center)
                {
                    DestinationInfo.VerticalOptions = LayoutOptions.FillAndExpand;
                    DestinationImage.VerticalOptions = LayoutOptions.FillAndExpand;
                    DestinationNameGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new Xamarin.Forms.GridLength(1, GridUnitType.Star) } };
                    DestinationWeatherGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new Xamarin.Forms.GridLength(2, GridUnitType.Star) } };
                    DestinationLocalTimeGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new Xamarin.Forms.GridLength(1, GridUnitType.Star) } };
                }
                else
                {
                    DestinationInfo.VerticalOptions = LayoutOptions.CenterAndExpand;
                    DestinationImage.VerticalOptions = LayoutOptions.Center;
                    DestinationNameGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new Xamarin.Forms.GridLength(0.15, GridUnitType.Star) } };
                    DestinationWeatherGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new Xamarin.Forms.GridLength(0.5, GridUnitType.Star) } };
                    DestinationLocalTimeGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new Xamarin.Forms.GridLength(0.35, GridUnitType.Star) } };
                }
                // Runs after either layout change, so the view model is notified on every tap.
                await vm.ShowDestinationInfoAsync();
            }
        }

        [SuppressMessage("Xamarin.Linker", "XA2002:Avoid self referential type argument to generics", Justification = "Technical DEBT")]
        protected override void OnBindingContextChanged()
        {
            // The base call raises BindingContextChanged, so the event handler above runs before
            // the setup below.
            base.OnBindingContextChanged();
            if (this.BindingContext is FlightDetailsPageViewModel vm)
            {
                if (ContainerFrame != null)
                {
                    // Adds the destination tap only when the frame has no recognizers yet and the
                    // flight shows destination info.
                    if (!(ContainerFrame.GestureRecognizers?.Any() ?? false) && vm.Flight?.ShowDestinationInfo == true)
                    {
                        var destinationTap = new TapGestureRecognizer { Command = new Command(() => DestinationInfo_Tapped(ContainerFrame, EventArgs.Empty)) };
                        ContainerFrame.GestureRecognizers.Add(destinationTap);
                    }
                }
                // Sends the tap to the codeshares toggle with the label as sender.
                var codesharesTap = new TapGestureRecognizer { Command = new Command(() => FlightCodesharesMore_Tapped(CodesharesLabel, EventArgs.Empty)) };
                CodesharesLabel.GestureRecognizers.Add(codesharesTap);

                vm.ToolBarItems.Clear();
                UpdateNavigationBar();
                // The geofence airport update runs on the thread pool and is not awaited.
                _ = Task.Run(async () => await vm.UpdateCurrentAirportShortNameForGeoFenceAsync());
            }
        }
        }
}
