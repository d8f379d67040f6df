/*
 * Maps the shared push interface onto Firebase Cloud Messaging topics. Subscribed topics are
 * remembered in AndroidSettings.Tags so that UnregisterAllNotifications can undo them. The device
 * token is kept in AndroidSettings.Token and copied to AppSettings.DeviceId. Failures are
 * collected in ErrorList instead of being thrown, and ProcessNotification raises
 * NotificationReceived for the data MainActivity builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Messaging;
using FenriNix.Services;

namespace FenriNix.Droid.Services
{
    // Push on Android: Firebase Cloud Messaging. Tags become FCM topics; a tapped notification comes back
    // through MainActivity as IncomingPushData.
    public class AndroidPushNotificationService : IPushNotificationService
    {
        public event EventHandler<IncomingPushEventArgs> NotificationReceived;

        /// <summary>
        /// Texts of caught exceptions, each prefixed with the name of the failing method.
        /// </summary>
        public IList<string> ErrorList { get; } = new List<string>();

        public void RegisterForRemoteNotifications()
        {
            // Firebase registers by itself and hands the token to FcmService.OnNewToken; pass on one we already have.
            var token = AndroidSettings.Instance?.Token;
            if (!string.IsNullOrEmpty(token))
                ServiceLocator.Instance.AppSettings.DeviceId = token;
        }

        public Task<bool> RegisterForNotifications(List<string> tags)
        {
            try
            {
                // Example: stored A,B and tags B, C and a blank give subscriptions to B and C and
                // a stored A,B,C; blanks are skipped and known tags are not added twice.
                var subscribed = AndroidSettings.Instance.Tags;
                foreach (var tag in tags.Where(t => !string.IsNullOrWhiteSpace(t)))
                {
                    FirebaseMessaging.Instance.SubscribeToTopic(tag);
                    if (!subscribed.Contains(tag))
                        subscribed.Add(tag);
                }
                // Written only after the whole loop; if a subscribe throws, the stored list stays
                // as it was and false is returned.
                AndroidSettings.Instance.Tags = subscribed;
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                ErrorList.Add($"RegisterForNotifications: {ex.Message}");
                return Task.FromResult(false);
            }
        }

        public Task UnregisterAllNotifications()
        {
            try
            {
                foreach (var tag in AndroidSettings.Instance.Tags)
                    FirebaseMessaging.Instance.UnsubscribeFromTopic(tag);
                // Cleared only after every unsubscribe call has returned; on an exception the old
                // list is kept.
                AndroidSettings.Instance.Tags = new List<string>();
            }
            catch (Exception ex)
            {
                ErrorList.Add($"UnregisterAllNotifications: {ex.Message}");
            }
            return Task.CompletedTask;
        }

        public void RegisterWithAzure(object deviceTokenOrContext)
        {
            // Only a non-empty string token is stored; any other value is ignored.
            if (deviceTokenOrContext is string token && !string.IsNullOrEmpty(token))
            {
                AndroidSettings.Instance.Token = token;
                ServiceLocator.Instance.AppSettings.DeviceId = token;
            }
        }

        public void ProcessNotification(IncomingPushData pushData, bool fromFinishedLaunching)
        {
            if (pushData == null)
                return;
            NotificationReceived?.Invoke(this, new IncomingPushEventArgs(pushData));
        }

        public void RegisterDeviceDependentImpl(IPushNotificationService service)
        {
            throw new NotSupportedException("This is the device dependent implementation.");
        }
    }
}
