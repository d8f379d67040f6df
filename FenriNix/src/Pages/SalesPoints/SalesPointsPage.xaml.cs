/*
 * Code-behind for a XAML page that clears list selection after each tap and toggles the Shell
 * flyout when the burger menu is tapped, except on iOS.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.SalesPoints
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPointsPage : ContentPage
    {
        public SalesPointsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resetting SelectedItem removes the row's selection highlight after every tap.
        /// </summary>
        void SP_ListView_ItemTapped(object sender, EventArgs e) => ((ListView)sender).SelectedItem = null;

        void OnBurgerMenuTapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return;
            // If the main page is not a Shell, the tap does nothing.
            var shell = Application.Current.MainPage as Shell;
            if (shell == null)
                return;
            shell.FlyoutIsPresented = !shell.FlyoutIsPresented;
        }
    }
}
