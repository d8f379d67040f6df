/*
 * Code-behind for a happy/sad feedback choice: picking a face highlights it and runs the matching
 * view model command. The constructor passes ClickSmily to the view model as a callback, so the
 * view model can drive the same path as a tap.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Feedback
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProvideFeedbackPage : ContentPage
    {
        public ProvideFeedbackPage()
        {
            InitializeComponent();

            // The callback is wired only if InitializeComponent left a view model of this type as
            // BindingContext; otherwise calls from the view model never reach the page.
            if (BindingContext is ViewModels.Feedback.ProvideFeedbackPageViewModel viewModel)
            {
                viewModel.ClickSmily = new System.Action<bool>(ClickSmily);
            }
        }

        public void ClickSmily(bool isHappy)
        {
            if (isHappy)
                OnHappyFaceTapped(this, System.EventArgs.Empty);
            else
                OnSadFaceTapped(this, System.EventArgs.Empty);
        }

        private void OnHappyFaceTapped(object sender, System.EventArgs e)
        {
            // Resetting both faces first leaves only the chosen face highlighted.
            ResetFaceBackgrounds();
            // The color comes from application resources, so a missing key makes this lookup
            // throw.
            HappyFace.BackgroundColor = (Color)Application.Current.Resources["Greytone"];
            if (BindingContext is ViewModels.Feedback.ProvideFeedbackPageViewModel viewModel) viewModel.HappyFaceCommand.Execute();
        }

        private void OnSadFaceTapped(object sender, System.EventArgs e)
        {
            ResetFaceBackgrounds();
            SadFace.BackgroundColor = (Color)Application.Current.Resources["Greytone"];
            if (BindingContext is ViewModels.Feedback.ProvideFeedbackPageViewModel viewModel) viewModel.SadFaceCommand.Execute();
        }

        private void ResetFaceBackgrounds()
        {
            HappyFace.BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"];
            SadFace.BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"];
        }
    }
}
