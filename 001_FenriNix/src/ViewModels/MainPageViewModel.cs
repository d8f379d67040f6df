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
            NavigateToParkingCommand = new DelegateCommand(NavigateToParkingPage);
        }

        public DelegateCommand NavigateToParkingCommand { get; private set; }

        public string Title => "Talsario Airports";
        public string FlyoutIcon => "talsariologo";

        private void NavigateToParkingPage()
        {
            var state = Shell.Current.CurrentState;
            Shell.Current.Navigation.PushModalAsync(new FlightsPage());
            Shell.Current.FlyoutIsPresented = false;
        }
    }
}
