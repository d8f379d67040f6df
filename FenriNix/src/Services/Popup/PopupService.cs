/*
 * Shows action sheets and alerts on the current application's main page. Each method returns the
 * dialog's task, so callers can await the user's choice.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenriNix.Services.Popup
{
    /// <summary>
    /// Implentation of popup service using Xamarin Forms framework
    /// </summary>
    public class PopupService : IPopupService
    {
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            // Runs on the caller's thread, unlike the two alerts below, which are marshalled to
            // the main thread first.
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                Application.Current.MainPage.DisplayAlert(title, message, cancel));
        }

        /// <summary>
        /// The task completes with true when the accept button is pressed and false for cancel.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                Application.Current.MainPage.DisplayAlert(title, message, accept, cancel));
        }

    }
}
