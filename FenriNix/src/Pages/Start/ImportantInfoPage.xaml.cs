/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML and built when the page
 * is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Start
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportantInfoPage : ContentPage
    {
        public ImportantInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaves e.Cancel unset, so every navigation continues unchanged.
        /// </summary>
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
        }
    }
}
