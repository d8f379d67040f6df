// Stand-in for the Android device: the activity stack, runtime permissions and system services, and DeviceHost, the entry the host program uses. Not the real OS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms;

namespace Android.App
{
    // What the phone keeps: granted permissions (a file in the app's data folder, so they survive a restart) and services.
    internal static class DeviceState
    {
        static Dictionary<string, int> _permissions; // 1 granted, -n denied n times
        static readonly NotificationManager Notifications = new NotificationManager();
        static readonly Android.Locations.LocationManager Locations = new Android.Locations.LocationManager();

        // The app's data folder (created if missing: without it .NET returns "" and files would land in the working directory).
        internal static string DataDir => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        static string PermissionsFile => Path.Combine(DataDir, "android", "permissions.json");

        internal static object SystemService(string name) => name switch
        {
            Context.NotificationService => Notifications,
            Context.LocationService => Locations,
            _ => null,
        };

        static Dictionary<string, int> Permissions =>
            _permissions ??= File.Exists(PermissionsFile) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(PermissionsFile)) : new Dictionary<string, int>();

        // Normal (install-time) permissions are always granted; dangerous ones only after the user allowed them.
        static bool IsRuntime(string permission) =>
            permission == Android.Manifest.Permission.AccessCoarseLocation || permission == Android.Manifest.Permission.AccessFineLocation ||
            permission == Android.Manifest.Permission.PostNotifications;

        /// <summary>
        /// Only these three permissions need the user's answer; any other counts as granted even if
        /// the manifest lacks it, where Android denies undeclared permissions.
        /// </summary>
        internal static bool IsGranted(string permission) =>
            !IsRuntime(permission) || Permissions.TryGetValue(permission, out var v) && v > 0;

        internal static int Denials(string permission) =>
            Permissions.TryGetValue(permission, out var v) && v < 0 ? -v : 0;

        internal static void Answer(string permission, bool granted)
        {
            Permissions[permission] = granted ? 1 : -(Denials(permission) + 1);
            Directory.CreateDirectory(Path.GetDirectoryName(PermissionsFile));
            File.WriteAllText(PermissionsFile, JsonSerializer.Serialize(Permissions));
        }

        // The installed app: the loaded assemblies built against Mono.Android.
        internal static IEnumerable<Assembly> AppAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android"));

