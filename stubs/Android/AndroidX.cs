// Stand-in for AndroidX (AppCompat, Core): AppCompatActivity, night mode, notification builder, runtime permission requests. Not the real library.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }

    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        static int _mode = ModeNightFollowSystem;

        public static int DefaultNightMode
        {
            get => _mode;
            // Setting a new mode only logs it in this stub; AppCompat also applies the mode to the
            // running activities, which recreates them.
            set
            {
                if (_mode == value) return;
                _mode = value;
                Xamarin.Forms.TextScreen.Log("[settings] night mode " + (value == ModeNightYes ? "yes" : value == ModeNightNo ? "no" : "follow system"));
            }
        }
    }
}

namespace AndroidX.Core.App
{
    public class NotificationManagerCompat
    {
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public bool AreNotificationsEnabled() => ((NotificationManager)Application.Context.GetSystemService(Context.NotificationService)).AreNotificationsEnabled();
    }

    public class NotificationCompat
    {
        public const int BadgeIconSmall = 1;

        public class Builder
        {
            readonly Notification _n = new Notification();
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            /// <summary>
            /// The badge icon type, like the number and small icon below, is dropped in this stub,
            /// while AndroidX keeps it on the notification.
            /// </summary>
            public Builder SetBadgeIconType(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetNumber(int number) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetExtras(Bundle extras) { _n.Extras = extras; return this; }
            /// <summary>
            /// Each call returns the same Notification, so later setter calls change notifications
            /// already built; AndroidX builds a new one per call.
            /// </summary>
            public Notification Build() => _n;
        }
    }

    // Shows Android's permission dialog (Allow / Deny) for each permission group not yet granted, then reports to the activity.
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Xamarin.Forms.UiLoop.Post(async () =>
            {
                foreach (var group in permissions.GroupBy(Group))
                {
                    if (group.All(DeviceState.IsGranted))
                        continue;
                    bool allow;
                    if (group.Any(p => DeviceState.Denials(p) >= 2))
                        allow = false; // denied twice: Android no longer asks
                    else
                        allow = await Xamarin.Forms.TextScreen.ShowDialog(Question(group.Key), "", "Allow", "Deny") == "Allow";
                    foreach (var p in group)
                        DeviceState.Answer(p, allow);
                }
                var results = permissions.Select(p => DeviceState.IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }

        static string Group(string permission) =>
            permission == Android.Manifest.Permission.AccessFineLocation || permission == Android.Manifest.Permission.AccessCoarseLocation ? "location" :
            permission == Android.Manifest.Permission.PostNotifications ? "notifications" : permission;

        static string Question(string group) =>
            group == "location" ? $"Allow {DeviceState.AppLabel} to access this device's location?" :
            group == "notifications" ? $"Allow {DeviceState.AppLabel} to send you notifications?" :
            $"Allow {DeviceState.AppLabel} to use {group}?";
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            DeviceState.IsGranted(permission) ? Permission.Granted : Permission.Denied;
    }
}
