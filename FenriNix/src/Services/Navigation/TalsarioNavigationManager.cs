/*
 * Carries out app navigation over Xamarin.Forms. It uses Shell.Current's navigation when a shell
 * is active and the main page's navigation otherwise. GoToAsync reaches pages by shell route
 * strings from ResolveLocation, and the push methods use page instances from ResolvePage. Push
 * methods call the view model's OnNavigatedTo before pushing, and pop methods call OnNavigatedFrom
 * and then clear the popped page's BindingContext. View models get these Prism-style callbacks
 * without Prism's navigation service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using FenriNix.Pages.Airports;
using FenriNix.Pages.Feedback;
using FenriNix.Pages.Flights;
using FenriNix.Pages.InfoScreen;
using FenriNix.Pages.ListPicker;
using FenriNix.Pages.Maps;
using FenriNix.Pages.SalesPoints;
using FenriNix.Pages.Start;
using FenriNix.Pages.Taxi;
using FenriNix.Pages.Terminals;
using FenriNix.Pages.Transportation;
using FenriNix.Pages.UserSettings;
using FenriNix.Pages.WebViews;
using Xamarin.Forms;
namespace FenriNix.Services.Navigation
{
    public sealed class TalsarioNavigationManager : ITalsarioNavigation
    {
        /// <summary>
        /// Pop to root page
        /// </summary>
        /// <returns></returns>
        public async Task PopToRoot()
        {
            // A null Shell.Current?.Navigation selects the main page's stack. The same test picks
            // the stack in every method here.
            await (Shell.Current?.Navigation == null ? Application.Current.MainPage.Navigation.PopToRootAsync() : Shell.Current.Navigation.PopToRootAsync());
        }
        /// <summary>
        /// Returns the popped page, or null when nothing was popped.
        /// </summary>
        public async Task<Page> PopAsync(bool animate)
        {
            if (Shell.Current?.Navigation == null)
            {
                // Popping is refused when only the root page remains and no modal is open, and
                // null is returned instead.
                if ((Application.Current.MainPage.Navigation.NavigationStack.Count == 1 && Application.Current.MainPage.Navigation.ModalStack.Count == 0))
                    return null;
            }
            else
            {
                if ((Shell.Current.Navigation.NavigationStack.Count == 1 && Shell.Current.Navigation.ModalStack.Count == 0))
                    return null;
            }
            Page p = await (Shell.Current?.Navigation == null ? Application.Current.MainPage.Navigation.PopAsync(animate) : Shell.Current.Navigation.PopAsync(animate));

            // Clearing BindingContext after OnNavigatedFrom detaches the view model from the
            // discarded page.
            INavigationAware vm = p?.BindingContext as INavigationAware;
            vm?.OnNavigatedFrom(new NavigationParameters());
            if (p != null)
                p.BindingContext = null;

            return p;
        }

        public Task PushModalAsync(KnownPage page, bool animate = true)
        {
            return Shell.Current?.Navigation == null ? Application.Current.MainPage.Navigation.PushModalAsync(ResolvePage(page), animate) : Shell.Current.Navigation.PushModalAsync(ResolvePage(page), animate);
        }

        public Task PushModalAsync(KnownPage page, INavigationParameters queryParams, bool animate = true)
        {
            // The page must be one that ResolvePage knows, and its BindingContext must implement
            // INavigationAware, because both results are dereferenced.
            Page p = ResolvePage(page);
            INavigationAware vm = p.BindingContext as INavigationAware;

            // The view model is notified before the push starts, so it can load data from the
            // parameters before the page appears.
            vm.OnNavigatedTo(queryParams);
            return Shell.Current?.Navigation == null ? Application.Current.MainPage.Navigation.PushModalAsync(p, animate) : Shell.Current.Navigation.PushModalAsync(p, animate);
        }

        public async Task PopModalAsync(bool animate)
        {
            // Applies the same cleanup as PopAsync to the modal stack, but without the root-page
            // guard.
            Page p = await (Shell.Current?.Navigation == null ? Application.Current.MainPage.Navigation.PopModalAsync(animate) : Shell.Current.Navigation.PopModalAsync(animate));
            INavigationAware vm = p.BindingContext as INavigationAware;
            vm?.OnNavigatedFrom(new NavigationParameters());
            p.BindingContext = null;
        }

        /// <summary>
        /// Navigate to page using a location to the destination page
        /// </summary>
        /// <param name="page">Page to navigate to</param>
        /// <param name="animate">True to animate the navigation</param>
        /// <returns></returns>
        public async Task GoToAsync(KnownPage page, bool animate)
        {
            // An empty dictionary adds no query string, so the route is used on its own.
            await GoToAsync(page, new Dictionary<string, string>(), animate);
        }

        /// <summary>
        /// Navigate to page using a location to the destination page
        /// </summary>
        /// <param name="page">Page to navigate to</param>
        /// <param name="queryParams">Optinonal query parameters</param>
        /// <param name="animate">True to animate the navigation</param>
        /// <returns></returns>
        public async Task GoToAsync(KnownPage page, IDictionary<string, string> queryParams, bool animate)
        {
            string addr = ResolveLocation(page);
            string qps = "";

            // Example: {"id": "5", "mode": "a"} becomes "?id=5&mode=a". Keys and values are
            // appended as they are, without URL encoding, and the trailing '&' is trimmed.
            if(queryParams != null && queryParams.Count > 0)
            {
                qps = "?";
                foreach (var kvm in queryParams)
                    qps += kvm.Key + "=" + kvm.Value + "&";
                qps = qps.TrimEnd('&', ' ');
            }

            // Route navigation always uses Shell.Current, so it needs an active shell, unlike the
            // push methods.
            await Shell.Current.GoToAsync(new ShellNavigationState(addr + qps), animate);
        }

        /// <summary>
        /// Navigating to page using explicit push (i.e. not using shell routing)
        /// </summary>
        /// <param name="page"></param>
        /// <param name="queryParams"></param>
        /// <param name="animate"></param>
        /// <returns></returns>
        public Task PushAsync(KnownPage page, INavigationParameters queryParams, bool animate)
        {
            Page p = ResolvePage(page);
            INavigationAware vm = p.BindingContext as INavigationAware;

            vm.OnNavigatedTo(queryParams);
            if (Shell.Current?.Navigation == null)
                return Application.Current.MainPage.Navigation.PushAsync(p, animate);
            return Shell.Current.Navigation.PushAsync(p, animate);
        }

        /// <summary>
        /// Resolve actual location for page to be used for route navigation
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private string ResolveLocation(KnownPage page)
        {
            string basePath = "";
            // On iOS the routes go through a "Root" segment. Start resolves to "//Root/Start" on
            // iOS and to "//Start" elsewhere, where the leading double slash marks an absolute
            // shell route.
            if (Device.RuntimePlatform == Device.iOS)
                basePath = "/Root";

            switch (page)
            {
                case KnownPage.Start:
                    return "/" + basePath + "/Start";
                case KnownPage.Flights:
                    return "/" + basePath + "/Flights";
                case KnownPage.FlightDetails:
                    return "/" + basePath + "/Flights/Details";
                case KnownPage.Parking:
                    return "/" + basePath + "/Parking";
                case KnownPage.SalesPoints:
                    return "SalesPoints"; // using direct routing here since the SP page is not a ContentPage but a NavigationPage and has no name
                case KnownPage.SalesPointDetails:
                    // The sales point details and taxi routes never include the iOS segment.
                    return "/SalesPoints/Details";
                case KnownPage.Taxi:
                    return "/Taxi/Taxi";
                case KnownPage.Maps:
                    return "/" + basePath + "/Map";
                case KnownPage.More:
                    return "/" + basePath + "/More";
                default:
                    // route not known, default to Start
                    return "/" + basePath + "/Start";
            }
        }
        /// <summary>
        /// Resolve actual page to go to using push navigation (i.e. not using app shell)
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private Page ResolvePage(KnownPage page)
        {
            switch (page)
            {
                case KnownPage.SelectAirport:
                    return new SelectAirportPage();
                case KnownPage.FlightDetails:
                    return new FlightDetailsPage();
                case KnownPage.SalesPoints:
                    return new SalesPointsPage();
                case KnownPage.SalesPointDetails:
                    return new SalesPointDetailsPage();
                case KnownPage.Taxi:
                    return new TaxiPage();
                case KnownPage.Transportation:
                    return new TransportationPage();
                case KnownPage.MapsDetails:
                    return new ShowMapPage();
                case KnownPage.ViewWebContent:
                    return new ViewWebContentPage();
                case KnownPage.TerminalFilter:
                    return new TerminalFilterPage();
                case KnownPage.ListPicker:
                    return new ListPickerPage();
                case KnownPage.ImportantInfo:
                    return new ImportantInfoPage();
                case KnownPage.InfoScreen:
                    return new InfoScreenPage();
                case KnownPage.ProvideFeedback:
                    return new ProvideFeedbackPage();
                case KnownPage.UserSettings:
                    return new UserSettingsPage();
                // Pages reached only by shell route, such as Start, Flights, Parking, Maps and
                // More, fall through to here and yield null.
                default:
                    return null;
            }
        }
    }
}
