/*
 * Drives a feedback page where the user picks a happy or sad face, optionally types text, and
 * submits it to the web API. When navigated to with a fromCrash parameter, it fetches the last
 * crash report and attaches that report's id and time to the submission. SubmitFeedbackCommand
 * starts an asynchronous send that lowers SendFeedbackButtonEnabled and raises IsBusy until the
 * API answers or fails. It then shows a generic error alert or, on success, calls DismissFeedback.
 * The face choice, text and crash fields are plain state read at send time, so they count only if
 * set before submitting.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Popup;
using FenriNix.Shims;
using FenriNix.WebApi;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.Feedback
{
    public class ProvideFeedbackPageViewModel : TalsarioBaseViewModel
    {
        private readonly ITalsarioApi _api;
        private readonly IPopupService _popupService;
        private readonly IDeviceInfoShim _deviceInfo;

        /// <summary>
        /// Set only by the face commands and starts false, so a submission made without tapping a
        /// face is sent as negative feedback.
        /// </summary>
        private bool _isHappyFeedback;
        private string _additionalFeedback;

        /// <summary>
        /// Starts true and is false only while a send is in flight, letting the view disable the
        /// submit button during that time.
        /// </summary>
        private bool _sendFeedbackButtonEnabled = true;

        public ProvideFeedbackPageViewModel(
            IUIDispatcher dispatcher, 
            ITalsarioNavigation navigation, 
            ITalsarioApi api,
            IPopupService popupService,
            IDeviceInfoShim deviceInfo = null)
        : base(dispatcher, navigation)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _popupService = popupService ?? throw new ArgumentNullException(nameof(popupService));
            // Device info is optional so a substitute can be injected; otherwise the platform shim
            // supplies version and platform.
            _deviceInfo = deviceInfo ?? new DeviceInfoShim();

            HappyFaceCommand = new DelegateCommand(HappyFaceClicked);
            SadFaceCommand = new DelegateCommand(SadFaceClicked);
            SubmitFeedbackCommand = new DelegateCommand(SubmitFeedback);
        }

        public DelegateCommand HappyFaceCommand { get; }
        public DelegateCommand SadFaceCommand { get; }
        public DelegateCommand SubmitFeedbackCommand { get; }

        /// <summary>
        /// Set by the view and called with false once a crash report has loaded; a null hook is
        /// skipped.
        /// </summary>
        public Action<bool> ClickSmily { get; set; }

        /// <summary>
        /// Both stay at their defaults (null and DateTime.MinValue) unless a crash report was
        /// loaded, and are sent as they are either way.
        /// </summary>
        public string CrashId { get; set; }
        public DateTime CrashDate { get; set; }

        public bool SendFeedbackButtonEnabled
        {
            get => _sendFeedbackButtonEnabled;
            set => SetProperty(ref _sendFeedbackButtonEnabled, value);
        }

        public bool IsHappyFeedback
        {
            get => _isHappyFeedback;
            set => SetProperty(ref _isHappyFeedback, value);
        }

        public string AdditionalFeedback
        {
            get => _additionalFeedback;
            set => SetProperty(ref _additionalFeedback, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only the presence of the key matters; its value is never read.
            var fromCrash = parameters.ContainsKey("fromCrash");

            if (fromCrash)
            {
                var lastCrashTask = ServiceLocator.Instance.CrashHandler.LastCrash();

                // The continuation runs off the UI thread, so the result is marshalled to the main
                // thread before any properties change.
                lastCrashTask.ContinueWith(task =>
                {
                    Dispatcher.InvokeOnMainThread(() => LastCrashReportLoaded(task.Result));
                });
            }
        }

        private void LastCrashReportLoaded(ErrorReport report)
        {
            // No recorded crash leaves the crash fields unset and the hook uncalled.
            if (report == null)
                return;

            CrashId = report.Id;
            CrashDate = report.AppErrorTime.DateTime;
            ClickSmily?.Invoke(false);
        }

        private void SadFaceClicked()
        {
            IsHappyFeedback = false;
        }

        private void HappyFaceClicked()
        {
            IsHappyFeedback = true;
        }

        /// <summary>
        /// The send task is started but not awaited, so the command returns at once and all
        /// outcomes are handled inside SendFeedback.
        /// </summary>
        private void SubmitFeedback()
        {
            SendFeedback();
        }

        private async Task SendFeedback()
        {
            // Button and busy flag are set before the request and restored in finally, whether the
            // call succeeds, returns an unusable reply or throws.
            SendFeedbackButtonEnabled = false;

            IsBusy = true;

            try
            {
                // Feedback text is trimmed while a null text stays null, and the airport code is
                // read from the shared current-airport view model at send time.
                var result = await _api.SubmitUserFeedback(new UserFeedbackModel
                {
                    IsPositiveFeedback = IsHappyFeedback,
                    AdditionalFeedback = AdditionalFeedback?.Trim(),
                    Language = Strings.Language,
                    CurrentAirportIata = ViewModelLocator.Instance.CurrentAirportViewModel.IATA,
                    PlatformVersion = _deviceInfo.Version,
                    Platform = _deviceInfo.Platform,
                    CrashId = CrashId,
                    CrashDate = CrashDate,
                });

                // A reply counts as success only with a non-empty ReportId; a null reply or empty
                // id shows the same generic alert as an exception.
                if (result == null || string.IsNullOrEmpty(result.ReportId))
                {
                    ShowUserError();
                    return;
                }

                DismissFeedback();
            }
            catch (Exception error)
            {
                // Exceptions go to the crash handler first and are then shown to the user as the
                // generic retry alert.
                ServiceLocator.Instance.CrashHandler.ReportError("Failed sending user feedback", error);
                ShowUserError();
            }
            finally
            {
                SendFeedbackButtonEnabled = true;
                IsBusy = false;
            }
        }

        private void ShowUserError()
        {
            _popupService.DisplayAlert(Strings.Error, Strings.AnErrorHasOccurredPleaseTryAgain, Strings.Ok);
        }
    }
}
