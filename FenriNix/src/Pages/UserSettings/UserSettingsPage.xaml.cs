/*
 * Code-behind for a XAML page that passes hardware back button presses to the OnBackTapped command
 * of its bound UserSettingsViewModel.
 */
using FenriNix.ViewModels;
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

        protected override bool OnBackButtonPressed()
        {
            ((UserSettingsViewModel)BindingContext).OnBackTapped.Execute();
            // Returning true marks the press as handled, so the page is not popped by default.
            return true;
        }
    }
}
