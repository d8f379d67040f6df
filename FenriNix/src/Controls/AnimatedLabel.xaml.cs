/*
 * Wraps an inner label, TextLabel, so that text changes play a flip animation. Setting LabelText
 * fires LabelTextPropertyChanged, which calls SwitchToText. That method tilts the label 180
 * degrees about its X axis, swaps the text on the main thread, then tilts it back. FontSize and
 * TextColor are not animated; their change handlers copy the new value straight onto TextLabel.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenriNix.Controls
{
    public partial class AnimatedLabel : ContentView
    {
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(AnimatedLabel), "", BindingMode.OneWay,
            propertyChanged: LabelTextPropertyChanged);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(AnimatedLabel), 20.0, BindingMode.OneWay,
            propertyChanged: FontSizePropertyChanged);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AnimatedLabel), Color.Black, BindingMode.OneWay,
            propertyChanged: TextColorPropertyChanged);

        public AnimatedLabel()
        {
            InitializeComponent();
        }

        public string LabelText {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public double FontSize {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color TextColor {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// When animate is false or the label is still empty, the text is set at once with no flip.
        /// Otherwise each half-turn takes 125 ms, so a switch takes about 250 ms in total.
        /// </summary>
        public void SwitchToText(string newText, bool animate = true)
        {
            Task<bool> animT;
            if (!animate || string.IsNullOrEmpty(TextLabel.Text))
            {
                TextLabel.Text = newText;
            }
            else
            {
                animT = TextLabel.RotateXTo(180, 125, Easing.SpringIn);
                // ContinueWith may run off the UI thread, which is why the text swap and the
                // return turn are dispatched to the main thread. The continuation also runs after
                // a cancelled flip, so the new text is still applied.
                animT.ContinueWith((t) => {
                    Dispatcher.BeginInvokeOnMainThread(() => {
                        TextLabel.Text = newText;
                        animT = TextLabel.RotateXTo(0, 125, Easing.SpringOut);
                    });
                });
            }
        }

        /// <summary>
        /// Stops any running animation on the inner label, for example the half-turns started by
        /// SwitchToText.
        /// </summary>
        public void ShutDown() => ViewExtensions.CancelAnimations(TextLabel);

        private static void LabelTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AnimatedLabel)bindable;
            // Passes no animate argument, so every bound text change uses the default and flips.
            control.SwitchToText((string)newValue);
        }

        private static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AnimatedLabel)bindable;
            control.TextLabel.FontSize = (double)newValue;
        }

        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AnimatedLabel)bindable;
            control.TextLabel.TextColor = (Color)newValue;
        }
    }
}
