// Stand-in for Microsoft.AppCenter (+ Crashes, Analytics): crash reports kept in the app-data folder, errors shown on the screen. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }
        /// <summary>
        /// The app secret is ignored and nothing is ever sent; starting only sets Configured and
        /// invokes each service type's non-public static OnStart.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            foreach (var s in services ?? new Type[0]) s.GetMethod("OnStart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.Invoke(null, null);
        }
        public static void Start(params Type[] services) => Start(null, services);
        public static void Configure(string appSecret) { Configured = true; }
        /// <summary>
        /// Enabling or disabling has no effect here and IsEnabledAsync always reports true, unlike
        /// the real SDK.
        /// </summary>
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;
        public static Task<bool> IsEnabledAsync() => Task.FromResult(true);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public string Id { get; set; }
        public DateTimeOffset AppStartTime { get; set; }
        public DateTimeOffset AppErrorTime { get; set; }
        public string StackTrace { get; set; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// The text itself is dropped; only the file name and content type are kept.
        /// </summary>
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { FileName = fileName, ContentType = "text/plain" };
    }

    public class SentErrorReportEventArgs : EventArgs { public ErrorReport Report { get; set; } }
    public class FailedToSendErrorReportEventArgs : EventArgs { public ErrorReport Report { get; set; } public object Exception { get; set; } }
    public class SendingErrorReportEventArgs : EventArgs { public ErrorReport Report { get; set; } }
    public delegate void SentErrorReportEventHandler(object sender, SentErrorReportEventArgs e);
    public delegate void FailedToSendErrorReportEventHandler(object sender, FailedToSendErrorReportEventArgs e);
    public delegate void SendingErrorReportEventHandler(object sender, SendingErrorReportEventArgs e);

    public static class Crashes
    {
        static readonly DateTimeOffset started = DateTimeOffset.Now;
        static bool loaded, enabled = true;
        static ErrorReport last;
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "FenriNix", "appcenter-crash.json");

        public static event SentErrorReportEventHandler SentErrorReport;
        public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport;
        public static event SendingErrorReportEventHandler SendingErrorReport;

        static void OnStart()
        {
            LoadLast();
            AppDomain.CurrentDomain.UnhandledException += (s, e) => { if (e.ExceptionObject is Exception ex) RecordCrash(ex); };
        }

        // The previous run's crash (read once, then the file is removed as the report counts as sent).
        static void LoadLast()
        {
            if (loaded) return;
            loaded = true;
            try
            {
                if (!File.Exists(FilePath)) return;
                last = JsonSerializer.Deserialize<ErrorReport>(File.ReadAllText(FilePath));
                File.Delete(FilePath);
                // The report counts as sent once read; SendingErrorReport and
                // FailedToSendErrorReport are never raised in this stub.
                if (last != null) SentErrorReport?.Invoke(null, new SentErrorReportEventArgs { Report = last });
            }
            catch (Exception e) { Console.Error.WriteLine("[appcenter] " + e.Message); }
        }

        // Called for exceptions nothing caught: kept as this run's crash report for the next start.
        public static void RecordCrash(Exception exception)
        {
            LoadLast();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                var r = new ErrorReport { Id = Guid.NewGuid().ToString(), AppStartTime = started, AppErrorTime = DateTimeOffset.Now, StackTrace = exception.ToString() };
                File.WriteAllText(FilePath, JsonSerializer.Serialize(r));
            }
            catch (Exception e) { Console.Error.WriteLine("[appcenter] " + e.Message); }
        }

        public static Task SetEnabledAsync(bool enabled) { Crashes.enabled = enabled; return Task.CompletedTask; }
        public static Task<bool> IsEnabledAsync() => Task.FromResult(enabled);
        public static Task<bool> HasCrashedInLastSessionAsync() { LoadLast(); return Task.FromResult(last != null); }
        public static Task<ErrorReport> GetLastSessionCrashReportAsync() { LoadLast(); return Task.FromResult(last); }
        public static void GenerateTestCrash() => throw new InvalidOperationException("AppCenter test crash");

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            if (!enabled || exception == null) return;
            // Only a line on the screen is written; properties other than message and all
            // attachments are ignored, and no report is sent.
            TextScreen.Log("[crash] " + exception.GetType().Name + ": " + exception.Message + (properties != null && properties.TryGetValue("message", out var m) ? " (" + m + ")" : ""));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static readonly List<(string name, IDictionary<string, string> properties)> events = new List<(string, IDictionary<string, string>)>();
        public static IReadOnlyList<(string name, IDictionary<string, string> properties)> Events { get { lock (events) return events.ToList(); } }
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { lock (events) events.Add((name, properties)); }
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;
        public static Task<bool> IsEnabledAsync() => Task.FromResult(true);
    }
}
