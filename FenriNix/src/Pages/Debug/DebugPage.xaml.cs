/*
 * Xamarin.Forms page code-behind whose constructor loads its build-compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Debug
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("Pages/Debug/DebugPage.xaml")]
	public partial class DebugPage : ContentPage
	{
		public DebugPage()
		{
			InitializeComponent();
		}
	}
}
