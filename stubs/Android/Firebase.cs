// Stand-in for Firebase (Xamarin.Firebase.Messaging / Analytics): messaging service, remote message, topic subscriptions, analytics events. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        internal RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }

    // Topic subscriptions of this device (kept by Firebase's servers, so they outlive the app process).
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        static string File_ => Path.Combine(Android.App.DeviceState.DataDir, "android", "fcm-topics.txt");

        internal static HashSet<string> Topics() =>
            File.Exists(File_) ? new HashSet<string>(File.ReadAllLines(File_).Where(l => l.Length > 0)) : new HashSet<string>();

        static void Save(HashSet<string> topics)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File_));
            File.WriteAllLines(File_, topics.OrderBy(t => t));
        }

        public void SubscribeToTopic(string topic)
        {
            var t = Topics();
            if (t.Add(topic)) Save(t);
        }

        public void UnsubscribeFromTopic(string topic)
        {
            var t = Topics();
            if (t.Remove(topic)) Save(t);
        }
    }
}

namespace Firebase.Analytics
{
    // Events are kept in a log on the device (analytics.log in the app's data folder), not shown on the screen.
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void LogEvent(string name, Bundle parameters)
        {
            var line = name + (parameters == null ? "" : " " + string.Join(" ", parameters.KeySet().Select(k => k + "=" + parameters.GetString(k))));
            var dir = Path.Combine(Android.App.DeviceState.DataDir, "android");
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "analytics.log"), line + Environment.NewLine);
        }
    }
}
