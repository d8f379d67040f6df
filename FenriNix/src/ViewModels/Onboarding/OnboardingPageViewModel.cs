/*
 * Runs a stepped onboarding flow from one button command. Each tap reads _currentStepIndex as an
 * OnboardingAction, does that step's work and usually advances the index. The location step is the
 * exception: it advances only when the permission service calls back, and IsBusy stays set until
 * then. The last step marks onboarding as completed in settings, records that the tutorial
 * finished and puts the app shim into loading mode. A separate command opens a terms page chosen
 * by the current language, and every appearance records that the tutorial began.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Permission;
using FenriNix.Services.Settings;
using FenriNix.Shims;

namespace FenriNix.ViewModels.Onboarding
{
    public class OnboardingPageViewModel : TalsarioBaseViewModel
    {
        private readonly IAppSettings _appSettings;
        private readonly IDevicePermissionsService _permissionsService;

        private readonly IAnalyticsRecorder _analyticsRecorder;
        private readonly IAppShim _appShim;

        public OnboardingPageViewModel(
            IUIDispatcher dispatcher,
            ITalsarioNavigation navigation,
            IAppSettings appSettings,
            IDevicePermissionsService permissionsService,
            IAnalyticsRecorder analyticsRecorder,
            IAppShim appShim = null
        )
            : base(dispatcher, navigation)
        {
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _permissionsService = permissionsService ?? throw new ArgumentNullException(nameof(permissionsService));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
            // When no shim is passed in, a new AppShim is created, so callers may leave this
            // parameter out.
            _appShim = appShim ?? new AppShim();

            _currentStepIndex = 0;
            _urlHandlingShim = new UrlHandlingShim();

            StepButtonCommand = new DelegateCommand(StepButtonClicked);
            DisclaimerLinkCommand = new DelegateCommand(OpenDisclaimer);
        }

        public DelegateCommand StepButtonCommand { get; }

        public DelegateCommand DisclaimerLinkCommand { get; }

        public override void OnAppearing()
        {
            _analyticsRecorder.BeginsTutorial("app_onboarding");
        }

        void StepButtonClicked()
        {
            // The index is cast straight to the enum, so the step order is the enum's numeric
            // order. Any index beyond the named cases reaches default and enters the app.
            OnboardingAction onboardingAction = (OnboardingAction)_currentStepIndex;
            switch (onboardingAction)
            {
                case OnboardingAction.Welcome:
                    break;
                case OnboardingAction.Geolocation:
                    RequestGeolocationAccess();
                    // Returns without incrementing here, because the permission callback in
                    // RequestGeolocationAccess advances the index after the user answers.
                    return;
                case OnboardingAction.PushNotification:
                    // The callback is empty, so the index advances at once without waiting for the
                    // user's answer.
                    RequestPushNotification();
                    break;
                case OnboardingAction.AllDone:
                default:
                    // The index still increments after this, so a further tap lands in default
                    // again and repeats GoToApplication.
                    GoToApplication();
                    break;
            }
            _currentStepIndex++;
        }

        void OpenDisclaimer()
        {
            // Only the language code "sv" selects the Swedish page; every other language gets the
            // English one. The returned task is not awaited.
            if (Strings.Language == "sv")
                _urlHandlingShim.OpenUrlAsync("https://www.airport-operator.example/sv/villkor-for-appen?appcontext=1");
            else
                _urlHandlingShim.OpenUrlAsync("https://www.airport-operator.example/en/terms-for-the-app?appcontext=1");
        }


        void RequestGeolocationAccess()
        {
            IsBusy = true;
            // Clears the busy state and moves to the next step only once the service reports that
            // the request has finished.
            _permissionsService.RequestLocationTrackingAccess(() => {
                IsBusy = false;
                _currentStepIndex++;
            });
        }

        void RequestPushNotification()
        {
            _permissionsService.RequestPushNotificationAccess(() => { });
        }


        void GoToApplication()
        {
            // Sets the completed flag before the shim switches to loading mode.
            _appSettings.OnboardingCompleted = true;
            _analyticsRecorder.CompletesTutorial("app_onboarding");
            _appShim.EnterLoadingMode();
        }

        private int _currentStepIndex;
        private readonly IUrlHandlingShim _urlHandlingShim;
    }
}
