/*
 * Navigation keyed by the KnownPage enum: modal push and pop, stack push and pop, GoToAsync, and
 * popping to root, each awaitable and each animated unless told otherwise.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace FenriNix.Services.Navigation
{
    public interface ITalsarioNavigation
    {
        Task PopToRoot();

        Task PushModalAsync(KnownPage page, bool animate = true);

        Task PushModalAsync(KnownPage page, INavigationParameters queryParams, bool animate = true);

        Task PopModalAsync(bool animated = true);

        Task GoToAsync(KnownPage page, bool animate = true);

        /// <summary>
        /// GoToAsync takes plain string query pairs, while PushModalAsync and PushAsync take Prism
        /// INavigationParameters.
        /// </summary>
        Task GoToAsync(KnownPage page, IDictionary<string, string> queryParams, bool animate = true);

        Task PushAsync(KnownPage page, INavigationParameters queryParams = null, bool animate = true);

        Task<Page> PopAsync(bool animate = true);
    }
}
