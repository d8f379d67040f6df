/*
 * Receives Firebase push messages and turns them into system notifications. OnCreate makes sure
 * the shared Android settings exist. OnNewToken stores each new token there, and also in the app
 * settings as the device id. OnMessageReceived announces that a push arrived, then builds an Alert
 * in one of three ways: from a JSON "alert" payload with flat-key overrides, from a "pinch" type
 * payload, or from a fallback. SendNotification then posts a notification that opens MainActivity
 * with the alert's app URL as its data.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using Newtonsoft.Json;
using FenriNix.Services;
using Xamarin.Forms;

namespace FenriNix.Droid.Services
{
    /// <summary>
    /// The intent filter on the messaging event is how Firebase delivers messages and token updates
    /// to this service.
    /// </summary>
    [Service(Name = "se.talsario.droid.services.FcmService")]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FcmService : FirebaseMessagingService
    {
        // Static, so it is shared across service instances. It is assigned in OnCreate, which the
        // platform runs before the token and message callbacks.
        private static AndroidSettings _androidSettings;

        public override void OnCreate()
        {
            base.OnCreate();

            if (AndroidSettings.Instance == null)
            {
                new AndroidSettings(this);
            }

            _androidSettings = AndroidSettings.Instance;
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            _androidSettings.Token = token;
            // The push token also serves as the device id in the shared app settings.
            ServiceLocator.Instance.AppSettings.DeviceId = token;
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // Subscribers are told a push arrived before the payload is parsed, so they hear
                // about it even if parsing fails.
                MessagingCenter.Send<string>("PushService", "NotificationRecieved");

                if (message.Data != null && message.Data.ContainsKey("alert"))
                {
                    // Retrieve the Alert part
                    Alert alert = null;
                    // Bad JSON is swallowed here so that the fallback alert below is used instead
                    // of the outer error handler.
                    try { alert = JsonConvert.DeserializeObject<Alert>(message.Data["alert"]); } catch (JsonException) { }
                    if (alert == null)
                    {
                        // Failed to parse data, return default alert, as debug message
                        alert = new Alert()
                        {
                            Title = "Failed to parse Alert object",
                            Body = "Bad JSON in push payload",
                            Appurl = "talsario://start"
                        };
                    }

                    // Flat data keys override the parsed JSON fields. "url" is applied after
                    // "appurl", so "url" wins when both are present.
                    if (message.Data.ContainsKey("appurl"))
                        alert.Appurl = message.Data["appurl"];
                    if (message.Data.ContainsKey("title"))
                        alert.Title = message.Data["title"];
                    if (message.Data.ContainsKey("body"))
                        alert.Body = message.Data["body"];
                    if (message.Data.ContainsKey("urgent"))
                        alert.Urgent = message.Data["urgent"];
                    if (message.Data.ContainsKey("badge"))
                        alert.Badge = message.Data["badge"];
                    if (message.Data.ContainsKey("sound"))
                        alert.Sound = message.Data["sound"];
                    if (message.Data.ContainsKey("url"))
                        alert.Appurl = message.Data["url"];

                    SendNotification(alert);
                }

                else if (message.Data != null && message.Data.ContainsKey("type") && message.Data["type"] == "pinch")
                {
                    // Pinch messages set only the URL and the title; every other field stays an
                    // empty string.
                    Alert alert = new Alert();

                    if (message.Data.ContainsKey("url"))
                        alert.Appurl = message.Data["url"];
                    if (message.Data.ContainsKey("title"))
                        alert.Title = message.Data["title"];

                    SendNotification(alert);
                }

                else
                {
                    SendNotification(new Alert()
                    {
                        Title = "Failed to parse push payload",
                        Body = "Bad JSON Format. Missing Data object",
                        Appurl = "talsario://start"
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from posting the notification, is reported instead
                // of escaping the service.
                ServiceLocator.Instance.CrashHandler.ReportError("FcmService::OnMessageReceived()", ex);
            }
        }

        void SendNotification(Alert data)
        {
            NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
            
            if (notificationManager == null)
                return;

            // Creating a channel whose id already exists does not add a duplicate, so this is safe
            // to repeat for every notification.
            NotificationChannel channel = new NotificationChannel(MainActivity.CHANNEL_ID, "Flight update", NotificationImportance.High);
            channel.LockscreenVisibility = NotificationVisibility.Public;
            notificationManager.CreateNotificationChannel(channel);
            
            // These extras are attached to the notification itself, not to the launch intent.
            Bundle valuesForActivity = new Bundle();
            valuesForActivity.PutString("appUrl", data.Appurl);
            
            // The app URL becomes the intent's data URI, so MainActivity can read it from the
            // intent the notification opens.
            var intent = new Intent("push", Android.Net.Uri.Parse(data.Appurl), this, typeof(MainActivity));

            // From Android 12 (API S), a PendingIntent must declare its mutability. OneShot lets
            // it fire only once.
            var intentFlags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.OneShot : PendingIntentFlags.OneShot;
            
            // All pushes share one request code, but intents with different data URIs still
            // produce separate pending intents.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.INTENT_PUSH_NOTIFICATION, intent, intentFlags);
            
            var notification = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                .SetContentIntent(pendingIntent)
                .SetBadgeIconType(NotificationCompat.BadgeIconSmall)
                .SetAutoCancel(true)
                .SetContentTitle(data.Title)
                .SetNumber(0)
                .SetSmallIcon(Resource.Drawable.Icon)
                .SetExtras(valuesForActivity)
                .SetContentText(data.Body)
                .Build();

            // The notification id is the URL's hash, so a later push with the same URL replaces
            // the notification already shown.
            notificationManager.Notify(data.Appurl.GetHashCode(), notification);
        }
    }

    public class CustomPushData
    {
        public Alert Alert { get; set; }
    }

    /// <summary>
    /// Empty-string defaults keep the fields non-null when a payload omits them.
    /// </summary>
    public class Alert
    {
        public string Title { get; set; } = "";
        public string Body { get; set; } = "";
        public string Badge { get; set; } = "";
        public string Sound { get; set; } = "";
        public string Appurl { get; set; } = "";
        public string Urgent { get; set; } = "";
    }
}
