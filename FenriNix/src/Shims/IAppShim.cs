/*
 * Switches the app between onboarding, loading and main shell modes.
 */
namespace FenriNix.Shims
{
	public interface IAppShim
	{
		void EnterOnboardingMode();
		void EnterLoadingMode();
		void EnterShellMode();
	}
}
