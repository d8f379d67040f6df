/*
 * Drives a flight list page that switches between arrival and departure views, centres items in
 * the list and swaps search grids between portrait and landscape layouts. The view model gets two
 * hooks in the constructor, so it can scroll the list and change the selected flight type on the
 * page. Turning a help switch on animates a dot from the switch up to the flight indicator label,
 * then sends a "FavoritesAnimated" message from "App". While the help overlay is visible at
 * construction, a timer flips both help switches every two seconds, so the animation repeats as a
 * demonstration.
 */
using System;
using System.Threading.Tasks;
using FenriNix.Controls;
using FenriNix.Services;
using FenriNix.ViewModels.Flights;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Flights
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightsPage : ContentPage
    {
        /// <summary>
        /// The last size handled by OnSizeAllocated. Starting at zero makes the first real
        /// allocation count as a change.
        /// </summary>
        double width = 0;
        double height = 0;

        public FlightsPage()
        {
            InitializeComponent();
            // Each item template receives this page through root.
            FlightsList.ItemTemplate = new DataTemplate(new FlightItemTemplate { root = this }.LoadDataTemplate);

            var vm = BindingContext as FlightsViewModel;

            vm.ScrollToItemHook = new Action<FlightItemViewModel>(ScrollToItem);
            vm.ChangeFlightTypeHook = new Action<FlightsType>(ChangeFlightType);


            bool hasAltered = false;
            if(HelpOverlay.IsVisible)
            {
                // The callback's return value keeps the timer running only while HelpOverlay stays
                // visible. Visibility is checked just once here, so showing the overlay later does
                // not start the timer.
                Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                {
                    if(!hasAltered)
                    {
                        // Setting IsToggled raises Switch_Toggled, so each "on" step plays the dot
                        // animation.
                        FlightHelpSwitch.IsToggled = true;
                        DirectionHelpSwitch.IsToggled = true;
                        hasAltered = true;
                    }
                    else
                    {
                        FlightHelpSwitch.IsToggled = false;
                        DirectionHelpSwitch.IsToggled = false;
                        hasAltered = false;
                    }

                    return HelpOverlay.IsVisible;

                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var safeArea = On<iOS>().SafeAreaInsets();
        }

        /// <summary>
        /// Passing null EventArgs changes only the visual selection. The tap handlers skip the view
        /// model command, so a change the view model requested does not call back into it.
        /// </summary>
        void ChangeFlightType(FlightsType type)
        {
            if (type == FlightsType.Arrival)
                OnArrivalsTapped(this, null);
            else
                OnDeparturesTapped(this, null);
        }

        void ScrollToItem(FlightItemViewModel item)
        {
            FlightsList.ScrollTo(item, ScrollToPosition.Center, false);
        }

        void OnArrivalsTapped(object sender, EventArgs e)
        {
            DeparturesSelection.IsVisible = false;
            ArrivalsSelection.IsVisible = true;

            if (e != null)
            {
                var vm = BindingContext as FlightsViewModel;
                vm.ShowArrivalsCommand?.Execute();
            }
        }

        void OnDeparturesTapped(object sender, EventArgs e)
        {
            DeparturesSelection.IsVisible = true;
            ArrivalsSelection.IsVisible = false;

            if(e != null)
            {
                var vm = BindingContext as FlightsViewModel;
                vm.ShowDeparturesCommand?.Execute();
            }
        }

        void OnBurgerMenuTapped(object sender, EventArgs e)
        {
            // On iOS the handler does nothing. Elsewhere it toggles the flyout only when MainPage
            // is a Shell.
            if (Device.RuntimePlatform == "iOS") return;

            var shell = Application.Current.MainPage as Shell;
            if (shell != null)
                shell.FlyoutIsPresented = !shell.FlyoutIsPresented;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            // Layout can call this often with the same size, so the grids are swapped only when a
            // dimension actually changes. A square size counts as portrait.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                if (width > height)
                {
                    //landscape orientation
                    PortraitSearchGrid.IsVisible = false;
                    LandscapeSearchGrid.IsVisible = true;
                }
                else
                {
                    //portrait orientation
                    PortraitSearchGrid.IsVisible = true;
                    LandscapeSearchGrid.IsVisible = false;
                }
            }
        }

        void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            var s = (Switch)sender;
            if (s != null && s?.IsToggled == true)
            {
                GetLocation(s);
            }
            else
            {
                // This branch runs when a switch turns off. The message goes out at once, without
                // the dot animation.
                MessagingCenter.Send<string>("App", "FavoritesAnimated");
            }
        }

        async Task GetLocation(VisualElement element)
        {
            try
            {
                //Get location of the switch
                var location = DependencyService.Get<ILocationFetcher>();
                var topSafeArea = location.GetTopSafeArea();
                var switchRect = location.GetCoordinates(element, null);
                //Get location of the indicator label
                var labelRect = location.GetCoordinates(MyFlightIndicator);
                //Get location of the dot
                var dotRect = AbsoluteLayout.GetLayoutBounds(TheDot);

                //moving toward the switch
                float yMovement = switchRect.Y - labelRect.Y;
                float animationLength = 400;
                // Shorter distances get proportionally shorter animations: a movement of 200 gives
                // 200 / 400 = 0.5, so 200 ms. Movements of 400 or more keep the full 400 ms.
                if(yMovement < 400)
                {
                    var percentage = yMovement / 400f;
                    animationLength = animationLength * percentage;
                }

                // A zero-length translation places the dot one switch-height above the switch
                // before it is made visible.
                await TheDot.TranslateTo(switchRect.X, switchRect.Y - switchRect.Height, 0);
                DotLayout.IsVisible = true;
                // The dot ends 30 units left of the switch, at the label's Y minus the top safe
                // area inset.
                await TheDot.TranslateTo(switchRect.X - 30, (labelRect.Y - topSafeArea),
                                     (uint)animationLength);
                await Task.Delay(100);

                MessagingCenter.Send<string>("App", "FavoritesAnimated");
                DotLayout.IsVisible = false;
            }
            catch(Exception)
            {
                // Any failure in fetching coordinates or animating hides the dot.
                DotLayout.IsVisible = false;
            }
        }
    }
}
