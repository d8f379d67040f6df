using FenriNix.ViewModels.InfoScreen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.InfoScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoScreenPage : ContentPage
    {
        public InfoScreenPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The view model pushes raw HTML through this hook. The hook is rewired whenever a new
            // view model is bound.
            if (BindingContext is InfoScreenPageViewModel vm)
                vm.LoadHtmlHook = html => webView.Source = new HtmlWebViewSource { Html = html };
        }
    }
}
