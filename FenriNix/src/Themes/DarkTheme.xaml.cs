/*
 * Backs a build-time-compiled XAML resource dictionary; its constructor loads the markup-defined
 * entries.
 */
using Xamarin.Forms.Xaml;

namespace FenriNix.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : Xamarin.Forms.ResourceDictionary
    {
        public DarkTheme()
        {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
