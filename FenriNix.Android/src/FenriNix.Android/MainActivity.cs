/*
 * Android entry activity: it starts Xamarin.Forms and the shared settings, plugs the Android
 * service implementations into ServiceLocator, loads the Forms App and turns intents into push
 * data for the shared push service. OnCreate handles the intent that launched the activity. With
 * SingleTop, later intents reach this same instance through OnNewIntent while it is on top.
 * Permission answers from the system are passed back to the permissions service created here.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using FenriNix.Droid.Services;
using FenriNix.Pages.Onboarding;
using FenriNix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FenriNix.Droid
{
    /// <summary>
    /// The listed configuration changes are handled by the running activity instead of recreating
    /// it, so rotating or resizing does not restart the Forms app; the filter lets talsario: links
    /// open this activity.
    /// </summary>
    [Activity(Label = "Talsario", Icon = "@drawable/talsario_icon_flake", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "talsario")]
    public class MainActivity : FormsAppCompatActivity
    {
        public const int INTENT_PUSH_NOTIFICATION = 1001;
        public const string CHANNEL_ID = "se.talsario.arlanda.channel";

        AndroidDevicePermissionsService _permissions;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Only the first creation makes the settings object; its constructor stores itself in
            // AndroidSettings.Instance, which the push service reads.
            if (AndroidSettings.Instance == null)
                new AndroidSettings(this);

            // The device implementations are registered before LoadApplication because App's
            // constructor already takes services from ServiceLocator.
            var services = ServiceLocator.Instance;
            _permissions = new AndroidDevicePermissionsService(this);
            services.AppAnalyticsService.RegisterDeviceDependentImpl(new AndroidAppAnalyticsService(this));
            services.DevicePermissionsService.RegisterDeviceDependentImpl(_permissions);
            services.LocationService.RegisterDeviceDependentImpl(new AndroidLocationService(this, _permissions));
            services.PushNotificationService.RegisterDeviceDependentImpl(new AndroidPushNotificationService());

            // The onboarding page asks for a portrait lock, or its release, through these
            // messages.
            MessagingCenter.Subscribe<OnboardingPage>(this, "lockToPortrait", sender => RequestedOrientation = ScreenOrientation.Portrait);
            MessagingCenter.Subscribe<OnboardingPage>(this, "noOrientationLock", sender => RequestedOrientation = ScreenOrientation.Unspecified);

            LoadApplication(new App());

            // true marks the launch intent; OnNewIntent passes false for intents that reach an app
            // that is already running.
            HandleIntent(Intent, true);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent, false);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // _permissions is still null if a result arrives before OnCreate has set it.
            _permissions?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // A tapped notification (action "push", set up by FcmService) or a talsario:// link (VIEW) carries the URL to open.
        void HandleIntent(Intent intent, bool fromFinishedLaunching)
        {
            if (intent == null || (intent.Action != "push" && intent.Action != Intent.ActionView))
                return;

            var url = intent.GetStringExtra("appUrl") ?? intent.DataString;
            if (string.IsNullOrWhiteSpace(url))
                return;

            // The appUrl extra wins over the intent's data. A value starting with talsario: (any
            // case) becomes AppUrl, and anything else, such as a web address, becomes ExternalUrl,
            // so exactly one of the two is set.
            var isAppUrl = url.StartsWith("talsario:", StringComparison.OrdinalIgnoreCase);
            var pushData = new IncomingPushData
            {
                AppUrl = isAppUrl ? url : null,
                ExternalUrl = isAppUrl ? null : url,
                Title = intent.GetStringExtra("title"),
                Body = intent.GetStringExtra("body"),
                Urgent = intent.GetStringExtra("urgent"),
            };

            ServiceLocator.Instance.PushNotificationService.ProcessNotification(pushData, fromFinishedLaunching);
        }
    }
}
