// Stand-in for Xamarin.Forms: layouts (Grid, StackLayout, AbsoluteLayout, ScrollView, ContentView, Frame) and BindableLayout. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    // A list whose items become logical children of its owner.
    public class ElementCollection<T> : ObservableCollection<T> where T : class
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); owner.AddChild(item as Element); }
        protected override void SetItem(int index, T item) { owner.RemoveChild(this[index] as Element); base.SetItem(index, item); owner.AddChild(item as Element); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); owner.RemoveChild(old as Element); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) owner.RemoveChild(o as Element); }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout), default(Thickness));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get; set; }
        public bool CascadeInputTransparent { get; set; } = true;
        public event EventHandler LayoutChanged;
        /// <summary>
        /// Here this only raises LayoutChanged and never measures or arranges children, whereas
        /// Xamarin.Forms recomputes the layout of the children.
        /// </summary>
        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = CreateChildren(); }
        internal virtual IList<T> CreateChildren() => new ElementCollection<T>(this);
        public IList<T> Children { get; }
        internal override IEnumerable<Element> VisualChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(StackLayout), 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(GridLength), typeof(RowDefinition), GridLength.Star);
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public class DefinitionCollection<T> : ObservableCollection<T> { }
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(Grid), 6d);

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public new IGridList<View> Children => (IGridList<View>)base.Children;
        internal override IList<View> CreateChildren() => new GridChildren(this);

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        // Children in reading order: by row, then column, then document order.
        internal override IEnumerable<Element> VisualChildren => base.Children.Select((v, i) => (v, i)).OrderBy(x => GetRow(x.v)).ThenBy(x => GetColumn(x.v)).ThenBy(x => x.i).Select(x => (Element)x.v);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(View view);
            void AddVertical(View view);
        }

        sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Element owner) : base(owner) { }
            public void Add(View view, int left, int top) { SetColumn(view, left); SetRow(view, top); Add(view); }
            /// <summary>
            /// A right not greater than left, or a bottom not greater than top, is clamped here to
            /// a span of 1, whereas Xamarin.Forms throws ArgumentOutOfRangeException for such
            /// bounds and for a negative left or top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            { SetColumn(view, left); SetRow(view, top); SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top)); Add(view); }
            public void AddHorizontal(View view) { SetColumn(view, Count); Add(view); }
            public void AddVertical(View view) { SetRow(view, Count); Add(view); }
        }
    }

    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = -1 }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
        public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => { ((Element)b).RemoveChild(o as Element); ((Element)b).AddChild(n as Element); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> VisualChildren => Content != null ? new Element[] { Content } : Enumerable.Empty<Element>();
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create("HasShadow", typeof(bool), typeof(Frame), true);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = ContentView.ContentProperty;
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public event EventHandler<ScrolledEventArgs> Scrolled;
        internal override IEnumerable<Element> VisualChildren => Content != null ? new Element[] { Content } : Enumerable.Empty<Element>();

        public Task ScrollToAsync(double x, double y, bool animated)
        {
            // The new offsets take effect at once and the returned task is already complete, with
            // the animated flag ignored; in Xamarin.Forms the platform performs the scroll,
            // animating it if asked, and the task completes when the scroll finishes.
            if (x != ScrollX || y != ScrollY) { ScrollX = x; ScrollY = y; Scrolled?.Invoke(this, new ScrolledEventArgs(x, y)); }
            return Task.CompletedTask;
        }

        // Positions are the element's index among the content's children (100 units each): the screen shows everything at once.
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            // The position argument is ignored, so Start, Center, End and MakeVisible all give the
            // same offset; Xamarin.Forms instead scrolls so that the element's real bounds sit at
            // the requested position.
            int index = 0;
            for (Element e = element; e != null && e.Parent != null; e = e.Parent)
                if (e.Parent == Content && Content is Layout<View> l) { index = l.Children.IndexOf(e as View); break; }
            double off = Math.Max(0, index) * 100;
            return Orientation == ScrollOrientation.Horizontal ? ScrollToAsync(off, 0, animated) : ScrollToAsync(0, off, animated);
        }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null, propertyChanged: (b, o, n) => Rebuild(b, o as IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null, propertyChanged: (b, o, n) => Rebuild(b, null));
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(BindableLayout), null, propertyChanged: (b, o, n) => Rebuild(b, null));
        /// <summary>
        /// No method here reads this property, so an empty or null ItemsSource leaves the layout
        /// with no children; Xamarin.Forms would show the empty view in that case.
        /// </summary>
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.CreateAttached("EmptyView", typeof(object), typeof(BindableLayout), null);

        static readonly ConditionalWeakTable<BindableObject, NotifyCollectionChangedEventHandler> handlers = new ConditionalWeakTable<BindableObject, NotifyCollectionChangedEventHandler>();

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);
        public static object GetEmptyView(BindableObject b) => b.GetValue(EmptyViewProperty);
        public static void SetEmptyView(BindableObject b, object value) => b.SetValue(EmptyViewProperty, value);

        static void Rebuild(BindableObject b, IEnumerable oldSource)
        {
            if (!(b is Layout<View> layout)) return;
            if (oldSource is INotifyCollectionChanged oldN && handlers.TryGetValue(b, out var oh)) { oldN.CollectionChanged -= oh; handlers.Remove(b); }
            var source = GetItemsSource(b);
            if (source is INotifyCollectionChanged n && !handlers.TryGetValue(b, out _))
            {
                // Every change notification clears the layout and rebuilds all of its children
                // from the whole source, whereas Xamarin.Forms applies additions, removals and
                // moves to the existing children one by one.
                NotifyCollectionChangedEventHandler h = (s, e) => { if (UiLoop.IsUiThread || !UiLoop.Installed) Fill(layout); else UiLoop.Post(() => Fill(layout)); };
                n.CollectionChanged += h; handlers.Add(b, h);
            }
            Fill(layout);
        }

        static void Fill(Layout<View> layout)
        {
            layout.Children.Clear();
            var source = GetItemsSource(layout);
            var template = (DataTemplate)GetItemTemplateSelector(layout) ?? GetItemTemplate(layout);
            if (source == null) return;
            foreach (var item in source.Cast<object>().ToList())
            {
                var t = template is DataTemplateSelector sel ? sel.SelectTemplate(item, layout) : template;
                object content = t != null ? t.CreateContent() : new Label { Text = item?.ToString() };
                var view = content is ViewCell vc ? vc.View : content as View;
                if (view == null) continue;
                view.BindingContext = item;
                layout.Children.Add(view);
            }
        }
    }
}
