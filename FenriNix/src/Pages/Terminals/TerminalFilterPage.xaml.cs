/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Terminals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TerminalFilterPage : ContentPage
    {
        public TerminalFilterPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
