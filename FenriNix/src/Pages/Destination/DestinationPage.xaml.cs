/*
 * Xamarin.Forms page code-behind that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Destination
{
	[XamlFilePath("Pages/Destination/DestinationPage.xaml")]
	public partial class DestinationPage : ContentPage
	{
		public DestinationPage()
		{
			// Named elements from the XAML stay null until this runs.
			InitializeComponent();
		}
	}
}
