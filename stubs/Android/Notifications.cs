// Stand-in for Mono.Android: Android.App notifications and PendingIntent. A notification shows as a tappable line on the text screen; its tap sends the PendingIntent. Not the real SDK.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum NotificationImportance { Default = 3, High = 4 }
    public enum NotificationVisibility { Private = 0, Public = 1 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, Immutable = 0x04000000 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public class Notification
    {
        internal string ChannelId, Title, Text;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;
        internal Bundle Extras;
    }

    public class PendingIntent
    {
        readonly Intent _intent;
        readonly PendingIntentFlags _flags;
        bool _sent;

        PendingIntent(Intent intent, PendingIntentFlags flags) { _intent = intent; _flags = flags; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Only the Immutable flag passes this check, as this enum has no Mutable member;
            // Android also accepts FLAG_MUTABLE.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S && (flags & PendingIntentFlags.Immutable) == 0)
                throw new ArgumentException("Targeting S+ requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            return new PendingIntent(intent, flags);
        }

        public void Send()
        {
            // A repeated send of a OneShot intent silently does nothing here, whereas Android
            // cancels such an intent after its first send and throws
            // PendingIntent.CanceledException on the next.
            if (_sent && (_flags & PendingIntentFlags.OneShot) != 0)
                return;
            _sent = true;
            _intent.AddFlags(ActivityFlags.NewTask);
            ActivityManager.Start(Application.Context, _intent);
        }
    }

    public class NotificationManager
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;

        public bool AreNotificationsEnabled() => DeviceState.IsGranted(Android.Manifest.Permission.PostNotifications);

        public void Notify(int id, Notification notification)
        {
            var line = notification.Title + " / " + notification.Text;
            if (!AreNotificationsEnabled())
                Xamarin.Forms.TextScreen.Log("[notification blocked: not allowed] " + line);
            else if (!_channels.ContainsKey(notification.ChannelId ?? ""))
                Xamarin.Forms.TextScreen.Log("[notification blocked: no channel " + notification.ChannelId + "] " + line);
            else
                Xamarin.Forms.TextScreen.Notify(line, () => notification.ContentIntent?.Send());
        }
    }
}
