// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity and the renderers the app extends. Not the real library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using global::Android.Content;
using global::Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        /// <summary>
        /// Only the context is kept and the bundle is ignored; the rest of Xamarin.Forms' platform
        /// setup does not happen here.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Xamarin.Forms.Application _application;
        bool _paused;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            Platform.Attach(application);
            application.SendStart();
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            _paused = true;
            _application?.SendSleep();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            if (_paused)
                _application?.SendResume();
            _paused = false;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    // Renderers are created for the elements of each page that appears, from [assembly: ExportRenderer] or the defaults.
    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static Dictionary<Type, Type> _exports;

        // The Forms stand-in keeps the element tree's walk internal (real Xamarin.Forms grants its platforms its internals).
        static readonly MethodInfo DescendantsMethod = typeof(Element).GetMethod("Descendants", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, Type.EmptyTypes);

        internal static void Attach(Xamarin.Forms.Application application)
        {
            application.PageAppearing += (s, page) => Render(page);
            if (application.MainPage != null) Render(application.MainPage);
            foreach (var page in application.ModalStack) Render(page);
        }

        static void Render(Page page)
        {
            var descendants = DescendantsMethod?.Invoke(page, null) as IEnumerable<Element> ?? Enumerable.Empty<Element>();
            foreach (var e in descendants.OfType<VisualElement>().Prepend(page).ToList())
                GetRenderer(e);
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            if (element == null) return null;
            if (Renderers.TryGetValue(element, out var r)) return r;
            r = CreateRendererWithContext(element, Xamarin.Forms.Forms.Context ?? global::Android.App.Application.Context);
            Renderers.AddOrUpdate(element, r);
            r.SetElement(element);
            return r;
        }

        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            _exports ??= global::Android.App.DeviceState.AppAssemblies()
                .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>())
                .GroupBy(a => a.HandlerType).ToDictionary(g => g.Key, g => g.Last().TargetType);
            for (var t = element.GetType(); t != null; t = t.BaseType)
            {
                if (_exports.TryGetValue(t, out var renderer))
                    return (IVisualElementRenderer)Activator.CreateInstance(renderer, context);
                if (t == typeof(WebView))
                    return new WebViewRenderer(context);
            }
            // Only WebView has a built-in renderer; any other element without an export gets the
            // empty DefaultRenderer, where Xamarin.Forms supplies a native renderer for each
            // control.
            return new DefaultRenderer(context);
        }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public global::Android.Views.View View => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        // The element's bounds in device pixels, offset by its ancestors'.
        internal override global::Android.Graphics.Rect Frame
        {
            get
            {
                var density = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
                double x = 0, y = 0;
                for (Element e = Element; e != null; e = e.Parent)
                    if (e is VisualElement ve) { x += ve.X + ve.TranslationX; y += ve.Y + ve.TranslationY; }
                double w = Element == null ? 0 : Element.Width > 0 ? Element.Width : Math.Max(0, Element.WidthRequest);
                double h = Element == null ? 0 : Element.Height > 0 ? Element.Height : Math.Max(0, Element.HeightRequest);
                int Px(double dp) => (int)Math.Round(dp * density);
                return new global::Android.Graphics.Rect(Px(x), Px(y), Px(x + w), Px(y + h));
            }
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : Xamarin.Forms.View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TNativeView Control { get; private set; }
        /// <summary>
        /// This only stores the control; Xamarin.Forms also adds it as a child of the renderer's
        /// view.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    internal sealed class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        WebViewSource _source;

        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new global::Android.Webkit.WebView(Context));
            if (e.NewElement != null)
                Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(WebView.Source))
                Load();
        }

        void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e) => Load();

        void Load()
        {
            if (_source != Element?.Source)
            {
                if (_source != null) _source.PropertyChanged -= OnSourcePropertyChanged;
                _source = Element?.Source;
                if (_source != null) _source.PropertyChanged += OnSourcePropertyChanged;
            }
            switch (_source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    Control.LoadUrl(url.Url, new Dictionary<string, string>());
                    break;
                case HtmlWebViewSource html:
                    Control.LoadDataWithBaseURL(html.BaseUrl ?? "file:///android_asset/", html.Html, "text/html", "UTF-8", null);
                    break;
            }
        }
    }
}
