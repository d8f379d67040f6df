// Stand-in for Xamarin.Forms: DataTemplate(+Selector), ListView/cells, CollectionView, RefreshView. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingBase> bindings = new Dictionary<BindableProperty, BindingBase>();
        public DataTemplate() { }
        /// <summary>
        /// Passing a Type here only records it and builds the content through
        /// Activator.CreateInstance.
        /// </summary>
        public DataTemplate(Type type) { LoadTemplate = () => Activator.CreateInstance(type); Type = type; }
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        public Func<object> LoadTemplate { get; set; }
        internal Type Type { get; }
        public IDictionary<BindableProperty, object> Values => values;
        public IDictionary<BindableProperty, BindingBase> Bindings => bindings;
        public void SetValue(BindableProperty property, object value) => values[property] = value;
        public void SetBinding(BindableProperty property, BindingBase binding) => bindings[property] = binding;

        public object CreateContent()
        {
            // If LoadTemplate is null, this stub returns null, unlike Xamarin.Forms, which throws
            // an InvalidOperationException.
            var o = LoadTemplate?.Invoke();
            if (o is BindableObject b)
            {
                foreach (var kv in values) b.SetValue(kv.Key, kv.Value);
                foreach (var kv in bindings) b.SetBinding(kv.Key, kv.Value);
            }
            return o;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            return t is DataTemplateSelector s ? s.SelectTemplate(item, container) : t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(Cell), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();
        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        internal void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { RemoveChild(view); view = value; AddChild(value); } }
        internal override IEnumerable<Element> VisualChildren => view != null ? new Element[] { view } : Enumerable.Empty<Element>();
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = P.Text<TextCell>();
        public static readonly BindableProperty DetailProperty = P.Of<TextCell>("Detail", typeof(string));
        public static readonly BindableProperty CommandProperty = P.Of<TextCell>("Command", typeof(ICommand));
        public static readonly BindableProperty CommandParameterProperty = P.Of<TextCell>("CommandParameter", typeof(object));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        /// <summary>
        /// TextColor and DetailColor are plain properties in this stub, so bindings and styles
        /// cannot target them, unlike Xamarin.Forms, where both are bindable properties.
        /// </summary>
        public Color TextColor { get; set; }
        public Color DetailColor { get; set; }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = P.Text<MenuItem>();
        public static readonly BindableProperty CommandProperty = P.Of<MenuItem>("Command", typeof(ICommand));
        public static readonly BindableProperty CommandParameterProperty = P.Of<MenuItem>("CommandParameter", typeof(object));
        public static readonly BindableProperty IconImageSourceProperty = P.Of<MenuItem>("IconImageSource", typeof(ImageSource));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsDestructive { get; set; }
        public event EventHandler Clicked;
        public void Activate()
        {
            var c = Command;
            if (c != null && c.CanExecute(CommandParameter)) c.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    // Creates one template instance per item of an items source and keeps it while the item stays.
    internal sealed class ItemsRealizer
    {
        readonly Element owner;
        readonly List<(object item, Element view)> realized = new List<(object, Element)>();
        public ItemsRealizer(Element owner) { this.owner = owner; }

        public Action<object, int> Created;

        public List<(object item, Element view)> Realize(IEnumerable source, DataTemplate template, Func<object, Element> fallback)
        {
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            var old = realized.ToList();
            realized.Clear();
            foreach (var item in items)
            {
                int i = old.FindIndex(x => ReferenceEquals(x.item, item) || (item is string || item != null && item.GetType().IsValueType) && Equals(item, x.item));
                Element view;
                if (i >= 0) { view = old[i].view; old.RemoveAt(i); }
                else
                {
                    var t = template is DataTemplateSelector sel ? sel.SelectTemplate(item, owner) : template;
                    view = t?.CreateContent() as Element ?? fallback(item);
                    if (view == null) continue;
                    view.BindingContext = item;
                    owner.AddChild(view);
                    try { Created?.Invoke(item, realized.Count); } catch (Exception ex) { UiLoop.Report(ex); }
                }
                realized.Add((item, view));
            }
            foreach (var o in old) owner.RemoveChild(o.view);
            return realized.ToList();
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) { Item = item; ItemIndex = itemIndex; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ScrollToRequestedEventArgs : EventArgs
    {
        internal ScrollToRequestedEventArgs(object item, ScrollToPosition position) { Item = item; Position = position; }
        public object Item { get; }
        public ScrollToPosition Position { get; }
    }

    public class ListView : View
    {
        internal readonly ItemsRealizer realizer;
        /// <summary>
        /// ItemAppearing fires once, when an item's view is first created, and not as rows scroll
        /// into view. ItemDisappearing is never raised in this stub.
        /// </summary>
        public ListView() { realizer = new ItemsRealizer(this) { Created = (i, n) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(i, n)) }; }
        /// <summary>
        /// The caching strategy is ignored here, unlike Xamarin.Forms, which uses it to choose
        /// whether cells are kept or recycled.
        /// </summary>
        public ListView(ListViewCachingStrategy cachingStrategy) : this() { }

        public static readonly BindableProperty ItemsSourceProperty = P.Of<ListView>("ItemsSource", typeof(IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty = P.Of<ListView>("ItemTemplate", typeof(DataTemplate));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { var lv = (ListView)b; lv.ItemSelected?.Invoke(lv, new SelectedItemChangedEventArgs(n, lv.IndexOf(n))); });
        public static readonly BindableProperty SelectionModeProperty = P.Of<ListView>("SelectionMode", typeof(ListViewSelectionMode), ListViewSelectionMode.Single);
        public static readonly BindableProperty SeparatorVisibilityProperty = P.Of<ListView>("SeparatorVisibility", typeof(SeparatorVisibility), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = P.Of<ListView>("SeparatorColor", typeof(Color), Color.Default);
        public static readonly BindableProperty RowHeightProperty = P.Of<ListView>("RowHeight", typeof(int), -1);
        public static readonly BindableProperty HasUnevenRowsProperty = P.Of<ListView>("HasUnevenRows", typeof(bool), false);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = P.Of<ListView>("IsPullToRefreshEnabled", typeof(bool), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = P.Of<ListView>("RefreshCommand", typeof(ICommand));
        public static readonly BindableProperty HeaderProperty = P.Of<ListView>("Header", typeof(object), null, Reparent);
        public static readonly BindableProperty FooterProperty = P.Of<ListView>("Footer", typeof(object), null, Reparent);
        internal static void Reparent(BindableObject b, object o, object n) { ((Element)b).RemoveChild(o as Element); ((Element)b).AddChild(n as Element); }
        public static readonly BindableProperty IsGroupingEnabledProperty = P.Of<ListView>("IsGroupingEnabled", typeof(bool), false);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate FooterTemplate { get; set; }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler<ItemVisibilityEventArgs> ItemDisappearing;
        public event EventHandler Refreshing;
        public event EventHandler<ScrollToRequestedEventArgs> ScrollToRequested;

        int IndexOf(object item) { int i = 0; if (ItemsSource != null) foreach (var x in ItemsSource) { if (Equals(x, item)) return i; i++; } return -1; }

        internal bool HasSelectionHandlers => ItemTapped != null || SelectionMode != ListViewSelectionMode.None && (ItemSelected != null || Behaviors.Count > 0 || GetBinding(SelectedItemProperty) != null);
        /// <summary>
        /// IsGroupingEnabled is not read here, so with grouping on, each group object becomes one
        /// row. Xamarin.Forms instead shows a header for each group followed by the group's items.
        /// </summary>
        internal List<(object item, Element view)> Realize() => realizer.Realize(ItemsSource, ItemTemplate, i => new TextCell { Text = i?.ToString() });

        internal void TapItem(object item)
        {
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            // The group argument is always null in this stub, even when grouping is enabled.
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, IndexOf(item)));
        }

        internal void Refresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            var c = RefreshCommand;
            if (c != null && c.CanExecute(null)) c.Execute(null);
        }

        public void BeginRefresh() => Refresh();
        public void EndRefresh() => IsRefreshing = false;
        public void ScrollTo(object item, ScrollToPosition position, bool animated) => ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, position));
        /// <summary>
        /// The group is dropped and the animated flag is ignored in both overloads, so scrolling to
        /// an item inside a group behaves as if the list were flat.
        /// </summary>
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated) => ScrollTo(item, position, animated);
        internal override IEnumerable<Element> VisualChildren => Realize().Select(x => x.view);
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class ItemsView : View
    {
        internal readonly ItemsRealizer realizer;
        public ItemsView() { realizer = new ItemsRealizer(this); }
        public static readonly BindableProperty ItemsSourceProperty = P.Of<ItemsView>("ItemsSource", typeof(IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty = P.Of<ItemsView>("ItemTemplate", typeof(DataTemplate));
        public static readonly BindableProperty EmptyViewProperty = P.Of<ItemsView>("EmptyView", typeof(object), null, ListView.Reparent);
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get; set; }
        public int RemainingItemsThreshold { get; set; } = -1;
        /// <summary>
        /// Nothing here ever executes this command or checks RemainingItemsThreshold, unlike
        /// Xamarin.Forms, which does so when scrolling comes within the threshold of the last item.
        /// </summary>
        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public object ItemsLayout { get; set; }
        public event EventHandler<ScrollToRequestedEventArgs> ScrollToRequested;
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) => ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, position));
        /// <summary>
        /// This overload does nothing in this stub, unlike Xamarin.Forms, where scrolling by index
        /// also raises ScrollToRequested.
        /// </summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
        internal List<(object item, Element view)> Realize() => realizer.Realize(ItemsSource, ItemTemplate, i => new Label { Text = i?.ToString() });
        internal override IEnumerable<Element> VisualChildren => Realize().Select(x => x.view);
    }

    public class SelectableItemsView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = P.Of<SelectableItemsView>("SelectionMode", typeof(SelectionMode), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).SendSelectionChanged(o, n));
        public static readonly BindableProperty SelectionChangedCommandProperty = P.Of<SelectableItemsView>("SelectionChangedCommand", typeof(ICommand));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = P.Of<SelectableItemsView>("SelectionChangedCommandParameter", typeof(object));
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        /// <summary>
        /// SelectedItems is a plain list here, so adding or removing items raises no
        /// SelectionChanged and runs no SelectionChangedCommand. Only SelectedItem changes raise
        /// them.
        /// </summary>
        public IList<object> SelectedItems { get; set; } = new List<object>();
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void SendSelectionChanged(object o, object n)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n }));
            var c = SelectionChangedCommand;
            if (c != null && c.CanExecute(SelectionChangedCommandParameter)) c.Execute(SelectionChangedCommandParameter);
        }
        internal bool HasSelectionHandlers => SelectionMode != SelectionMode.None;
    }

    public class StructuredItemsView : SelectableItemsView
    {
        public object Header { get; set; }
        public object Footer { get; set; }
    }

    public class CollectionView : StructuredItemsView { }

    public class RefreshView : ContentView
    {
        /// <summary>
        /// In this stub, setting IsRefreshing to true on its own neither raises Refreshing nor runs
        /// Command; only the internal Refresh does both. Xamarin.Forms does both whenever
        /// IsRefreshing becomes true.
        /// </summary>
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(RefreshView), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = P.Of<RefreshView>("Command", typeof(ICommand));
        public static readonly BindableProperty CommandParameterProperty = P.Of<RefreshView>("CommandParameter", typeof(object));
        public static readonly BindableProperty RefreshColorProperty = P.Of<RefreshView>("RefreshColor", typeof(Color), Color.Default);
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
        public event EventHandler Refreshing;
        internal void Refresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            var c = Command;
            if (c != null && c.CanExecute(CommandParameter)) c.Execute(CommandParameter);
        }
    }
}
