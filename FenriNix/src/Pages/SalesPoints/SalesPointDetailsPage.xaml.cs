/*
 * Code-behind for a Xamarin.Forms page whose whole layout is defined in its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.SalesPoints
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPointDetailsPage : ContentPage
    {
        public SalesPointDetailsPage()
        {
            // Builds the XAML-declared controls, so it must run before anything touches them.
            InitializeComponent();
        }
    }
}
