/*
 * Asks Android for location and notification permissions and calls the caller back once the system
 * dialog is answered. Request stores the callback under a request code and shows the dialog;
 * MainActivity hands the result to OnRequestPermissionsResult, which runs and removes the
 * callbacks for that code. Callbacks run whether or not the permission was granted, so callers
 * have to check the Has methods afterwards. When access already exists, the callback runs at once.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using FenriNix.Services.Permission;

namespace FenriNix.Droid.Services
{
    // Runtime permissions: asks the user through Android's permission dialog; MainActivity hands the answer back.
    public class AndroidDevicePermissionsService : IDevicePermissionsService
    {
        /// <summary>
        /// Request codes that key the pending callbacks and come back in
        /// OnRequestPermissionsResult.
        /// </summary>
        public const int RequestLocationCode = 1101;
        public const int RequestNotificationsCode = 1102;

        static readonly string[] LocationPermissions = { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };

        readonly Activity _activity;
        /// <summary>
        /// Pending callbacks per request code; one code holds a combined delegate when several
        /// callers wait on it.
        /// </summary>
        readonly Dictionary<int, Action> _pending = new Dictionary<int, Action>();

        public AndroidDevicePermissionsService(Activity activity)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
        }

        public void RegisterDeviceDependentImpl(IDevicePermissionsService devService)
        {
            throw new NotSupportedException("This is the device dependent implementation.");
        }

        public void RequestPushNotificationAccess(Action completionCb)
        {
            // Before Android 13 notifications need no runtime permission.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu || HasPushNotificationAccess())
            {
                completionCb?.Invoke();
                return;
            }
            Request(RequestNotificationsCode, new[] { Manifest.Permission.PostNotifications }, completionCb);
        }

        public void RequestLocationTrackingAccess(Action completionCb)
        {
            if (HasLocationTrackingAccess())
            {
                completionCb?.Invoke();
                return;
            }
            Request(RequestLocationCode, LocationPermissions, completionCb);
        }

        public bool HasPushNotificationAccess()
        {
            return NotificationManagerCompat.From(_activity).AreNotificationsEnabled();
        }

        public bool HasLocationTrackingAccess()
        {
            // Either fine or coarse location counts as access.
            foreach (var permission in LocationPermissions)
            {
                if (ContextCompat.CheckSelfPermission(_activity, permission) == Permission.Granted)
                    return true;
            }
            return false;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (_pending.TryGetValue(requestCode, out var completionCb))
            {
                _pending.Remove(requestCode);
                completionCb?.Invoke();
            }
        }

        void Request(int requestCode, string[] permissions, Action completionCb)
        {
            // A second request with the same code before the answer arrives adds its callback:
            // earlier + completionCb chains both (null + cb is just cb), so both run once when the
            // single answer comes.
            _pending.TryGetValue(requestCode, out var earlier);
            _pending[requestCode] = earlier + completionCb;
            ActivityCompat.RequestPermissions(_activity, permissions, requestCode);
        }
    }
}
