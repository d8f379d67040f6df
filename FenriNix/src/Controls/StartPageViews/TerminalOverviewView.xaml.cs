/*
 * A Xamarin.Forms content view, built from compiled XAML, that exposes a bindable flag for showing
 * queue times.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Controls.StartPageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TerminalOverviewView : ContentView
    {
        public TerminalOverviewView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true and binds two-way, so a value set inside the view flows back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty IsQueueTimesVisibleProperty = BindableProperty.Create(nameof(IsQueueTimesVisible), typeof(bool), typeof(TerminalOverviewView), true, BindingMode.TwoWay, null, IsQueueTimesVisibleChanged);
        public bool IsQueueTimesVisible { get => (bool)GetValue(IsQueueTimesVisibleProperty); set => SetValue(IsQueueTimesVisibleProperty, value); }
        /// <summary>
        /// Runs on each value change but has an empty body, so it adds no behaviour.
        /// </summary>
        static void IsQueueTimesVisibleChanged(BindableObject bindable, object oldValue, object newValue) { }
    }
}
