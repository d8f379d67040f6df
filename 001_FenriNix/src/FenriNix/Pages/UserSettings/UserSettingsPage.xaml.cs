using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.UserSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSettingsPage
    {
        public UserSettingsPage()
        {
            InitializeComponent();
        }
    }
}
