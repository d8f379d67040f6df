/*
 * Forwards the shared analytics calls to Firebase Analytics: every overload ends in LogEvent, with
 * any parameters copied into an Android Bundle as strings.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Firebase.Analytics;
using FenriNix.Services;

namespace FenriNix.Droid.Services
{
    // Sends the app's analytics events to Firebase Analytics.
    public class AndroidAppAnalyticsService : IAppAnalyticsService
    {
        readonly FirebaseAnalytics _analytics;

        public AndroidAppAnalyticsService(Context context)
        {
            _analytics = FirebaseAnalytics.GetInstance(context);
        }

        /// <summary>
        /// This object is itself the device implementation, so registering another one on it is
        /// refused.
        /// </summary>
        public void RegisterDeviceDependentImpl(IAppAnalyticsService native)
        {
            throw new NotSupportedException("This is the device dependent implementation.");
        }

        public void SendEvent(string eventId)
        {
            _analytics.LogEvent(eventId, null);
        }

        public void SendEvent(string eventId, string paramName, string value)
        {
            // The single pair becomes a one-entry dictionary, e.g. ("screen", "flights") gives a
            // bundle holding screen = flights.
            SendEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            var bundle = new Bundle();
            // Null parameters log the event with an empty bundle rather than failing.
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                    bundle.PutString(parameter.Key, parameter.Value);
            }
            _analytics.LogEvent(eventId, bundle);
        }
    }
}
