using System;
using FenriNix.Services;
using Xamarin.Forms;

namespace FenriNix
{
    public class PushNotificationManager
    {
        /// <summary>
        /// Static, so every instance shares one lock.
        /// </summary>
        static readonly object DeepLinkStateSyncObject = new object();

        readonly IPushNotificationService _pushService;
        readonly IDeepLinkingService _deepLinkingService;

        IncomingPushData _pendingPushData;
        bool _canDeepLink;

        public PushNotificationManager(IPushNotificationService pushService, IDeepLinkingService deepLinkingService)
        {
            _pushService = pushService ?? throw new ArgumentNullException(nameof(pushService));
            _deepLinkingService = deepLinkingService ?? throw new ArgumentNullException(nameof(deepLinkingService));

            _pushService.NotificationReceived += OnPushNotification;
        }

        /// <summary>
        /// Call once the app can navigate; this replays at most one held notification.
        /// </summary>
        public void EnableDeepLinking()
        {
            lock (DeepLinkStateSyncObject)
            {
                _canDeepLink = true;

                // if we have any push notifications that were received while the app was not in the forground
                // we can now receive them and navigate to the correct link.
                if (_pendingPushData != null)
                {
                    // Runs while holding the lock; Monitor locks are reentrant, so the handler's
                    // nested lock does not deadlock, and _canDeepLink is already true, so it
                    // navigates.
                    OnPushNotification(this, new IncomingPushEventArgs(_pendingPushData));
                    _pendingPushData = null;
                }
            }
        }

        void OnPushNotification(object sender, IncomingPushEventArgs e)
        {
            lock(DeepLinkStateSyncObject)
            {
                // if our app is not in foreground, we will process it when in foreground
                if (!_canDeepLink)
                {
                    // Only the latest push is kept; an earlier pending one is overwritten.
                    _pendingPushData = e.PushData;
                    return;
                }
            }

            // Deep link to our own app and intent contents
            if (!string.IsNullOrWhiteSpace(e.PushData.AppUrl))
                Device.InvokeOnMainThreadAsync(() => _deepLinkingService.NavigateTo(e.PushData.AppUrl));

            // Deep link to an external URL
            if (!string.IsNullOrWhiteSpace(e.PushData.ExternalUrl))
                Device.InvokeOnMainThreadAsync(() => _deepLinkingService.NavigateTo(e.PushData.ExternalUrl));
        }
    }
}
