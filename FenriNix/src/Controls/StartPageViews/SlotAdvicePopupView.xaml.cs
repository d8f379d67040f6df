/*
 * A popup view that moves input focus to its slot date picker when the calendar area is tapped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Controls.StartPageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlotAdvicePopupView : ContentView
    {
        public SlotAdvicePopupView()
        {
            // Builds the XAML-defined children; SlotDatePicker is only assigned after this call.
            InitializeComponent();
        }

        private void CalendarStackTapped(object sender, System.EventArgs e)
        {
            SlotDatePicker.Focus();
        }
    }
}
