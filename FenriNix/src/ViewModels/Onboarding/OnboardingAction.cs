/*
 * Names onboarding steps: welcome, push notification, geolocation and all done.
 */
namespace FenriNix.ViewModels.Onboarding
{
    public enum OnboardingAction
    {
        Welcome,
        PushNotification,
        Geolocation,
        AllDone
    }
}
