/*
 * Persists user settings as strings in the Xamarin.Forms Application.Properties dictionary, with
 * each property name used as its key. Reads go through a typed GetValue overload that converts the
 * stored string and falls back to a default when the value is missing, empty or unparsable. Writes
 * go through a SetValue overload that formats the value with invariant culture, stores it as a
 * string and starts a save.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenriNix.Services.Settings
{
    /// <summary>
    /// Implentation of app settings using Xamarin forms to persist. (So no real encryption)
    /// </summary>
    public class AppSettings : IAppSettings
    {
        private readonly Application _app;

        public AppSettings()
        {
            // Captures Application.Current once. A later change of the current application isn't
            // seen by this instance.
            _app = Xamarin.Forms.Application.Current;
        }

        public bool OnboardingCompleted
        {
            get => GetValue(nameof(OnboardingCompleted), false);
            set => SetValue(nameof(OnboardingCompleted), value);
        }

        public bool HasShoweHelpOnFlightList
        {
            get => GetValue(nameof(HasShoweHelpOnFlightList), false);
            set => SetValue(nameof(HasShoweHelpOnFlightList), value);
        }

        public bool HasShoweHelpOnFlightDetails
        {
            get => GetValue(nameof(HasShoweHelpOnFlightDetails), false);
            set => SetValue(nameof(HasShoweHelpOnFlightDetails), value);
        }
        public string DeviceId
        {
            get => GetValue(nameof(DeviceId), "");
            set => SetValue(nameof(DeviceId), value);
        }

        public string SelectedAirport
        {
            get => GetValue(nameof(SelectedAirport), "");
            set => SetValue(nameof(SelectedAirport), value);
        }

        public string LastStockholmAirport
        {
            get => GetValue(nameof(LastStockholmAirport), "");
            set => SetValue(nameof(LastStockholmAirport), value);
        }

        public bool ImportantInfoNotifications
        {
            get => GetValue(nameof(ImportantInfoNotifications), false);
            set => SetValue(nameof(ImportantInfoNotifications), value);
        }

        public bool FlightNotifications
        {
            get => GetValue(nameof(FlightNotifications), true);
            set => SetValue(nameof(FlightNotifications), value);
        }

        public bool? DarkThemeSelected
        {
            // Reads null when nothing is stored, which represents no choice made yet.
            get => GetValue(nameof(DarkThemeSelected), default(bool?));
            set => SetValue(nameof(DarkThemeSelected), value);
        }

        public bool? EnglishSelected
        {
            get => GetValue(nameof(EnglishSelected), default(bool?));
            set => SetValue(nameof(EnglishSelected), value);
        }

        public string DefaultAirportIcao
        {
            get => GetValue(nameof(DefaultAirportIcao), default(string));
            set => SetValue(nameof(DefaultAirportIcao), value);
        }

        public bool AcceptSurveys
        {
            get => GetValue(nameof(AcceptSurveys), true);
            set => SetValue(nameof(AcceptSurveys), value);
        }

        // --------------------------

        public string GetValue(string key, string defaultValue)
        {
            try
            {
                // A non-string value under the key makes the cast throw, and the catch below turns
                // that into the default.
                return _app.Properties.ContainsKey(key) ? (string)_app.Properties[key] : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public int GetValue(string key, int defaultValue)
        {
            try
            {
                var v = GetValue(key, "");
                // Invariant culture matches how SetValue writes numbers, so "1234" round-trips the
                // same under any device locale.
                return string.IsNullOrEmpty(v) ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public long GetValue(string key, long defaultValue)
        {
            try
            {
                var v = GetValue(key, "");
                return string.IsNullOrEmpty(v) ? defaultValue : long.Parse(v, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public bool GetValue(string key, bool defaultValue)
        {
            try
            {
                var v = GetValue(key, "");
                // bool.Parse accepts the "True" and "False" that SetValue writes, ignoring case.
                // Text such as "yes" throws and yields the default.
                return string.IsNullOrEmpty(v) ? defaultValue : bool.Parse(v);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }


        public bool? GetValue(string key, bool? defaultValue)
        {
            try
            {
                var v = GetValue(key, "");
                // An empty or missing value yields null, not defaultValue. Example: stored ""
                // gives null, while stored "maybe" throws and gives defaultValue.
                return string.IsNullOrEmpty(v) ? (bool?)null : bool.Parse(v);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public void SetValue(string key, string value)
        {
            _app.Properties[key] = value;
            // The save isn't awaited, so SetValue returns before the write completes and doesn't
            // observe save failures.
            _app.SavePropertiesAsync();
        }
        public void SetValue(string key, int value)
        {
            SetValue(key, value.ToString(CultureInfo.InvariantCulture));
        }
        public void SetValue(string key, long value)
        {
            SetValue(key, value.ToString(CultureInfo.InvariantCulture));
        }
        public void SetValue(string key, bool value)
        {
            SetValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetValue(string key, bool? value)
        {
            // Null is stored as an empty string, which the bool? reader turns back into null.
            if (value != null)
                SetValue(key, value.Value.ToString(CultureInfo.InvariantCulture));
            else
                SetValue(key, "");
        }
    }
}
