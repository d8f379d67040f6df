/*
 * Code-behind for a taxi content page whose XAML is compiled at build time; its constructor only
 * builds the page from that markup and adds no logic.
 */
using Prism.Behaviors;
using Prism.Commands;
using FenriNix.Controls;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Taxi;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace FenriNix.Pages.Taxi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaxiPage : ContentPage
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public TaxiPage()
        {
            // Builds the elements declared in the XAML; named elements from the markup stay unset
            // until this runs.
            InitializeComponent();
        }
    }
}
