/*
 * Code-behind for a XAML-compiled page that builds its markup and ignores back-button presses.
 */
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Airports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectAirportPage
    {
        public SelectAirportPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so navigation never pops this page.
            return true;
        }
    }
}
