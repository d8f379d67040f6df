/*
 * App settings: typed properties for onboarding, device id, selected and default airports,
 * notification switches, theme, language and help-shown flags, plus key-based getters and setters
 * for string, int, long and bool values.
 */
namespace FenriNix.Services.Settings
{
    public interface IAppSettings
    {
        bool OnboardingCompleted { get; set; }
        string DeviceId { get; set; }
        string SelectedAirport { get; set; }
        string LastStockholmAirport { get; set; }
        bool ImportantInfoNotifications { get; set; }
        bool FlightNotifications { get; set; }
        /// <summary>
        /// Nullable, so null can mark that no explicit choice was made, apart from true or false.
        /// </summary>
        bool? DarkThemeSelected { get; set; }
        bool? EnglishSelected { get; set; }
        string DefaultAirportIcao { get; set; }
        bool HasShoweHelpOnFlightList { get; set; }
        bool HasShoweHelpOnFlightDetails { get; set; }

        string GetValue(string key, string defaultValue = null);
        int GetValue(string key, int defaultValue = 0);
        long GetValue(string key, long defaultValue = 0L);
        /// <summary>
        /// Unlike the other overloads, the bool fallback has no default, so a bool read must pass
        /// it explicitly.
        /// </summary>
        bool GetValue(string key, bool defaultValue);

        void SetValue(string key, string value);
        void SetValue(string key, int value);
        void SetValue(string key, long value);
        void SetValue(string key, bool value);
    }
}
