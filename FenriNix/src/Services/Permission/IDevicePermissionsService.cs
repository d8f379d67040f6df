/*
 * Requests push and location access with completion callbacks and checks current access; another
 * implementation is passed in through RegisterDeviceDependentImpl.
 */
using System;

namespace FenriNix.Services.Permission
{
    public interface IDevicePermissionsService
    {
        void RegisterDeviceDependentImpl(IDevicePermissionsService devService);
        void RequestPushNotificationAccess(Action completionCb);
        void RequestLocationTrackingAccess(Action completionCb);
        bool HasPushNotificationAccess();
        bool HasLocationTrackingAccess();
    }
}
