/*
 * Shows action sheets and alerts awaitably; the action sheet returns the chosen button text, and
 * the two-button alert returns a bool.
 */
using System.Threading.Tasks;

namespace FenriNix.Services.Popup
{
    public interface IPopupService
    {
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);

        Task DisplayAlert(string title, string message, string cancel);

        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }
}
