/*
 * Shared application start-up: it applies the saved language and theme, registers routes and push
 * deep linking, and shows a loading page first. The main page is then switched through the
 * Enter…Mode methods. Themes are swapped as merged resource dictionaries and reported to the
 * platform service.
 */
using System.Globalization;
using System.Linq;
using FenriNix.Pages;
using FenriNix.Pages.Flights;
using FenriNix.Pages.Onboarding;
using FenriNix.Pages.SalesPoints;
using FenriNix.Pages.Taxi;
using FenriNix.Services;
using FenriNix.Themes;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        readonly PushNotificationManager _pushNotificationManager;

        public App()
        {
            InitializeComponent();

            // The language chosen in the settings, applied before the API is called
            var sl = ServiceLocator.Instance;
            // EnglishSelected is nullable, and null leaves the device language in place. Both the
            // default and the current UI culture are set so later threads use it too; SetLanguage
            // comes afterwards so the API gets the chosen language.
            if (sl.AppSettings.EnglishSelected is bool isEnglish)
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(isEnglish ? "en" : "sv");
            sl.TalsarioApi.SetLanguage(Globalization.Strings.Language);
            sl.CrashHandler.Start();
            VersionTracking.Track();

            // Only an explicit true selects dark; null or false gives the light theme.
            if (sl.AppSettings.DarkThemeSelected == true)
                ActivateDarkTheme();
            else
                ActivateLightTheme();

            Routing.RegisterRoute("Flights/Details", typeof(FlightDetailsPage));
            Routing.RegisterRoute("SalesPoints", typeof(SalesPointsPage));
            Routing.RegisterRoute("SalesPoints/Details", typeof(SalesPointDetailsPage));
            Routing.RegisterRoute("Taxi/Taxi", typeof(TaxiPage));

            _pushNotificationManager = new PushNotificationManager(sl.PushNotificationService, sl.DeepLinkingService);

            EnterLoadingMode();
        }

        public bool IsUsingDarkMode { get; private set; }

        public void EnterLoadingMode() => MainPage = new LoadingPage();

        public void EnterOnboardingMode() => MainPage = new OnboardingPage();

        public async void EnterShellMode()
        {
            MainPage = new MainPageIOS();
            // Deep links are enabled only once the shell page exists to navigate in.
            _pushNotificationManager.EnableDeepLinking();

            // After a crash in the previous run, the feedback page opens modally with fromCrash
            // set.
            if (await ServiceLocator.Instance.CrashHandler.CrashedDuringLastRun())
                await ServiceLocator.Instance.NavigationManager.PushModalAsync(FenriNix.Services.Navigation.KnownPage.ProvideFeedback, new NavigationParameters { { "fromCrash", true } });
        }

        public void ActivateDarkTheme() => SetTheme(new DarkTheme(), true);

        public void ActivateLightTheme() => SetTheme(new LightTheme(), false);

        void SetTheme(ResourceDictionary theme, bool dark)
        {
            var mergedDictionaries = Resources.MergedDictionaries;
            // Any earlier theme dictionary is removed before the new one is added, so only one
            // theme is merged; ToList copies the matches because the collection changes inside the
            // loop.
            foreach (var old in mergedDictionaries.Where(x => x is DarkTheme || x is LightTheme).ToList())
                mergedDictionaries.Remove(old);
            mergedDictionaries.Add(theme);
            IsUsingDarkMode = dark;
            DependencyService.Get<IPlatformService>()?.SetDeviceTheme(dark);
        }

        protected override void OnResume()
        {
            base.OnResume();
            MessagingCenter.Send<string>("App", "AppResumed");
        }
    }
}
