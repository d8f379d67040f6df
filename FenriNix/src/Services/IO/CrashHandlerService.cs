/*
 * Wraps the App Center crash and analytics SDK behind ICrashHandlerService. Start configures the
 * SDK and subscribes to its report events, and the other methods pass straight through to the
 * static Crashes API. Error reports get extra properties before they are handed to the SDK. Any
 * exception thrown while reporting is swallowed, so reporting never disrupts the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace FenriNix.Services.IO
{
    public class CrashHandlerService : ICrashHandlerService
    {
        public void Start()
        {
            // Start must run before the other methods so that the Crashes and Analytics modules
            // are active.
            AppCenter.Start("ios=<ios-app-secret>;android=<android-app-secret>", typeof(Crashes), typeof(Analytics));
            Crashes.FailedToSendErrorReport += OnFailedToSendErrorReport;
            Crashes.SentErrorReport += OnErrorReportSent;
        }

        public Task Enable(bool enabled = true)
        {
            return Crashes.SetEnabledAsync(enabled);
        }

        public void GenerateTestCrash()
        {
        }

        public Task<ErrorReport> LastCrash()
        {
            return Crashes.GetLastSessionCrashReportAsync();
        }

        public void ReportError(Exception exception)
        {
            try
            {
                // Device time is stamped in UTC with the invariant culture, giving a fixed
                // "yyyy-MM-dd HH:mm:ss" string whatever the device locale is.
                Dictionary<string, string> properties = new Dictionary<string, string> {
                    { "deviceTimeUtc", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
                };

                Crashes.TrackError(exception, properties);
            }catch(Exception)
            {
                // Ignore error
            }
        }

        public void ReportError(string message, Exception exception)
        {
            try
            {
                // Works like the single-argument overload but also attaches the caller's message
                // as the "message" property.
                Dictionary<string, string> properties = new Dictionary<string, string> {
                    { "message", message },
                    { "deviceTimeUtc", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
                };

                Crashes.TrackError(exception, properties);
            }
            catch (Exception)
            {
                // Ignore error
            }
        }

        public Task<bool> CrashedDuringLastRun()
        {
            return Crashes.HasCrashedInLastSessionAsync();
        }

        private void OnErrorReportSent(object sender, SentErrorReportEventArgs e)
        {
        }

        private void OnFailedToSendErrorReport(object sender, FailedToSendErrorReportEventArgs e)
        {
        }
    }
}
