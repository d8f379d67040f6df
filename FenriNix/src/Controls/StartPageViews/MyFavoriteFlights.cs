/*
 * Builds in code a horizontally scrolling row showing one templated item per entry of the binding
 * context's MyFlights collection, with converters registered as resources.
 */
namespace FenriNix.Controls.StartPageViews
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using FenriNix.Converters;
    using FenriNix.ViewModels.Flights;
    using FenriNix.ViewModels.Start;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyFavoriteFlights : ContentView
    {
        public MyFavoriteFlights()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            this.Resources = resources;
            resources.Add("FlightStatusConverter", new FlightStatusToColorConverter());
            resources.Add("InverseBoolConverter", new InverseBoolConverter());
            resources.Add("EmptyToFalseConverter", new EmptyToFalseConverter());

            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            var scrollView = new ScrollView
            {
                Padding = new Thickness(15, 10, 15, 20),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = ScrollOrientation.Horizontal
            };

            var flightsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            flightsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("MyFlights"));

            var templateLoader = new FlightItemTemplate { root = this };
            var itemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { itemTemplate, flightsLayout, scrollView, this };
            BindableLayout.SetItemTemplate(flightsLayout, itemTemplate);

            scrollView.Content = flightsLayout;
            this.Content = scrollView;
        }

        private sealed partial class FlightItemTemplate
        {
            /// <summary>
            /// Set only after the DataTemplate exists, because the template is one of these values.
            /// </summary>
            internal object[] parentValues;
            internal MyFavoriteFlights root;
            /// <summary>
            /// The bindable layout calls this for each item it creates.
            /// </summary>
            internal object LoadDataTemplate() => CreateFlightItem();
        }
    }
}
