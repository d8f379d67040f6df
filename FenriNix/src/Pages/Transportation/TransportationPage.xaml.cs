/*
 * Xamarin.Forms page whose only behavior is loading its XAML layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Transportation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportationPage : ContentPage
    {
        public TransportationPage()
        {
            // Creates the XAML-declared controls, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
