/*
 * Platform hooks for the device theme, notification and location status, and opening settings.
 */
namespace FenriNix.Services
{
    public interface IPlatformService
    {
        void SetDeviceTheme(bool userDarkTheme);
        bool GetNotificationStatus();
        bool GetLocationStatus();
        void OpenSettings();
    }
}
