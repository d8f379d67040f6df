/*
 * Code-behind for a XAML-compiled page that passes a web view's finished-loading notification to
 * its view model's command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Parking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParkingPage : ContentPage
    {
        public ParkingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores data; BindingContext must be a ParkingPageViewModel, or the cast gives null and
        /// the call throws.
        /// </summary>
        public void WebViewFinishedLaunching(string data)
        {
            (BindingContext as ViewModels.Parking.ParkingPageViewModel).WebViewFinishedLoadingCommand.Execute();
        }
    }
}
