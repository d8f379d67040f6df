using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.ListPicker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPickerPage : ContentPage
    {
        public ListPickerPage()
        {
            // Layout and bindings come entirely from InitializeComponent.
            InitializeComponent();
        }
    }
}
