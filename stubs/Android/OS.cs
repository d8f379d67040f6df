// Stand-in for Mono.Android: Android.OS (Bundle, Build), Android.Net.Uri, Android.Manifest, Android.Provider, Android.Runtime, Java.Lang. Not the real SDK.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public ICollection<string> KeySet() => _values.Keys;
    }

    public enum BuildVersionCodes { S = 31, Tiramisu = 33, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            // The device runs Android 14.
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public class Message { }
}

namespace Android.Net
{
    // Parsed the way android.net.Uri does for hierarchical URIs (scheme://host/path?query) and opaque ones (scheme:part).
    public class Uri
    {
        readonly string _text;
        Uri(string text) { _text = text ?? ""; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));

        public string Scheme { get { var i = _text.IndexOf(':'); return i > 0 ? _text.Substring(0, i) : null; } }

        System.Uri Hierarchical => _text.Contains("://") && System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u : null;

        public string Host => Hierarchical?.Host;
        public string Path => Hierarchical?.AbsolutePath;

        public override string ToString() => _text;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Lang
{
    // The base of C# classes that implement Android (Java) interfaces.
    public class Object
    {
    }
}