        internal static IEnumerable<Type> AppTypes() =>
            AppAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            });

        internal static string AppLabel =>
            AppTypes().Select(t => t.GetCustomAttribute<ActivityAttribute>()).FirstOrDefault(a => a != null && a.MainLauncher)?.Label ?? "App";
    }

    // The system side of startActivity: explicit intents start (or reuse) an activity of the app, implicit ones go to
    // the app's matching intent filter or, outside the app, are recorded on the screen.
    internal static class ActivityManager
    {
        static readonly List<Activity> Stack = new List<Activity>();

        internal static Activity Top => Stack.LastOrDefault();

        internal static void Start(Context from, Intent intent) => UiLoop.Post(() => Deliver(intent));

        internal static void Deliver(Intent intent)
        {
            var type = intent.ComponentType ?? Resolve(intent);
            if (type == null)
            {
                var scheme = intent.Data?.Scheme;
                if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
                    TextScreen.Log("[browser] " + intent.DataString);
                else
                    TextScreen.Log("[activity] " + string.Join(" ", new[] { intent.Action, intent.DataString }.Where(s => !string.IsNullOrEmpty(s))));
                return;
            }

            var attr = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var top = Top;
            var existing = Stack.LastOrDefault(a => a.GetType() == type);
            // A ClearTop intent reuses the existing activity through OnNewIntent even in standard
            // launch mode, where Android destroys and recreates it unless SingleTop is also set;
            // SingleInstance is treated like SingleTask, without a task of its own.
            var reuse = existing != null && (
                existing == top && (attr.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0) ||
                attr.LaunchMode >= LaunchMode.SingleTask || (intent.Flags & ActivityFlags.ClearTop) != 0);
            if (reuse)
            {
                foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList())
                    Destroy(above);
                if (existing.IsResumed) Pause(existing);
                existing.OnNewIntent(intent);
                Resume(existing);
                return;
            }

            if (top != null) Pause(top);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Stack.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            Resume(activity);
            if (top != null)
            {
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory ?? false)
                    Destroy(top);
                else
                    top.OnStop();
            }
        }

        /// <summary>
        /// Categories are ignored and the first matching activity wins; Android requires an
        /// implicit intent's filter to list CategoryDefault and lets the user choose among several
        /// matches.
        /// </summary>
        static Type Resolve(Intent intent) =>
            DeviceState.AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) &&
                t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action) &&
                    (f.DataScheme == null ? intent.Data == null : f.DataScheme == intent.Data?.Scheme)));

        internal static void Pause(Activity a)
        {
            if (!a.IsResumed) return;
            a.IsResumed = false;
            a.OnPause();
        }

        internal static void Resume(Activity a)
        {
            a.IsResumed = true;
            a.OnResume();
        }

        static void Destroy(Activity a)
        {
            a.IsFinishing = true;
            Pause(a);
            a.OnStop();
            a.OnDestroy();
            Stack.Remove(a);
        }

        internal static void Finish(Activity a) => UiLoop.Post(() =>
        {
            if (!Stack.Contains(a)) return;
            var wasTop = a == Top;
            Destroy(a);
            if (wasTop && Top != null)
            {
                Top.OnStart();
                Resume(Top);
            }
        });

        // The app goes to the background and comes back.
        internal static void Background()
        {
            var top = Top;
            if (top == null) return;
            // Returning from the background calls OnStart and OnResume without the onRestart that
            // Android calls first, since this Activity has no such method.
            Pause(top);
            top.OnStop();
            top.OnStart();
            Resume(top);
        }
    }

    // The device stand-in's entry for the host program.
    public static class DeviceHost
    {
        static Firebase.Messaging.FirebaseMessagingService _fcm;

        // Starts the app the way the launcher does: the activity marked [Activity(MainLauncher = true)].
        public static void Launch() => UiLoop.Post(() =>
        {
            if (ActivityManager.Top != null)
            {
                ActivityManager.Background();
                return;
            }
            var launcher = DeviceState.AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) &&
                (t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher ?? false));
            if (launcher == null)
                throw new InvalidOperationException("No activity with [Activity(MainLauncher = true)] in the loaded assemblies.");
            var intent = new Intent { Action = Intent.ActionMain, ComponentType = launcher };
            intent.AddFlags(ActivityFlags.NewTask);
            ActivityManager.Deliver(intent);
        });

        // A Firebase Cloud Messaging data message arrives.
        public static void Push(IDictionary<string, string> data) => UiLoop.Post(() =>
            Messaging()?.OnMessageReceived(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>(data))));

        // Firebase hands the app a new registration token.
        public static void NewToken(string token) => UiLoop.Post(() => Messaging()?.OnNewToken(token));

        // The user opens a link (e.g. talsario://flight/...) from another app: a VIEW intent.
        public static void OpenUrl(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            intent.AddFlags(ActivityFlags.NewTask);
            ActivityManager.Start(Application.Context, intent);
        }

        // The user leaves the app (home button) and returns to it.
        public static void Resume() => UiLoop.Post(ActivityManager.Background);

        static Firebase.Messaging.FirebaseMessagingService Messaging()
        {
            if (_fcm != null) return _fcm;
            var type = DeviceState.AppTypes().FirstOrDefault(t => !t.IsAbstract && typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) &&
                t != typeof(Firebase.Messaging.FirebaseMessagingService));
            if (type == null)
            {
                TextScreen.Log("[push] dropped: the app has no FirebaseMessagingService");
                return null;
            }
            _fcm = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
            _fcm.OnCreate();
            return _fcm;
        }
    }
}

namespace Android.Locations
{
    public class Location
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
    }

    // The GPS and the network position: the fix comes from FENRINIX_LOCATION=lat,lon; unset means no fix.
    public class LocationManager
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        readonly List<ILocationListener> _listeners = new List<ILocationListener>();

        /// <summary>
        /// Every provider reports enabled here, whatever the device settings would say on Android.
        /// </summary>
        public bool IsProviderEnabled(string provider) => true;

        // A requested fix arrives on the main thread, as long as the listener is registered.
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            // Only the one current fix is posted; minTimeMs and minDistanceM are ignored and no
            // further updates follow, unlike Android, which keeps reporting position changes.
            var fix = GetLastKnownLocation(provider);
            _listeners.Add(listener);
            if (fix != null)
                UiLoop.Post(() => { if (_listeners.Contains(listener)) listener.OnLocationChanged(fix); });
        }

        public void RemoveUpdates(ILocationListener listener) => _listeners.Remove(listener);

        public Location GetLastKnownLocation(string provider)
        {
            // A missing permission throws UnauthorizedAccessException in this stub, where Android
            // throws SecurityException; GPS needs fine location, while network accepts either.
            if (!Android.App.DeviceState.IsGranted(Android.Manifest.Permission.AccessFineLocation) &&
                (provider == GpsProvider || !Android.App.DeviceState.IsGranted(Android.Manifest.Permission.AccessCoarseLocation)))
                throw new UnauthorizedAccessException("SecurityException: the " + provider + " provider needs ACCESS_FINE_LOCATION" + (provider == GpsProvider ? "" : " or ACCESS_COARSE_LOCATION"));
            // The fix is read from the environment on each call rather than from a cached last
            // position.
            var parts = (Environment.GetEnvironmentVariable("FENRINIX_LOCATION") ?? "").Split(',');
            if (parts.Length != 2 ||
                !double.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lat) ||
                !double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lon))
                return null;
            return new Location(provider) { Latitude = lat, Longitude = lon };
        }
    }
}
