/*
 * Pulses a circle on this loading page until the view model calls the exit animation handed to it,
 * which stops the pulse and grows the circle while the label fades.
 */
using System;
using System.Threading.Tasks;
using FenriNix.ViewModels.Loading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        private Task _pulseAnimationTask;
        /// <summary>
        /// Cleared only by the exit; the loop checks it after each step.
        /// </summary>
        private bool _pulsate = true;

        public LoadingPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = BindingContext as LoadingPageViewModel;
            // Gives the view model the exit animation to run when it chooses.
            vm.AnimateLeaveScreen = AnimateLeaveScreen;
            StartAnimating();
        }

        private async Task AnimateLeaveScreen()
        {
            _pulsate = false;
            // Lets the running step finish so the loop sees the cleared flag before exit scaling
            // starts.
            await _pulseAnimationTask.ConfigureAwait(false);
            _pulseAnimationTask = CircleFrame.ScaleTo(1, 350);
            var fadeTask = LoadingLabel.FadeTo(0, 200);
            var lblScaleTask = LoadingLabel.ScaleTo(0.1, 200);
            var scaleTask = CircleFrame.ScaleTo(10, 325);
            await Task.WhenAll(_pulseAnimationTask, fadeTask, lblScaleTask, scaleTask).ConfigureAwait(false);
        }

        private async Task StartAnimating()
        {
            do
            {
                _pulseAnimationTask = CircleFrame.ScaleTo(3, 350);
                await _pulseAnimationTask.ConfigureAwait(false);
                // An exit requested mid-grow skips the shrink step.
                if (!_pulsate)
                    break;

                _pulseAnimationTask = CircleFrame.ScaleTo(1, 350);
                await _pulseAnimationTask.ConfigureAwait(false);
            } while (_pulsate);
        }
    }
}
