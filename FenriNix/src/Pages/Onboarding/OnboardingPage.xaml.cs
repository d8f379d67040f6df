/*
 * Runs a four-step onboarding screen inside a scroll view that advances only through step buttons.
 * A click disables the buttons, advances _currentStep, animates the scroll to the next step, and
 * re-enables that step's button once the animation completes. While _allowScroll is false, any
 * scroll snaps back to the current step. The view model's step command runs on every click,
 * including clicks past the last step.
 */
using FenriNix.ViewModels.Onboarding;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage : ContentPage
    {
        private readonly OnboardingPageViewModel _vm;

        private readonly List<StackLayout> _allSteps;
        private readonly List<Button> _allStepButtons;

        private int _currentStep = 0;
        /// <summary>
        /// True only during the animated scroll between steps, so OnScrolled does not snap against
        /// the animation.
        /// </summary>
        private bool _allowScroll = false;

        public OnboardingPage()
        {
            InitializeComponent();

            _allSteps = new List<StackLayout>();
            _allSteps.AddRange(new StackLayout[] { StepOne, StepTwo, StepThree, StepFour });

            _allStepButtons = new List<Button>();
            _allStepButtons.AddRange(new Button[] { StepOneButton, StepTwoButton, StepThreeButton, StepFourButton });

            Scroller.Scrolled += OnScrolled;

            _vm = BindingContext as OnboardingPageViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Send(this, "lockToPortrait");
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Send(this, "noOrientationLock");

            base.OnDisappearing();
        }

        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            if (!_allowScroll)
            {
                // Clamps the index: after a click on the last step, _currentStep is 4 with four
                // steps, so this snaps to index 3.
                if (_currentStep < 0) _currentStep = 0;
                if (_currentStep >= _allSteps.Count) _currentStep = _allSteps.Count - 1;
                Scroller.ScrollToAsync(_allSteps[_currentStep], ScrollToPosition.Start, false);
            }
        }

        private void OnStepButtonClicked(object sender, System.EventArgs e)
        {
            DisableAllButtons();

            _allowScroll = false;
            _currentStep++;

            if (_currentStep < _allSteps.Count)
            {
                _allowScroll = true;
                Scroller.ScrollToAsync(_allSteps[_currentStep], ScrollToPosition.Center, true).ContinueWith((t) =>
                {
                    // The continuation runs on the thread pool, so the button change is sent back
                    // to the main thread.
                    Dispatcher.BeginInvokeOnMainThread(EnterNewStep);
                }, TaskScheduler.Default);

                _vm.StepButtonCommand.Execute();
            }
            else
            {
                _vm.StepButtonCommand.Execute();
            }
        }

        private void EnterNewStep()
        {
            _allowScroll = false;
            _allStepButtons[_currentStep].IsEnabled = true;
        }

        private void DisableAllButtons()
        {
            foreach (var button in _allStepButtons)
            {
                // The fourth button is never disabled here, so the final step stays clickable.
                if (button.Id != StepFourButton.Id)
                    button.IsEnabled = false;
            }
        }
    }
}
