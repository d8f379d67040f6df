// Stand-in for Xamarin.Forms: controls (Label/Span, Button, Image, Entry/Editor/SearchBar, Switch, CheckBox, DatePicker, WebView...). Not the real library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    internal static class P
    {
        public static BindableProperty Text<T>() => BindableProperty.Create("Text", typeof(string), typeof(T), null);
        public static BindableProperty Of<T>(string name, Type type, object def = null, BindableProperty.BindingPropertyChangedDelegate changed = null, BindingMode mode = BindingMode.OneWay)
            => BindableProperty.Create(name, type, typeof(T), def, mode, propertyChanged: changed);
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = P.Text<Label>();
        public static readonly BindableProperty TextColorProperty = P.Of<Label>("TextColor", typeof(Color), Color.Default);
        /// <summary>
        /// The font size default is a fixed 14 in this stub, where Xamarin.Forms gets its default
        /// size from the platform.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = P.Of<Label>("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Of<Label>("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Of<Label>("FontAttributes", typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty FormattedTextProperty = P.Of<Label>("FormattedText", typeof(FormattedString), null, (b, o, n) => { ((Element)b).RemoveChild(o as Element); ((Element)b).AddChild(n as Element); });
        public static readonly BindableProperty HorizontalTextAlignmentProperty = P.Of<Label>("HorizontalTextAlignment", typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = P.Of<Label>("VerticalTextAlignment", typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = P.Of<Label>("LineBreakMode", typeof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = P.Of<Label>("MaxLines", typeof(int), -1);
        public static readonly BindableProperty TextDecorationsProperty = P.Of<Label>("TextDecorations", typeof(TextDecorations), TextDecorations.None);
        public static readonly BindableProperty PaddingProperty = P.Of<Label>("Padding", typeof(Thickness), default(Thickness));
        public static readonly BindableProperty LineHeightProperty = P.Of<Label>("LineHeight", typeof(double), -1d);
        public static readonly BindableProperty TextTypeProperty = P.Of<Label>("TextType", typeof(TextType), TextType.Text);
        public static readonly BindableProperty TextTransformProperty = P.Of<Label>("TextTransform", typeof(TextTransform), TextTransform.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
        public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        public FormattedString() { Spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans { get; }
        public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    [ContentProperty("Text")]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = P.Text<Span>();
        public static readonly BindableProperty TextColorProperty = P.Of<Span>("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BackgroundColorProperty = P.Of<Span>("BackgroundColor", typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Of<Span>("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Of<Span>("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Of<Span>("FontAttributes", typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty TextDecorationsProperty = P.Of<Span>("TextDecorations", typeof(TextDecorations), TextDecorations.None);
        public static readonly BindableProperty StyleProperty = P.Of<Span>("Style", typeof(Style), null, Style.StyleChanged);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = P.Text<Button>();
        public static readonly BindableProperty CommandProperty = P.Of<Button>("Command", typeof(ICommand));
        public static readonly BindableProperty CommandParameterProperty = P.Of<Button>("CommandParameter", typeof(object));
        public static readonly BindableProperty TextColorProperty = P.Of<Button>("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Of<Button>("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Of<Button>("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Of<Button>("FontAttributes", typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty BorderColorProperty = P.Of<Button>("BorderColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = P.Of<Button>("BorderWidth", typeof(double), -1d);
        public static readonly BindableProperty CornerRadiusProperty = P.Of<Button>("CornerRadius", typeof(int), -1);
        public static readonly BindableProperty ImageSourceProperty = P.Of<Button>("ImageSource", typeof(ImageSource));
        public static readonly BindableProperty PaddingProperty = P.Of<Button>("Padding", typeof(Thickness), default(Thickness));
        public static readonly BindableProperty TextTransformProperty = P.Of<Button>("TextTransform", typeof(TextTransform), TextTransform.Default);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        /// <summary>
        /// Unlike Xamarin.Forms, this stub raises Pressed and Released as well as Clicked, and
        /// never checks IsEnabled. The command runs only when CanExecute returns true, and Clicked
        /// is raised last whether or not the command ran.
        /// </summary>
        public void SendClicked()
        {
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            var c = Command;
            if (c != null && c.CanExecute(CommandParameter)) c.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// ImageButton derives from Button here, so it inherits Text, Command and SendClicked; in
    /// Xamarin.Forms, ImageButton derives from View. Aspect is a plain property rather than a
    /// bindable one.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly BindableProperty SourceProperty = P.Of<ImageButton>("Source", typeof(ImageSource));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get; set; }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        /// <summary>
        /// This stub returns a FileImageSource that holds the resource name, unlike Xamarin.Forms,
        /// which loads the embedded resource from an assembly as a stream.
        /// </summary>
        public static ImageSource FromResource(string resource) => new FileImageSource { File = resource };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = t => Task.FromResult(stream()) };
        public static implicit operator ImageSource(string source) => source == null ? null
            : Uri.TryCreate(source, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") ? FromUri(u) : FromFile(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
        public virtual bool IsEmpty => false;
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public override string ToString() => File;
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; }
        public override bool IsEmpty => Uri == null;
        public override string ToString() => Uri?.ToString();
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "stream";
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = P.Of<Image>("Source", typeof(ImageSource));
        public static readonly BindableProperty AspectProperty = P.Of<Image>("Aspect", typeof(Aspect), Aspect.AspectFit);
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        /// <summary>
        /// This is always false, since this stub has no renderer to report loading state as
        /// Xamarin.Forms does.
        /// </summary>
        public bool IsLoading => false;
        public bool IsAnimationPlaying { get; set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = P.Of<InputView>("Placeholder", typeof(string));
        public static readonly BindableProperty PlaceholderColorProperty = P.Of<InputView>("PlaceholderColor", typeof(Color), Color.Default);
        public static readonly BindableProperty TextColorProperty = P.Of<InputView>("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Of<InputView>("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Of<InputView>("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Of<InputView>("FontAttributes", typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty KeyboardProperty = P.Of<InputView>("Keyboard", typeof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = P.Of<InputView>("MaxLength", typeof(int), int.MaxValue);
        public static readonly BindableProperty IsReadOnlyProperty = P.Of<InputView>("IsReadOnly", typeof(bool), false);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public bool IsSpellCheckEnabled { get; set; }
        public bool IsTextPredictionEnabled { get; set; }
        public TextTransform TextTransform { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = P.Of<Entry>("IsPassword", typeof(bool), false);
        public static readonly BindableProperty ReturnCommandProperty = P.Of<Entry>("ReturnCommand", typeof(ICommand));
        public static readonly BindableProperty ReturnCommandParameterProperty = P.Of<Entry>("ReturnCommandParameter", typeof(object));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = P.Of<Entry>("HorizontalTextAlignment", typeof(TextAlignment), TextAlignment.Start);
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public ReturnType ReturnType { get; set; }
        public ClearButtonVisibility ClearButtonVisibility { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() { Completed?.Invoke(this, EventArgs.Empty); var c = ReturnCommand; if (c != null && c.CanExecute(ReturnCommandParameter)) c.Execute(ReturnCommandParameter); }
    }

    public class Editor : InputView
    {
        public EditorAutoSizeOption AutoSize { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = P.Of<SearchBar>("SearchCommand", typeof(ICommand));
        public static readonly BindableProperty SearchCommandParameterProperty = P.Of<SearchBar>("SearchCommandParameter", typeof(object));
        public static readonly BindableProperty CancelButtonColorProperty = P.Of<SearchBar>("CancelButtonColor", typeof(Color), Color.Default);
        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public object SearchCommandParameter { get => GetValue(SearchCommandParameterProperty); set => SetValue(SearchCommandParameterProperty, value); }
        public Color CancelButtonColor { get => (Color)GetValue(CancelButtonColorProperty); set => SetValue(CancelButtonColorProperty, value); }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public event EventHandler SearchButtonPressed;
        /// <summary>
        /// This stub raises SearchButtonPressed even when the command refuses to execute;
        /// Xamarin.Forms returns before raising the event when CanExecute is false.
        /// </summary>
        public void OnSearchButtonPressed()
        {
            var c = SearchCommand;
            var p = SearchCommandParameter;
            if (c != null && c.CanExecute(p)) c.Execute(p);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = P.Of<Switch>("OnColor", typeof(Color), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = P.Of<Switch>("ThumbColor", typeof(Color), Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = P.Of<CheckBox>("Color", typeof(Color), Color.Default);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// Unlike Xamarin.Forms, this property does not coerce values: the time part is not
        /// stripped, and the date is not clamped to MinimumDate or MaximumDate, so any DateTime is
        /// stored as given.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DatePicker), DateTime.Today, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)));
        public static readonly BindableProperty MinimumDateProperty = P.Of<DatePicker>("MinimumDate", typeof(DateTime), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = P.Of<DatePicker>("MaximumDate", typeof(DateTime), new DateTime(2100, 12, 31));
        public static readonly BindableProperty FormatProperty = P.Of<DatePicker>("Format", typeof(string), "d");
        public static readonly BindableProperty TextColorProperty = P.Of<DatePicker>("TextColor", typeof(Color), Color.Default);
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get; set; }
        public event EventHandler<DateChangedEventArgs> DateSelected;

        // The native date dialog: the next days within Minimum/MaximumDate as buttons.
        internal override async void OnFocusRequested()
        {
            // The dialog offers 14 days, starting at today or at MinimumDate if that is later, and
            // drops any day after MaximumDate. Cancel, or any reply that is not one of the day
            // buttons, leaves Date unchanged. Every path calls Unfocus.
            var first = DateTime.Today < MinimumDate ? MinimumDate.Date : DateTime.Today;
            var days = Enumerable.Range(0, 14).Select(i => first.AddDays(i)).Where(d => d <= MaximumDate).ToList();
            var buttons = days.Select(d => d.ToString("yyyy-MM-dd ddd", System.Globalization.CultureInfo.InvariantCulture)).Concat(new[] { "Cancel" }).ToArray();
            var r = await TextScreen.ShowDialog("Select date", Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), buttons);
            int i = Array.IndexOf(buttons, r);
            if (i >= 0 && i < days.Count) Date = days[i];
            Unfocus();
        }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = P.Of<BoxView>("Color", typeof(Color), Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get; set; }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = P.Of<ActivityIndicator>("IsRunning", typeof(bool), false);
        public static readonly BindableProperty ColorProperty = P.Of<ActivityIndicator>("Color", typeof(Color), Color.Default);
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => url == null ? null : new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => url == null ? null : new UrlWebViewSource { Url = url.AbsoluteUri };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = P.Of<UrlWebViewSource>("Url", typeof(string));
        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = P.Of<HtmlWebViewSource>("Html", typeof(string));
        public static readonly BindableProperty BaseUrlProperty = P.Of<HtmlWebViewSource>("BaseUrl", typeof(string));
        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
        public string BaseUrl { get => (string)GetValue(BaseUrlProperty); set => SetValue(BaseUrlProperty, value); }
    }

    public enum WebNavigationEvent { Back = 1, Forward = 2, NewPage = 3, Refresh = 4 }
    public enum WebNavigationResult { Success = 1, Cancel = 2, Timeout = 3, Failure = 4 }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) { NavigationEvent = navigationEvent; Source = source; Url = url; }
        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url) { }
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url) { Result = result; }
        public WebNavigationResult Result { get; }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(WebViewSource), typeof(WebView), null,
            propertyChanged: (b, o, n) => ((WebView)b).SourceChanged(o as WebViewSource, n as WebViewSource));
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        /// <summary>
        /// Navigation state comes from a local history list, not from a platform browser. GoForward
        /// does nothing, and CanGoForward is always false.
        /// </summary>
        public bool CanGoBack => history.Count > 1;
        public bool CanGoForward => false;
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        internal readonly List<string> history = new List<string>();

        void SourceChanged(WebViewSource o, WebViewSource n)
        {
            if (o != null) o.PropertyChanged -= OnSourcePropertyChanged;
            if (n != null) { n.PropertyChanged += OnSourcePropertyChanged; SetInheritedBindingContext(n, BindingContext); }
            Load();
        }

        internal override void PropagateBindingContext() { base.PropagateBindingContext(); if (Source != null) SetInheritedBindingContext(Source, BindingContext); }
        void OnSourcePropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs e) => Load();

        /// <summary>
        /// No page is loaded in this stub. A URL source posts Navigating and Navigated to the UI
        /// loop. An HTML source posts only Navigated, and only if the source is unchanged by the
        /// time the post runs.
        /// </summary>
        void Load()
        {
            if (Source is UrlWebViewSource u && !string.IsNullOrEmpty(u.Url)) { var url = u.Url; UiLoop.Post(() => SendNavigation(url)); }
            else if (Source is HtmlWebViewSource h && h.Html != null)
            {
                var src = h;
                UiLoop.Post(() => { if (Source == src) Navigated?.Invoke(this, new WebNavigatedEventArgs(WebNavigationEvent.NewPage, src, src.BaseUrl ?? "about:blank", WebNavigationResult.Success)); });
            }
        }

        // Fires Navigating (cancellable) then Navigated for url; returns false if the app cancelled it.
        internal bool SendNavigation(string url, WebNavigationEvent ev = WebNavigationEvent.NewPage)
        {
            var args = new WebNavigatingEventArgs(ev, Source, url);
            Navigating?.Invoke(this, args);
            if (args.Cancel) return false;
            // Repeated navigation to the current URL adds no history entry, so Reload and a
            // self-navigation leave CanGoBack unchanged.
            if (history.Count == 0 || history[history.Count - 1] != url) history.Add(url);
            Navigated?.Invoke(this, new WebNavigatedEventArgs(ev, Source, url, WebNavigationResult.Success));
            return true;
        }

        /// <summary>
        /// GoBack pops the current URL and renews navigation to the previous one. Going back is not
        /// cancellable in the history: the entry is removed even if a Navigating handler cancels.
        /// </summary>
        public void GoBack() { if (history.Count > 1) { history.RemoveAt(history.Count - 1); SendNavigation(history[history.Count - 1], WebNavigationEvent.Back); } }
        public void GoForward() { }
        public void Reload() { if (history.Count > 0) SendNavigation(history[history.Count - 1], WebNavigationEvent.Refresh); }
        /// <summary>
        /// No script is run in this stub: EvaluateJavaScriptAsync always completes with null, and
        /// Eval ignores its argument, unlike Xamarin.Forms, which runs the script in the platform
        /// web view.
        /// </summary>
        public Task<string> EvaluateJavaScriptAsync(string script) => Task.FromResult<string>(null);
        public void Eval(string script) { }
    }
}
