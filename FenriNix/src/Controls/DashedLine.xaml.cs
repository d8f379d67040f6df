/*
 * Horizontal line control whose colour and thickness go to the Line element from its XAML:
 * BorderColor becomes its background and BorderThickness its height. Changing either property
 * calls UpdateLine through OnLinePropertyChanged.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashedLine : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(DashedLine), Color.Black,
            propertyChanged: OnLinePropertyChanged);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(DashedLine), 1.0,
            propertyChanged: OnLinePropertyChanged);

        public static readonly BindableProperty CircleRadiusProperty = BindableProperty.Create(nameof(CircleRadius), typeof(double), typeof(DashedLine), 0.0);

        public DashedLine()
        {
            InitializeComponent();
            // Applies the defaults (black, 1.0), since change callbacks do not run for default
            // values.
            UpdateLine();
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public double CircleRadius
        {
            get => (double)GetValue(CircleRadiusProperty);
            set => SetValue(CircleRadiusProperty, value);
        }

        static void OnLinePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DashedLine)bindable).UpdateLine();
        }

        void UpdateLine()
        {
            // Line is filled by InitializeComponent, so a change arriving before that is skipped;
            // the constructor applies the values afterwards.
            if (Line == null)
                return;

            Line.BackgroundColor = BorderColor;
            Line.HeightRequest = BorderThickness;
        }
    }
}
