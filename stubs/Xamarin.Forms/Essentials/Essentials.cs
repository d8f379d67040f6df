// Stand-in for Xamarin.Essentials: browser/launcher/dialer/mail land on the text screen; device and app info of the phone. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred, External }
    public enum BrowserTitleMode { Default, Show, Hide }
    [Flags] public enum BrowserLaunchFlags { None = 0, LaunchAdjacent = 1, PresentAsPageSheet = 2, PresentAsFormSheet = 4 }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public BrowserLaunchFlags Flags { get; set; }
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), new BrowserLaunchOptions());
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), new BrowserLaunchOptions { LaunchMode = launchMode });
        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, new BrowserLaunchOptions());
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });
        /// <summary>
        /// Nothing opens here: the URI text is written to the text screen and the task reports
        /// true, while Xamarin.Essentials hands the URI to a browser.
        /// </summary>
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            TextScreen.Log("[browser] " + uri?.OriginalString);
            return Task.FromResult(true);
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Only these five scheme prefixes, compared without case, decide whether a URI can open;
        /// Xamarin.Essentials asks the platform instead.
        /// </summary>
        static bool Known(string uri) => new[] { "http:", "https:", "tel:", "mailto:", "sms:" }.Any(s => uri.StartsWith(s, StringComparison.OrdinalIgnoreCase));
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(uri != null && Known(uri));
        public static Task<bool> CanOpenAsync(Uri uri) => CanOpenAsync(uri?.OriginalString);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.OriginalString);
        public static Task OpenAsync(string uri)
        {
            if (uri.StartsWith("tel:", StringComparison.OrdinalIgnoreCase)) TextScreen.Log("[phone] " + uri.Substring(4));
            else if (uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase)) TextScreen.Log("[mail] " + uri.Substring(7));
            else if (Known(uri)) TextScreen.Log("[browser] " + uri);
            else TextScreen.Log("[activity] VIEW " + uri);
            return Task.CompletedTask;
        }
        public static async Task<bool> TryOpenAsync(string uri) { if (!await CanOpenAsync(uri)) return false; await OpenAsync(uri); return true; }
        public static Task<bool> TryOpenAsync(Uri uri) => TryOpenAsync(uri?.OriginalString);
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Logs the number even when it is null or empty, while Xamarin.Essentials opens the dialer
        /// and throws on an empty number.
        /// </summary>
        public static void Open(string number) => TextScreen.Log("[phone] " + number);
    }

    public class EmailMessage
    {
        public EmailMessage() { }
        public EmailMessage(string subject, string body, params string[] to) { Subject = subject; Body = body; To = to?.ToList() ?? new List<string>(); }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<string> Cc { get; set; } = new List<string>();
        public List<string> Bcc { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync() => ComposeAsync(new EmailMessage());
        public static Task ComposeAsync(string subject, string body, params string[] to) => ComposeAsync(new EmailMessage(subject, body, to));
        /// <summary>
        /// Logs only To and Subject; Body, Cc and Bcc are ignored and no composer opens.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            TextScreen.Log("[mail] " + string.Join(",", message?.To ?? new List<string>()) + (string.IsNullOrEmpty(message?.Subject) ? "" : " / " + message.Subject));
            return Task.CompletedTask;
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => UiLoop.IsUiThread;
        public static void BeginInvokeOnMainThread(Action action) { if (IsMainThread) action(); else UiLoop.Post(action); }
        public static Task InvokeOnMainThreadAsync(Action action) => Device.InvokeOnMainThreadAsync(action);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Device.InvokeOnMainThreadAsync(func);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
    }

    public static class VersionTracking
    {
        static List<string> history;
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "FenriNix", "versions.txt");
        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;
        public static bool IsFirstLaunchEver { get; private set; }
        public static bool IsFirstLaunchForCurrentVersion { get; private set; }
        public static string PreviousVersion => history != null && history.Count > 1 ? history[history.Count - 2] : null;
        public static string FirstInstalledVersion => history?.FirstOrDefault() ?? CurrentVersion;
        public static IEnumerable<string> VersionHistory => history ?? new List<string> { CurrentVersion };
        public static bool IsFirstLaunchForVersion(string version) => IsFirstLaunchForCurrentVersion && version == CurrentVersion;

        /// <summary>
        /// Only the first call loads the trail, and it keeps it in a versions.txt file rather than
        /// in Preferences as Xamarin.Essentials does. Before this call, FirstInstalledVersion and
        /// VersionHistory fall back to the current version.
        /// </summary>
        public static void Track()
        {
            if (history != null) return;
            history = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(l => l.Length > 0).ToList() : new List<string>();
            IsFirstLaunchEver = history.Count == 0;
            IsFirstLaunchForCurrentVersion = !history.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion) history.Add(CurrentVersion);
            try { Directory.CreateDirectory(Path.GetDirectoryName(FilePath)); File.WriteAllLines(FilePath, history); } catch { }
        }
    }

    public enum AppTheme { Unspecified, Light, Dark }

    public static class AppInfo
    {
        /// <summary>
        /// These values, and those of DeviceInfo below, are fixed rather than read from the
        /// installed package or the running device.
        /// </summary>
        public static string Name => "Talsario";
        public static string PackageName => "se.talsario.fenrinix";
        public static string VersionString => "1.0.0";
        public static Version Version => new Version(1, 0, 0);
        public static string BuildString => "1";
        public static AppTheme RequestedTheme => AppTheme.Light;
        public static void ShowSettingsUI() => TextScreen.Log("[settings] app settings");
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string n) { name = n; }
        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
        public override string ToString() => name ?? "";
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => new Version(11, 0);
        public static string VersionString => "11";
        public static string Model => "TextPhone";
        public static string Manufacturer => "FenriNix";
        public static string Name => "TextPhone";
        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }
}
