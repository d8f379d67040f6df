// Stand-in for Xamarin.Forms: Shell (items, tabs, contents), routes, GoToAsync with query properties. Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class BaseShellItem : Element
    {
        public static readonly BindableProperty TitleProperty = P.Of<BaseShellItem>("Title", typeof(string));
        public static readonly BindableProperty IconProperty = P.Of<BaseShellItem>("Icon", typeof(ImageSource));
        public static readonly BindableProperty FlyoutIconProperty = P.Of<BaseShellItem>("FlyoutIcon", typeof(ImageSource));
        public static readonly BindableProperty IsEnabledProperty = P.Of<BaseShellItem>("IsEnabled", typeof(bool), true);
        public static readonly BindableProperty IsVisibleProperty = P.Of<BaseShellItem>("IsVisible", typeof(bool), true);
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource FlyoutIcon { get => (ImageSource)GetValue(FlyoutIconProperty); set => SetValue(FlyoutIconProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public string Route { get => Routing.GetRoute(this); set => Routing.SetRoute(this, value); }
        internal virtual IEnumerable<BaseShellItem> SubItems => Enumerable.Empty<BaseShellItem>();
    }

    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        Page page;
        public static readonly BindableProperty ContentProperty = P.Of<ShellContent>("Content", typeof(object));
        public static readonly BindableProperty ContentTemplateProperty = P.Of<ShellContent>("ContentTemplate", typeof(DataTemplate));
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        internal Page GetOrCreatePage()
        {
            if (page != null) return page;
            page = Content as Page ?? ContentTemplate?.CreateContent() as Page;
            if (page != null) { if (page.Parent != null) page.Parent = null; AddChild(page); }
            return page;
        }

        public static implicit operator ShellContent(TemplatedPage page) => new ShellContent { Content = page };
        public static implicit operator ShellContent(ContentPage page) => new ShellContent { Content = page };
    }

    public class TemplatedPage : Page { }

    [ContentProperty("Items")]
    public class ShellSection : BaseShellItem
    {
        PageStack stack;
        ShellContent current;
        public ShellSection() { Items = new ElementCollection<ShellContent>(this); }
        public IList<ShellContent> Items { get; }
        public ShellContent CurrentItem { get => current ?? Items.FirstOrDefault(); set { current = value; OnPropertyChanged(); Application.Refresh(); } }
        public IReadOnlyList<Page> Stack => PageStack.Pages;
        internal override IEnumerable<BaseShellItem> SubItems => Items;

        internal PageStack PageStack
        {
            get
            {
                stack ??= new PageStack(this);
                var root = CurrentItem?.GetOrCreatePage();
                if (root != null) { if (stack.Pages.Count == 0) stack.Pages.Add(root); else stack.Pages[0] = root; }
                return stack;
            }
        }

        public static implicit operator ShellSection(ShellContent shellContent) { var s = new ShellSection(); s.Items.Add(shellContent); return s; }
        public static implicit operator ShellSection(TemplatedPage page) => (ShellContent)page;
        public static implicit operator ShellSection(ContentPage page) => (ShellContent)page;
    }

    public class Tab : ShellSection { }

    [ContentProperty("Items")]
    public class ShellItem : BaseShellItem
    {
        ShellSection current;
        public ShellItem() { Items = new ElementCollection<ShellSection>(this); }
        public IList<ShellSection> Items { get; }
        public ShellSection CurrentItem { get => current != null && Items.Contains(current) ? current : Items.FirstOrDefault(i => i.IsVisible); set { current = value; OnPropertyChanged(); Application.Refresh(); } }
        internal override IEnumerable<BaseShellItem> SubItems => Items;

        public static implicit operator ShellItem(ShellSection shellSection) { var i = new ShellItem(); i.Items.Add(shellSection); return i; }
        public static implicit operator ShellItem(ShellContent shellContent) => (ShellSection)shellContent;
        public static implicit operator ShellItem(TemplatedPage page) => (ShellSection)(ShellContent)page;
        public static implicit operator ShellItem(ContentPage page) => (ShellSection)(ShellContent)page;
    }

    public class TabBar : ShellItem { }
    public class FlyoutItem : ShellItem { }

    public class ShellNavigationState
    {
        public ShellNavigationState() { }
        public ShellNavigationState(string location) { Location = new Uri(location ?? "", UriKind.RelativeOrAbsolute); }
        public ShellNavigationState(Uri location) { Location = location; }
        public Uri Location { get; set; }
        public static implicit operator ShellNavigationState(string value) => new ShellNavigationState(value);
        public static implicit operator ShellNavigationState(Uri uri) => new ShellNavigationState(uri);
        public override string ToString() => Location?.OriginalString;
    }

    public enum ShellNavigationSource { Unknown, Push, Pop, PopToRoot, Insert, Remove, ShellItemChanged, ShellSectionChanged, ShellContentChanged }

    public class ShellNavigatingEventArgs : EventArgs
    {
        public ShellNavigatingEventArgs(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source, bool canCancel)
        { Current = current; Target = target; Source = source; CanCancel = canCancel; }
        public ShellNavigationState Current { get; }
        public ShellNavigationState Target { get; }
        public ShellNavigationSource Source { get; }
        public bool CanCancel { get; }
        public bool Cancelled { get; private set; }
        /// <summary>
        /// Cancel returns nothing in this stub, while in Xamarin.Forms it returns whether the
        /// cancellation was accepted (false when CanCancel is false).
        /// </summary>
        public void Cancel() { if (CanCancel) Cancelled = true; }
    }

    public class ShellNavigatedEventArgs : EventArgs
    {
        public ShellNavigatedEventArgs(ShellNavigationState previous, ShellNavigationState current, ShellNavigationSource source) { Previous = previous; Current = current; Source = source; }
        public ShellNavigationState Previous { get; }
        public ShellNavigationState Current { get; }
        public ShellNavigationSource Source { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryPropertyAttribute : Attribute
    {
        public QueryPropertyAttribute(string name, string queryId) { Name = name; QueryId = queryId; }
        public string Name { get; }
        public string QueryId { get; }
    }

    public interface IQueryAttributable { void ApplyQueryAttributes(IDictionary<string, string> query); }

    public static class Routing
    {
        static readonly Dictionary<string, Type> routes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        public static readonly BindableProperty RouteProperty = BindableProperty.CreateAttached("Route", typeof(string), typeof(Routing), null);
        /// <summary>
        /// Registering a route again silently replaces its page type here, while Xamarin.Forms
        /// throws an ArgumentException when a route is registered a second time for a different
        /// type.
        /// </summary>
        public static void RegisterRoute(string route, Type type) { routes[route.Trim('/')] = type; }
        public static void UnRegisterRoute(string route) => routes.Remove(route.Trim('/'));
        public static string GetRoute(BindableObject obj) => (string)obj.GetValue(RouteProperty);
        public static void SetRoute(BindableObject obj, string value) => obj.SetValue(RouteProperty, value);
        internal static Type Find(string route) => routes.TryGetValue(route, out var t) ? t : null;
    }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        ShellItem current;

        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty NavBarHasShadowProperty = BindableProperty.CreateAttached("NavBarHasShadow", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty FlyoutBehaviorProperty = BindableProperty.CreateAttached("FlyoutBehavior", typeof(FlyoutBehavior), typeof(Shell), FlyoutBehavior.Flyout);
        public static readonly BindableProperty FlyoutIsPresentedProperty = P.Of<Shell>("FlyoutIsPresented", typeof(bool), false);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null);

        public Shell() { Items = new ElementCollection<ShellItem>(this); }

        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<ShellItem> Items { get; }
        public ShellItem CurrentItem { get => current != null && Items.Contains(current) ? current : Items.FirstOrDefault(i => i.IsVisible); set { current = value; OnPropertyChanged(); Application.Refresh(); } }
        public bool FlyoutIsPresented { get => (bool)GetValue(FlyoutIsPresentedProperty); set => SetValue(FlyoutIsPresentedProperty, value); }
        public FlyoutBehavior FlyoutBehavior { get => (FlyoutBehavior)GetValue(FlyoutBehaviorProperty); set => SetValue(FlyoutBehaviorProperty, value); }
        /// <summary>
        /// FlyoutHeader is a plain property in this stub, so bindings and styles cannot set it,
        /// unlike Xamarin.Forms, where it is backed by a bindable property.
        /// </summary>
        public object FlyoutHeader { get; set; }
        public ShellNavigationState CurrentState => new ShellNavigationState(BuildLocation());
        public event EventHandler<ShellNavigatingEventArgs> Navigating;
        public event EventHandler<ShellNavigatedEventArgs> Navigated;

        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);

        internal ShellSection CurrentSection => CurrentItem?.CurrentItem;
        internal PageStack CurrentStack => CurrentSection?.PageStack;
        internal override Page ShownChild() => CurrentStack?.Top;

        string BuildLocation() => "//" + string.Join("/", LocationRoutes());

        // Switches to a tab; tapping the current tab pops it to its root.
        internal void SelectSection(ShellSection section)
        {
            var item = Items.FirstOrDefault(i => i.Items.Contains(section));
            if (item == null) return;
            var prev = CurrentState;
            if (CurrentItem == item && item.CurrentItem == section) section.PageStack.PopToRoot();
            else { current = item; item.CurrentItem = section; }
            Application.Refresh();
            Navigated?.Invoke(this, new ShellNavigatedEventArgs(prev, CurrentState, ShellNavigationSource.ShellSectionChanged));
        }

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true);

        /// <summary>
        /// The animate argument is ignored and the returned task is already complete when the call
        /// returns, so callers never wait on a transition, unlike Xamarin.Forms, where navigation
        /// is asynchronous and may animate.
        /// </summary>
        public Task GoToAsync(ShellNavigationState state, bool animate)
        {
            string loc = state?.Location?.OriginalString ?? "";
            string query = null;
            int q = loc.IndexOf('?');
            if (q >= 0) { query = loc.Substring(q + 1); loc = loc.Substring(0, q); }
            var prev = CurrentState;
            // Navigating and Navigated always report ShellNavigationSource.Unknown here, whereas
            // Xamarin.Forms reports the kind of navigation, such as Push, Pop or ShellItemChanged.
            var nav = new ShellNavigatingEventArgs(prev, state, ShellNavigationSource.Unknown, true);
            Navigating?.Invoke(this, nav);
            if (nav.Cancelled) return Task.CompletedTask;

            Application.SuspendRefresh++;
            try
            {
                var segs = loc.Split('/').Where(s => s.Length > 0).ToList();
                int i = 0;
                if (loc.StartsWith("//") || (segs.Count > 0 && FindShellElement(this, segs[0]) != null && Routing.Find(segs[0]) == null))
                {
                    BaseShellItem scope = null, last = null;
                    while (i < segs.Count)
                    {
                        var found = FindShellElement((Element)scope ?? this, segs[i]);
                        if (found == null) break;
                        last = scope = found; i++;
                    }
                    if (last == null && loc.StartsWith("//")) throw new ArgumentException("unable to figure out route for: " + loc);
                    if (last != null) Activate(last);
                }
                var stack = CurrentStack;
                var context = LocationRoutes();
                bool pushed = false;
                while (i < segs.Count)
                {
                    var seg = segs[i];
                    if (seg == "..") { stack?.Pop(); context = LocationRoutes(); i++; continue; }
                    if (seg == ".") { i++; continue; }
                    var type = MatchRoute(context, segs, i, out int len);
                    if (type == null)
                    {
                        if (context.Count > 0 && string.Equals(context[context.Count - 1], seg, StringComparison.OrdinalIgnoreCase) && i < segs.Count - 1) { i++; continue; }
                        throw new ArgumentException("unable to figure out route for: " + loc);
                    }
                    var route = string.Join("/", segs.Skip(i).Take(len));
                    var page = (Page)Activator.CreateInstance(type);
                    Routing.SetRoute(page, route);
                    ApplyQuery(page, query);
                    stack?.Push(page);
                    context.AddRange(segs.Skip(i).Take(len));
                    pushed = true;
                    i += len;
                }
                if (!pushed) ApplyQuery(stack?.Top, query);
            }
            finally { Application.SuspendRefresh--; }
            Application.Refresh();
            Navigated?.Invoke(this, new ShellNavigatedEventArgs(prev, CurrentState, ShellNavigationSource.Unknown));
            return Task.CompletedTask;
        }

        // Routes of the current location: shell item/section/content routes, then the pushed pages' routes.
        List<string> LocationRoutes()
        {
            var parts = new List<string>();
            var item = CurrentItem; var sec = item?.CurrentItem; var con = sec?.CurrentItem;
            foreach (var e in new BaseShellItem[] { item, sec, con }) if (!string.IsNullOrEmpty(e?.Route)) parts.Add(e.Route);
            if (sec != null) foreach (var p in sec.PageStack.Pages.Skip(1)) parts.AddRange((Routing.GetRoute(p) ?? p.GetType().Name).Split('/'));
            return parts;
        }

        // The registered route matching the most segments from segs[i], tried with the longest suffix of the context first.
        static Type MatchRoute(List<string> context, List<string> segs, int i, out int len)
        {
            for (int j = segs.Count; j > i; j--)
            {
                var key = string.Join("/", segs.Skip(i).Take(j - i));
                for (int k = 0; k <= context.Count; k++)
                {
                    var t = Routing.Find(string.Join("/", context.Skip(k).Concat(new[] { key })));
                    if (t != null) { len = j - i; return t; }
                }
            }
            len = 0;
            return null;
        }

        void Activate(BaseShellItem target)
        {
            ShellContent content = target as ShellContent;
            ShellSection section = target as ShellSection ?? content?.Parent as ShellSection;
            ShellItem item = target as ShellItem ?? section?.Parent as ShellItem;
            if (item == null) return;
            section ??= item.CurrentItem;
            current = item;
            if (section != null) { item.CurrentItem = section; if (content != null) section.CurrentItem = content; section.PageStack.PopToRoot(); }
        }

        static BaseShellItem FindShellElement(Element scope, string route)
        {
            IEnumerable<BaseShellItem> children = scope is Shell s ? s.Items : (scope as BaseShellItem)?.SubItems ?? Enumerable.Empty<BaseShellItem>();
            var queue = new Queue<BaseShellItem>(children);
            var byTitle = (BaseShellItem)null;
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (string.Equals(c.Route, route, StringComparison.OrdinalIgnoreCase)) return c;
                if (byTitle == null && string.IsNullOrEmpty(c.Route) && string.Equals(c.Title, route, StringComparison.OrdinalIgnoreCase)) byTitle = c;
                foreach (var x in c.SubItems) queue.Enqueue(x);
            }
            return byTitle;
        }

        internal static void ApplyQuery(Page page, string query)
        {
            if (page == null || string.IsNullOrEmpty(query)) return;
            var dict = new Dictionary<string, string>();
            foreach (var kv in query.Split('&').Where(s => s.Length > 0))
            {
                int e = kv.IndexOf('=');
                string k = Uri.UnescapeDataString(e < 0 ? kv : kv.Substring(0, e)), v = e < 0 ? "" : Uri.UnescapeDataString(kv.Substring(e + 1).Replace('+', ' '));
                dict[k] = v;
            }
            foreach (var target in new[] { page, page.BindingContext }.Where(t => t != null).Distinct())
            {
                foreach (var a in target.GetType().GetCustomAttributes<QueryPropertyAttribute>(true))
                    if (dict.TryGetValue(a.QueryId, out var v))
                    {
                        var pi = Reflect.Prop(target.GetType(), a.Name) ?? target.GetType().GetProperty(a.Name, BindingFlags.NonPublic | BindingFlags.Instance);
                        pi?.SetValue(target, ValueConverter.ConvertTo(v, pi.PropertyType));
                    }
                (target as IQueryAttributable)?.ApplyQueryAttributes(dict);
            }
        }

        /// <summary>
        /// The hardware back button is never handled here, so nothing is popped, unlike
        /// Xamarin.Forms Shell, which pops the current section's stack when it holds more than its
        /// root page.
        /// </summary>
        protected override bool OnBackButtonPressed() => false;
    }
}
