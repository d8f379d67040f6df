using FenriNix.ViewModels.Maps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowMapPage : ContentPage
    {
        public ShowMapPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Lets the view model scroll the view. The hook returns the ScrollToAsync task, so
            // callers can await it.
            if (BindingContext is ShowMapPageViewModel vm)
                vm.ScrollToRef = (x, y, animated) => scrollView.ScrollToAsync(x, y, animated);
        }
    }
}
