/*
 * Base view model for pages. It keeps the dispatcher and navigation service that subclasses pass
 * in, exposes bindable busy and back-button flags, and builds commands for appearing,
 * disappearing, closing modals, changing airport and giving feedback. When a page appears, it
 * sends an analytics event with the concrete type name and then calls the overridable OnAppearing
 * hook. Static flags guard the airport-selection and feedback modals, so one guard covers every
 * view model instance. A push is ignored while its flag is set. Only the matching dismiss command
 * clears the flag, or, for feedback on Android, a short delay.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using FenriNix.Pages;
using FenriNix.Services;
using FenriNix.Services.Navigation;

namespace FenriNix.ViewModels
{
    public class TalsarioBaseViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Static, so it is shared by all view model instances. ChangeAirport sets it and only
        /// DismissChangeAirport clears it, so further ChangeAirport calls return early until that
        /// dismiss runs.
        /// </summary>
        private static bool IsChangingAirport;

        private bool _isBusy;
        private bool _showBackButton;
        protected TalsarioBaseViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation)
        {
            Dispatcher = dispatcher;
            Navigation = navigation;

            OnAppearingCommand = new DelegateCommand(_OnAppearing);
            OnDisappearingCommand = new DelegateCommand(_OnDisappearing);

            DismissModalViewCommand = new DelegateCommand(DismissModalView);
            ChangeAirportCommand = new DelegateCommand(ChangeAirport);
            DismissChangeAirportCommand = new DelegateCommand(DismissChangeAirport);
            ProvideFeedbackCommand = new DelegateCommand(ProvideFeedback);
            DismissFeedbackCommand = new DelegateCommand(DismissFeedback);
        }

        public DelegateCommand ChangeAirportCommand { get; set; }
        public DelegateCommand DismissChangeAirportCommand { get; }
        public DelegateCommand DismissModalViewCommand { get; }
        protected IUIDispatcher Dispatcher { get; }
        protected ITalsarioNavigation Navigation { get; }
        public DelegateCommand OnAppearingCommand { get; private set; }
        public DelegateCommand OnDisappearingCommand { get; private set; }
        
        /// <summary>
        /// Need to provide this separately for the ui-component Pancakeview to work
        /// </summary>
        public DelegateCommand ProvideFeedbackCommand { get; }

        public DelegateCommand DismissFeedbackCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool ShowBackButton
        {
            get => _showBackButton;
            set => SetProperty(ref _showBackButton, value);
        }
        
        /// <summary>
        /// True only when every link of the current airport's settings chain is present and user
        /// feedback is enabled; any null along the way yields false. It is computed on each read
        /// and raises no change notification.
        /// </summary>
        public bool ShowFeedback => ViewModelLocator.Instance.CurrentAirportViewModel?.MobileSettings?.MobileFeatures?.UserFeedbackEnabled == true;

        private void _OnAppearing()
        {
            // GetType() gives the runtime subclass, so the event records a name such as
            // "MainPageViewModel" rather than the base class name.
            ServiceLocator.Instance.AppAnalyticsService.SendEvent("view_model", "type", GetType().Name);
            OnAppearing();
        }

        private void _OnDisappearing()
        {
            OnDisappearing();
        }

        public virtual void OnAppearing() { }

        public virtual void OnDisappearing() { }

        /// <summary>
        /// async void, so the command returns before the pop has finished.
        /// </summary>
        protected async void DismissModalView()
        {
            await Navigation.PopModalAsync();
        }

        protected void ChangeAirport()
        {
            if (IsChangingAirport) return;
            IsChangingAirport = true;
            // The flag is set before the push starts and the push is not awaited, so a second tap
            // during the transition returns early at the check above.
            Navigation.PushModalAsync(KnownPage.SelectAirport);
        }

        protected void DismissChangeAirport()
        {
            // Pops only while an airport change is in progress, so a dismiss without a matching
            // ChangeAirport does not pop some other modal.
            if (!IsChangingAirport) return;
            IsChangingAirport = false;
            Navigation.PopModalAsync();
        }

        // We don't want to be able to be able to navigate to the same page in this case twice, which can happen on Android (and only there)
        private static bool _isAboutToShowFeedback;

        protected void ProvideFeedback()
        {
            if (_isAboutToShowFeedback) return;
            _isAboutToShowFeedback = true;
            Navigation.PushModalAsync(KnownPage.ProvideFeedback);

            // On other platforms the flag stays set until DismissFeedback runs. On Android it is
            // cleared 100 ms later on a continuation, whether or not the page has been dismissed.
            if (Device.RuntimePlatform == Device.Android)
            {
                // On android we can't use a lock.
                Task.Delay(100).ContinueWith(t =>
                {
                    _isAboutToShowFeedback = false;
                });
            }
        }

        protected void DismissFeedback()
        {
            _isAboutToShowFeedback = false;
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter can write Set(ref
        /// _field, value) to raise PropertyChanged for itself. It returns false when the value is
        /// unchanged.
        /// </summary>
        protected bool Set<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => SetProperty(ref storage, value, propertyName);

        /// <summary>
        /// Prism navigation hooks, left empty for subclasses to override.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
    }
}
