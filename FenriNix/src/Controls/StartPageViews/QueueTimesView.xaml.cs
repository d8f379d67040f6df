/*
 * A content view with compiled XAML, whose layout comes wholly from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Controls.StartPageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueTimesView : ContentView
    {
        public QueueTimesView()
        {
            // Builds the children declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
