// Stand-in for Mono.Android: Android.Content (Context, Intent, shared preferences) and Android.Content.PM/Res, Android.Util. Not the real SDK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x04000000, SingleTop = 0x20000000 }

    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        public virtual object GetSystemService(string name) => DeviceState.SystemService(name);

        /// <summary>
        /// There is no check of the NewTask flag here; Android throws when an intent without it is
        /// started from a context that is not an activity.
        /// </summary>
        public virtual void StartActivity(Intent intent) => ActivityManager.Start(this, intent);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent() { }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) { Action = action; Data = uri; ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public ActivityFlags Flags { get; set; }
        /// <summary>
        /// Extras is the intent's own bundle, so changing it changes the intent; Android's
        /// getExtras returns a copy.
        /// </summary>
        public Bundle Extras { get; private set; }
        public Type ComponentType { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { (Extras ??= new Bundle()).PutString(name, value); return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
        bool Commit();
    }

    // Kept as JSON in the app's data folder (shared_prefs/<name>.json), as Android keeps an XML file per name.
    internal sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, string> _values;
        readonly Dictionary<string, string> _pending = new Dictionary<string, string>();

        SharedPreferences(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        internal static SharedPreferences Open(string name)
        {
            lock (Open_)
            {
                if (!Open_.TryGetValue(name, out var prefs))
                    Open_[name] = prefs = new SharedPreferences(Path.Combine(DeviceState.DataDir, "shared_prefs", name + ".json"));
                return prefs;
            }
        }

        public string GetString(string key, string defValue) { lock (_values) return _values.TryGetValue(key, out var v) ? v : defValue; }
        /// <summary>
        /// Every Edit returns this same object, so edits made through all editors share one pending
        /// set; Android hands out a new editor each time.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { lock (_values) _pending[key] = value; return this; }
        /// <summary>
        /// Apply writes the file at once, just like Commit; Android's apply writes to disk in the
        /// background.
        /// </summary>
        public void Apply() => Commit();

        public bool Commit()
        {
            lock (_values)
            {
                foreach (var kv in _pending)
                    if (kv.Value == null) _values.Remove(kv.Key); else _values[kv.Key] = kv.Value;
                _pending.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                File.WriteAllText(_file, JsonSerializer.Serialize(_values));
            }
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }
}

namespace Android.Content.Res
{
    // A phone of 1080 x 2400 px at 420 dpi.
    public class Resources
    {
        public static Resources System { get; } = new Resources();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 2.625f, WidthPixels = 1080, HeightPixels = 2400 };
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}
