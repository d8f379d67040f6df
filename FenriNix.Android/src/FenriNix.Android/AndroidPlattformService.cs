/*
 * Applies the user's theme choice as the app-wide night mode, reports whether notifications and
 * the coarse location permission are enabled, and opens the system's app details settings screen.
 * Each member works through the application context, and none keeps state between calls.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using FenriNix.Services;

namespace FenriNix.Droid
{
    public class AndroidPlattformService : IPlatformService
    {
        public void SetDeviceTheme(bool userDarkTheme)
        {
            // Setting DefaultNightMode affects every AppCompat activity, so the theme follows the
            // whole app rather than one screen.
            switch (userDarkTheme)
            {
                case true:
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                    break;
                case false:
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                    break;
            }
        }

        public bool GetNotificationStatus()
        {
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            return notificationManager.AreNotificationsEnabled();
        }

        public void OpenSettings()
        {
            Intent intent = new Intent();

            intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");

            // NewTask is required because the activity is started from the application context,
            // not from an activity.
            intent.AddFlags(ActivityFlags.NewTask);

            var appPackageName = "se.talsario.arlanda";

            // A URI with the "package" scheme tells the settings screen which app's details page
            // to show.
            Android.Net.Uri uri = Android.Net.Uri.FromParts("package", appPackageName, null);

            intent.SetData(uri);

            Android.App.Application.Context.StartActivity(intent);
        }

        public bool GetLocationStatus()
        {
            // Returns true only while the coarse location permission is currently granted to the
            // app.
            if (ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.AccessCoarseLocation) == global::Android.Content.PM.Permission.Granted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
