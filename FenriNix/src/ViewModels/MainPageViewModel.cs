/*
 * View model that exposes a fixed title and flyout icon, plus a command that pushes a new
 * FlightsPage modally over the current Shell and then closes the flyout. Airport selection,
 * feedback and the appearing hooks come from the base class.
 */
using Xamarin.Forms;
using Prism.Commands;
using FenriNix.Pages;
using FenriNix.Pages.Flights;
using FenriNix.Services;
using FenriNix.Services.Navigation;

namespace FenriNix.ViewModels
{
    public class MainPageViewModel : TalsarioBaseViewModel
    {
        public MainPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation) : base(dispatcher, navigation)
        {
            NavigateToFlightsCommand = new DelegateCommand(NavigateToFlightsPage);
        }

        public DelegateCommand NavigateToFlightsCommand { get; private set; }

        public string Title => "Talsario Airports";
        public string FlyoutIcon => "talsariologo";

        private void NavigateToFlightsPage()
        {
            Shell.Current.Navigation.PushModalAsync(new FlightsPage());
            Shell.Current.FlyoutIsPresented = false;
        }
    }
}
