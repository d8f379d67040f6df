// Stand-in for Xamarin.Forms: Application, Page/ContentPage/NavigationPage, INavigation with real stacks, page lifecycle. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms.PlatformConfiguration;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;
        internal readonly List<Page> modalStack = new List<Page>();
        List<Page> visibleChain = new List<Page>();
        PropertiesStore properties;

        public Application() { UiLoop.Install(); Current = this; }

        public static Application Current { get => current; set => current = value; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                if (mainPage != null) RemoveChild(mainPage);
                foreach (var m in modalStack.ToList()) RemoveChild(m);
                modalStack.Clear();
                mainPage = value;
                if (value != null) AddChild(value);
                OnPropertyChanged(nameof(MainPage));
                Refresh();
            }
        }

        internal bool HasResources => resources != null;
        public ResourceDictionary Resources { get => resources ??= new ResourceDictionary(); set { resources = value; DynamicResources.Changed(); } }
        /// <summary>
        /// Properties is kept in a JSON file under the local app-data folder. Each value is stored
        /// with its assembly-qualified type name so that Load can deserialize it back to that type.
        /// </summary>
        public IDictionary<string, object> Properties => properties ??= PropertiesStore.Load();
        public Task SavePropertiesAsync() { (properties ??= PropertiesStore.Load()).Save(); return Task.CompletedTask; }
        public IReadOnlyList<Page> ModalStack => modalStack;
        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;
        public event EventHandler<Page> PageAppearing;
        public event EventHandler<Page> PageDisappearing;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        protected virtual void OnAppLinkRequestReceived(Uri uri) { }
        public void SendStart() { started = true; OnStart(); UpdateVisible(); }
        public void SendSleep() { OnSleep(); SavePropertiesAsync(); }
        public void SendResume() => OnResume();
        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        internal void PushModal(Page page)
        {
            modalStack.Add(page);
            AddChild(page);
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
            Refresh();
        }

        internal Page PopModal()
        {
            if (modalStack.Count == 0) return null;
            var p = modalStack[modalStack.Count - 1];
            modalStack.RemoveAt(modalStack.Count - 1);
            Refresh();
            RemoveChild(p);
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(p));
            return p;
        }

        // The pages shown now, outermost first (e.g. Shell, then the current tab's top page).
        internal List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            var p = modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : mainPage;
            while (p != null && !chain.Contains(p))
            {
                chain.Add(p);
                p = p.ShownChild();
            }
            return chain;
        }

        // Fires Disappearing/Appearing on the pages that stopped/started being shown.
        internal void UpdateVisible()
        {
            var now = VisibleChain();
            var before = visibleChain;
            visibleChain = now;
            foreach (var p in Enumerable.Reverse(before).Where(p => !now.Contains(p)).ToList()) { p.SendDisappearing(); PageDisappearing?.Invoke(this, p); }
            foreach (var p in now.Where(p => !before.Contains(p)).ToList()) { p.SendAppearing(); PageAppearing?.Invoke(this, p); }
        }

        internal static int SuspendRefresh;
        bool started, refreshPosted;

        // Before the app is started (SendStart) pages appear on the UI loop's next turn, as a phone shows them after launch.
        internal static void Refresh()
        {
            var app = Current;
            if (app == null || SuspendRefresh > 0) return;
            if (app.started) { app.UpdateVisible(); return; }
            if (app.refreshPosted) return;
            app.refreshPosted = true;
            UiLoop.Post(() => { app.refreshPosted = false; app.UpdateVisible(); });
        }

        // Application.Properties, saved as JSON in the app-data folder on every change.
        sealed class PropertiesStore : Dictionary<string, object>, IDictionary<string, object>
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "FenriNix", "properties.json");

            public static PropertiesStore Load()
            {
                var s = new PropertiesStore();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var e in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
                        {
                            var t = Type.GetType(e.Value.GetProperty("type").GetString()) ?? typeof(string);
                            s.Set(e.Name, e.Value.GetProperty("value").Deserialize(t));
                        }
                }
                catch (Exception ex) { XamlLog.Warn("properties.json: " + ex.Message); }
                return s;
            }

            void Set(string k, object v) => base[k] = v;

            public void Save()
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    var o = this.Where(kv => kv.Value != null).ToDictionary(kv => kv.Key, kv => new { type = kv.Value.GetType().AssemblyQualifiedName, value = kv.Value });
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(o, new JsonSerializerOptions { WriteIndented = true }));
                }
                catch (Exception ex) { XamlLog.Warn("properties.json: " + ex.Message); }
            }

            /// <summary>
            /// Each set, Add, Remove or Clear made through the dictionary interface writes the
            /// whole file at once. Xamarin.Forms instead persists Properties only on
            /// SavePropertiesAsync or when the app goes to sleep.
            /// </summary>
            object IDictionary<string, object>.this[string key] { get => base[key]; set { base[key] = value; Save(); } }
            void IDictionary<string, object>.Add(string key, object value) { Add(key, value); Save(); }
            bool IDictionary<string, object>.Remove(string key) { bool r = Remove(key); Save(); return r; }
            void ICollection<KeyValuePair<string, object>>.Clear() { Clear(); Save(); }
        }
    }

    public class ModalPushedEventArgs : EventArgs { public ModalPushedEventArgs(Page modal) { Modal = modal; } public Page Modal { get; } }
    public class ModalPoppedEventArgs : EventArgs { public ModalPoppedEventArgs(Page modal) { Modal = modal; } public Page Modal { get; } }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    // A stack of pages (NavigationPage, Shell section, or the implicit stack of a page shown without one).
    internal sealed class PageStack
    {
        public readonly Element Owner;
        public readonly List<Page> Pages = new List<Page>();
        public PageStack(Element owner) { Owner = owner; }
        public Page Top => Pages.Count > 0 ? Pages[Pages.Count - 1] : null;

        public void Push(Page page)
        {
            Pages.Add(page);
            if (page.Parent == null || page.Parent != Owner) { page.Parent = null; Owner.AddChild(page); }
            (Owner as NavigationPage)?.SendPushed(page);
            Application.Refresh();
        }

        public Page Pop()
        {
            if (Pages.Count <= 1) return null;
            var p = Pages[Pages.Count - 1];
            Pages.RemoveAt(Pages.Count - 1);
            Application.Refresh();
            if (p != Owner) Owner.RemoveChild(p);
            (Owner as NavigationPage)?.SendPopped(p);
            return p;
        }

        public void PopToRoot()
        {
            var removed = Pages.Skip(1).ToList();
            if (removed.Count == 0) return;
            Pages.RemoveRange(1, Pages.Count - 1);
            Application.Refresh();
            foreach (var p in removed) if (p != Owner) Owner.RemoveChild(p);
        }
    }

    internal sealed class NavigationProxy : INavigation
    {
        readonly Element element;
        NavigationProxy(Element e) { element = e; }
        public static INavigation For(Element e) => new NavigationProxy(e);

        PageStack Stack
        {
            get
            {
                Page lastPage = null;
                for (Element e = element; e != null; e = e.Parent)
                {
                    if (e is NavigationPage np) return np.stack;
                    if (e is ShellSection ss) return ss.PageStack;
                    if (e is Shell sh) return sh.CurrentStack ?? (sh.implicitStack ??= NewImplicit(sh));
                    if (e is Page p) { lastPage = p; if (p.implicitStack != null) return p.implicitStack; }
                    if (e is Application) break;
                }
                return lastPage == null ? null : lastPage.implicitStack = NewImplicit(lastPage);
            }
        }

        static PageStack NewImplicit(Page p) { var s = new PageStack(p); s.Pages.Add(p); return s; }

        public IReadOnlyList<Page> ModalStack => (IReadOnlyList<Page>)Application.Current?.modalStack ?? new Page[0];
        public IReadOnlyList<Page> NavigationStack => Stack?.Pages.ToList() ?? new List<Page>();
        /// <summary>
        /// A page whose "before" page is not in the stack is silently skipped here, unlike
        /// Xamarin.Forms, which throws an ArgumentException. No lifecycle refresh follows the
        /// insert.
        /// </summary>
        public void InsertPageBefore(Page page, Page before) { var s = Stack; int i = s.Pages.IndexOf(before); if (i >= 0) { s.Pages.Insert(i, page); s.Owner.AddChild(page); } }
        public void RemovePage(Page page) { var s = Stack; if (s.Pages.Remove(page)) { Application.Refresh(); s.Owner.RemoveChild(page); } }
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Task.FromResult(Stack?.Pop());
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(Application.Current?.PopModal());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) { Stack?.PopToRoot(); return Task.CompletedTask; }
        public Task PushAsync(Page page) => PushAsync(page, true);
        /// <summary>
        /// The animated flag is ignored by every push and pop in this stub, and each task is
        /// already complete when it is returned.
        /// </summary>
        public Task PushAsync(Page page, bool animated) { Stack?.Push(page); return Task.CompletedTask; }
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { Application.Current?.PushModal(page); return Task.CompletedTask; }
    }

    public class Page : VisualElement, IElementConfiguration<Page>
    {
        internal PageStack implicitStack;
        bool appeared;

        public static readonly BindableProperty TitleProperty = P.Of<Page>("Title", typeof(string));
        public static readonly BindableProperty IconImageSourceProperty = P.Of<Page>("IconImageSource", typeof(ImageSource));
        public static readonly BindableProperty PaddingProperty = P.Of<Page>("Padding", typeof(Thickness), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = P.Of<Page>("IsBusy", typeof(bool), false);
        public static readonly BindableProperty BackgroundImageSourceProperty = P.Of<Page>("BackgroundImageSource", typeof(ImageSource));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        public Page() { ToolbarItems = new ElementCollection<ToolbarItem>(this); }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public void SendAppearing()
        {
            if (appeared) return;
            appeared = true;
            // The page is laid out at a fixed 411 by 731 size before OnAppearing. Xamarin.Forms
            // sizes pages from the platform window instead.
            Layout(Screen.Width, Screen.Height);
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!appeared) return;
            appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();
        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);

        // The page shown inside this one (navigation top, current tab), or null.
        internal virtual Page ShownChild() => implicitStack != null && implicitStack.Pages.Count > 1 ? implicitStack.Top : null;

        public Task DisplayAlert(string title, string message, string cancel) => TextScreen.ShowDialog(title, message, cancel);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var r = await TextScreen.ShowDialog(title, message, accept, cancel);
            return r != null && r == accept;
        }

        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var all = (buttons ?? new string[0]).Concat(new[] { destruction, cancel }).Where(b => b != null).ToArray();
            var r = await TextScreen.ShowDialog(title, null, all);
            return r ?? cancel;
        }

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
            => TextScreen.ShowDialog(title, message, accept, cancel).ContinueWith(t => t.Result == accept ? initialValue : null, TaskScheduler.FromCurrentSynchronizationContext());

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);

        internal static class Screen { public const double Width = 411, Height = 731; }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { ((Element)b).RemoveChild(o as Element); ((Element)b).AddChild(n as Element); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> VisualChildren => Content != null ? new Element[] { Content } : Enumerable.Empty<Element>();
    }

    public class NavigationEventArgs : EventArgs { public NavigationEventArgs(Page page) { Page = page; } public Page Page { get; } }

    public class NavigationPage : Page
    {
        internal readonly PageStack stack;
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = P.Of<NavigationPage>("BarBackgroundColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = P.Of<NavigationPage>("BarTextColor", typeof(Color), Color.Default);

        public NavigationPage() { stack = new PageStack(this); }
        public NavigationPage(Page root) : this() { stack.Pages.Add(root); AddChild(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => stack.Top;
        public Page RootPage => stack.Pages.FirstOrDefault();
        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        /// <summary>
        /// PoppedToRoot is declared but never raised in this stub, unlike Xamarin.Forms, which
        /// raises it after PopToRootAsync removes pages.
        /// </summary>
        public event EventHandler<NavigationEventArgs> PoppedToRoot;
        internal void SendPushed(Page p) => Pushed?.Invoke(this, new NavigationEventArgs(p));
        internal void SendPopped(Page p) => Popped?.Invoke(this, new NavigationEventArgs(p));

        public Task PushAsync(Page page) => Navigation.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Navigation.PushAsync(page, animated);
        public Task<Page> PopAsync() => Navigation.PopAsync();
        public Task<Page> PopAsync(bool animated) => Navigation.PopAsync(animated);
        public Task PopToRootAsync() => Navigation.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Navigation.PopToRootAsync(animated);

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        internal override Page ShownChild() => CurrentPage;
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        { Text = name; IconImageSource = icon; Order = order; Priority = priority; if (activated != null) Clicked += (s, e) => activated(); }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }
}
