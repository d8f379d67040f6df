using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.WebViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewWebContentPage : ContentPage
    {
        /// <summary>
        /// DeepLinkingService pushes this page with the link under the "url" navigation parameter.
        /// </summary>
        public ViewWebContentPage()
        {
            InitializeComponent();
        }
    }
}
