/*
 * Forwards each permission request and check to a platform implementation.
 * RegisterDeviceDependentImpl must run before any other member, because every member dereferences
 * _devService.
 */
using System;

namespace FenriNix.Services.Permission
{
    public sealed class DevicePermissionsService : IDevicePermissionsService
    {
        IDevicePermissionsService _devService;

        /// <summary>
        /// Replaces any earlier implementation. A null argument is accepted here, and later calls
        /// then throw NullReferenceException.
        /// </summary>
        public void RegisterDeviceDependentImpl(IDevicePermissionsService devService)
        {
            _devService = devService;
        }
        #region IDevicePermissionsService

        public void RequestPushNotificationAccess(Action completionCb) => _devService.RequestPushNotificationAccess(completionCb);

        public void RequestLocationTrackingAccess(Action completionCb) => _devService.RequestLocationTrackingAccess(completionCb);

        public bool HasPushNotificationAccess() => _devService.HasPushNotificationAccess();

        public bool HasLocationTrackingAccess() => _devService.HasLocationTrackingAccess();

        #endregion
    }
}
