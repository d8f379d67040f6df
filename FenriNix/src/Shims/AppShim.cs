/*
 * Lets services switch the app between loading, onboarding and shell modes without referring to
 * Xamarin.Forms. Each method casts the running Application to FenriNix.App and calls the matching
 * method, so it relies on that cast succeeding.
 */
using Xamarin.Forms;

namespace FenriNix.Shims
{
    public sealed class AppShim : FenriNix.Shims.IAppShim
    {
        void FenriNix.Shims.IAppShim.EnterLoadingMode()
        {
            FenriNix.App app = Xamarin.Forms.Application.Current as FenriNix.App;
            app.EnterLoadingMode();
        }

        void FenriNix.Shims.IAppShim.EnterOnboardingMode()
        {
            FenriNix.App app = Xamarin.Forms.Application.Current as FenriNix.App;
            app.EnterOnboardingMode();
        }

        void FenriNix.Shims.IAppShim.EnterShellMode()
        {
            FenriNix.App app = Xamarin.Forms.Application.Current as FenriNix.App;
            app.EnterShellMode();
        }
    }
}
