// Stand-in for Xamarin.Forms: value types and enums (Color, Thickness, LayoutOptions, GridLength, Easing...). Not the real library.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        readonly bool isDefault;
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        Color(bool def) { isDefault = def; R = G = B = -1; A = -1; }
        public Color(double r, double g, double b, double a) { isDefault = false; R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public bool IsDefault => isDefault;

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0, 1);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromUint(uint argb) => FromRgba((int)((argb >> 16) & 0xff), (int)((argb >> 8) & 0xff), (int)(argb & 0xff), (int)(argb >> 24));

        public static Color FromHex(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex)) return Default;
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) { var s = ""; foreach (var c in hex) s += new string(c, 2); hex = s; }
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return Default;
            if (hex.Length == 6) v |= 0xff000000;
            else if (hex.Length != 8) return Default;
            return FromUint(v);
        }

        public string ToHex() => isDefault ? "" : string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)(A * 255), (int)(R * 255), (int)(G * 255), (int)(B * 255));
        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);
        /// <summary>
        /// Returns the same color unchanged, while Xamarin.Forms returns a color with the same hue
        /// and saturation and its luminosity set to l.
        /// </summary>
        public Color WithLuminosity(double l) => this;
        public bool Equals(Color o) => isDefault == o.isDefault && R == o.R && G == o.G && B == o.B && A == o.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, isDefault);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// Gives "Default" or the #AARRGGBB hex string, while Xamarin.Forms prints a bracketed list
        /// of the A, R, G, B, hue, saturation and luminosity values.
        /// </summary>
        public override string ToString() => isDefault ? "Default" : ToHex();

        public static readonly Color Default = new Color(true);
        public static readonly Color Accent = FromHex("#FF3498DB");
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color LightGray = FromHex("#D3D3D3");
        public static readonly Color DarkGray = FromHex("#A9A9A9");
        public static readonly Color DimGray = FromHex("#696969");
        public static readonly Color Silver = FromHex("#C0C0C0");
        public static readonly Color WhiteSmoke = FromHex("#F5F5F5");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color DarkRed = FromHex("#8B0000");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color LightGreen = FromHex("#90EE90");
        public static readonly Color DarkGreen = FromHex("#006400");
        public static readonly Color Lime = FromHex("#00FF00");
        public static readonly Color Blue = FromHex("#0000FF");
        public static readonly Color LightBlue = FromHex("#ADD8E6");
        public static readonly Color DarkBlue = FromHex("#00008B");
        public static readonly Color Navy = FromHex("#000080");
        public static readonly Color SkyBlue = FromHex("#87CEEB");
        public static readonly Color Yellow = FromHex("#FFFF00");
        public static readonly Color Orange = FromHex("#FFA500");
        public static readonly Color Purple = FromHex("#800080");
        public static readonly Color Pink = FromHex("#FFC0CB");
        public static readonly Color Brown = FromHex("#A52A2A");
        public static readonly Color Aqua = FromHex("#00FFFF");
        public static readonly Color Cyan = FromHex("#00FFFF");
        public static readonly Color Fuchsia = FromHex("#FF00FF");
        public static readonly Color Magenta = FromHex("#FF00FF");
        public static readonly Color Teal = FromHex("#008080");
        public static readonly Color Olive = FromHex("#808000");
        public static readonly Color Maroon = FromHex("#800000");
        public static readonly Color Gold = FromHex("#FFD700");
        public static readonly Color Beige = FromHex("#F5F5DC");
        public static readonly Color Ivory = FromHex("#FFFFF0");
        public static readonly Color AliceBlue = FromHex("#F0F8FF");
        public static readonly Color SteelBlue = FromHex("#4682B4");
        public static readonly Color CornflowerBlue = FromHex("#6495ED");
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        /// <summary>
        /// Accepts any value, including negative numbers and NaN, while Xamarin.Forms throws
        /// ArgumentException for those.
        /// </summary>
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Easing
    {
        readonly Func<double, double> f;
        public Easing(Func<double, double> easingFunc) { f = easingFunc; }
        public double Ease(double v) => f(v);
        public static readonly Easing Linear = new Easing(x => x);
        /// <summary>
        /// Every named curve here is the identity x =&gt; x, so SinIn.Ease(0.5) gives 0.5. In
        /// Xamarin.Forms each one follows its own curve: SinIn is 1 - cos(x·π/2), so
        /// SinIn.Ease(0.5) is about 0.29.
        /// </summary>
        public static readonly Easing SinIn = new Easing(x => x);
        public static readonly Easing SinOut = new Easing(x => x);
        public static readonly Easing SinInOut = new Easing(x => x);
        public static readonly Easing CubicIn = new Easing(x => x);
        public static readonly Easing CubicOut = new Easing(x => x);
        public static readonly Easing CubicInOut = new Easing(x => x);
        public static readonly Easing BounceIn = new Easing(x => x);
        public static readonly Easing BounceOut = new Easing(x => x);
        public static readonly Easing SpringIn = new Easing(x => x);
        public static readonly Easing SpringOut = new Easing(x => x);
    }

    public class Keyboard
    {
        readonly string name;
        Keyboard(string n) { name = n; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Url { get; } = new Keyboard("Url");
        /// <summary>
        /// Ignores the flags and returns Default, while Xamarin.Forms builds a custom keyboard that
        /// carries the given capitalization, spellcheck and suggestion flags.
        /// </summary>
        public static Keyboard Create(KeyboardFlags flags) => Default;
        public override string ToString() => name;
    }

    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum TextType { Text, Html }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    public enum SelectionMode { None, Single, Multiple }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum EditorAutoSizeOption { Disabled, TextChanges }
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum FlyoutBehavior { Disabled, Flyout, Locked }
}
