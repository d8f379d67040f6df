using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsPage : ContentPage
    {
        public MapsPage()
        {
            // Layout and bindings come entirely from InitializeComponent.
            InitializeComponent();
        }
    }
}
