/*
 * Loads the LightTheme XAML into this resource dictionary through LoadFromXaml.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace FenriNix.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
         private void InitializeComponent()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(LightTheme));
		}
	}
}
