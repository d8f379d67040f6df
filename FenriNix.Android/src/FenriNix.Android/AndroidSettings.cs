using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace FenriNix.Droid
{
    // Settings of the Android head, kept in the app's shared preferences.
    public class AndroidSettings
    {
        /// <summary>
        /// Name of the preferences file. Renaming it leaves the stored token and tags behind.
        /// </summary>
        const string PreferencesName = "se.talsario.arlanda.settings";

        readonly ISharedPreferences _preferences;

        public static AndroidSettings Instance { get; private set; }

        public AndroidSettings(Context context)
        {
            _preferences = context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
            // The last instance constructed wins. MainActivity and FcmService each construct one
            // only while Instance is null.
            Instance = this;
        }

        // The Firebase registration token.
        public string Token
        {
            get => _preferences.GetString(nameof(Token), null);
            set => _preferences.Edit().PutString(nameof(Token), value).Apply();
        }

        // The push topics (flight and important-info tags) this device is subscribed to.
        public IList<string> Tags
        {
            // Stored as one comma-joined string, so a tag containing a comma comes back split. A
            // missing value gives an empty list. Each read returns a new list, so changes last
            // only through the setter.
            get => (_preferences.GetString(nameof(Tags), null) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
            set => _preferences.Edit().PutString(nameof(Tags), string.Join(",", value ?? new List<string>())).Apply();
        }
    }
}
