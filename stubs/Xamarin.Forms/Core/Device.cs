// Stand-in for Xamarin.Forms: Device, dispatcher, MessagingCenter, DependencyService, Command, animations, misc attached props. Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";
        public const string GTK = "GTK";
        public const string Tizen = "Tizen";
        public const string WPF = "WPF";
        /// <summary>
        /// RuntimePlatform always gives Android and Idiom always Phone in this stub, whereas
        /// Xamarin.Forms reports the platform and device type it is running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static bool IsInvokeRequired => !UiLoop.IsUiThread;
        public static void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => UiLoop.StartTimer(interval, callback);
        /// <summary>
        /// OpenUri only writes the address to the text screen's log here, whereas Xamarin.Forms
        /// hands the URI to the platform to open.
        /// </summary>
        public static void OpenUri(Uri uri) => TextScreen.Log("[browser] " + uri);

        public static Task InvokeOnMainThreadAsync(Action action)
            => InvokeOnMainThreadAsync<object>(() => { action(); return null; });
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            UiLoop.Post(() => { try { tcs.SetResult(func()); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
            => InvokeOnMainThreadAsync<object>(async () => { await funcTask(); return null; });
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            var tcs = new TaskCompletionSource<T>();
            UiLoop.Post(async () => { try { tcs.SetResult(await funcTask()); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        /// <summary>
        /// Every overload returns one fixed size per NamedSize and ignores the target element or
        /// type and the old-sizes flag, unlike Xamarin.Forms, where the size depends on the
        /// platform and the element.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType) => NamedSizes.Get(size);
        public static double GetNamedSize(NamedSize size, Element targetElement) => NamedSizes.Get(size);
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => NamedSizes.Get(size);
    }

    internal static class NamedSizes
    {
        public static double Get(NamedSize s) => s switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
        };
    }

    public interface IDispatcher
    {
        void BeginInvokeOnMainThread(Action action);
        bool IsInvokeRequired { get; }
    }

    internal sealed class UiDispatcher : IDispatcher
    {
        public static readonly UiDispatcher Instance = new UiDispatcher();
        public void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);
        public bool IsInvokeRequired => !UiLoop.IsUiThread;
    }

    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        sealed class Sub
        {
            public WeakReference Subscriber; public Delegate Strong; public MethodInfo Method; public object Source;
            public void Invoke(object sender, object args, bool withArgs)
            {
                var target = Subscriber.Target;
                if (target == null) return;
                object[] a = withArgs ? new[] { sender, args } : new[] { sender };
                if (Strong != null) Strong.DynamicInvoke(a); else Method.Invoke(Method.IsStatic ? null : target, a);
            }
        }

        static readonly Dictionary<(string, Type, Type), List<Sub>> subs = new Dictionary<(string, Type, Type), List<Sub>>();
        public static IMessagingCenter Instance { get; } = new MessagingCenter();

        /// <summary>
        /// A null callback fails here at cb.Target with a NullReferenceException, whereas
        /// Xamarin.Forms checks the callback and throws ArgumentNullException.
        /// </summary>
        static void Add(string message, Type s, Type a, object subscriber, Delegate cb, object source)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            var sub = new Sub { Subscriber = new WeakReference(subscriber), Source = source };
            if (cb.Target == subscriber) sub.Method = cb.Method; else sub.Strong = cb;
            lock (subs) { if (!subs.TryGetValue((message, s, a), out var l)) subs[(message, s, a)] = l = new List<Sub>(); l.Add(sub); }
        }

        /// <summary>
        /// The sender is not checked, so a null sender still reaches subscribers that have no
        /// source filter, whereas Xamarin.Forms throws ArgumentNullException for a null sender.
        /// </summary>
        static void Fire(string message, Type s, Type a, object sender, object args, bool withArgs)
        {
            List<Sub> l;
            lock (subs) { if (!subs.TryGetValue((message, s, a), out l)) return; l.RemoveAll(x => !x.Subscriber.IsAlive); l = l.ToList(); }
            foreach (var x in l)
                if (x.Source == null || ReferenceEquals(x.Source, sender))
                    try { x.Invoke(sender, args, withArgs); } catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static void Remove(string message, Type s, Type a, object subscriber)
        {
            lock (subs) if (subs.TryGetValue((message, s, a), out var l)) l.RemoveAll(x => !x.Subscriber.IsAlive || ReferenceEquals(x.Subscriber.Target, subscriber));
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Fire(message, typeof(TSender), typeof(TArgs), sender, args, true);
        public static void Send<TSender>(TSender sender, string message) where TSender : class => Fire(message, typeof(TSender), null, sender, null, false);
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class => Add(message, typeof(TSender), typeof(TArgs), subscriber, callback, source);
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class => Add(message, typeof(TSender), null, subscriber, callback, source);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(message, typeof(TSender), typeof(TArgs), subscriber);
        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(message, typeof(TSender), null, subscriber);

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args) => Send(sender, message, args);
        void IMessagingCenter.Send<TSender>(TSender sender, string message) => Send(sender, message);
        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source) => Subscribe(subscriber, message, callback, source);
        void IMessagingCenter.Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source) => Subscribe(subscriber, message, callback, source);
        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message) => Unsubscribe<TSender, TArgs>(subscriber, message);
        void IMessagingCenter.Unsubscribe<TSender>(object subscriber, string message) => Unsubscribe<TSender>(subscriber, message);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { HandlerType = handler; TargetType = target; }
        public Type HandlerType { get; }
        public Type TargetType { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportFontAttribute : Attribute
    {
        public ExportFontAttribute(string fontFileName) { FontFileName = fontFileName; }
        public string FontFileName { get; }
        public string Alias { get; set; }
    }

    public static class DependencyService
    {
        static readonly List<Type> types = new List<Type>();
        static readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        static void Scan()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(a) || a.IsDynamic) continue;
                try { foreach (var d in a.GetCustomAttributes<DependencyAttribute>()) if (!types.Contains(d.Implementor)) types.Add(d.Implementor); } catch { }
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (types)
            {
                if (singletons.TryGetValue(typeof(T), out var s)) return (T)s;
                Scan();
                var impl = types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (impl == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl, true);
                if (!singletons.TryGetValue(impl, out var inst)) singletons[impl] = inst = Activator.CreateInstance(impl, true);
                singletons[typeof(T)] = inst;
                return (T)inst;
            }
        }

        public static void Register<T>() where T : class { lock (types) types.Add(typeof(T)); }
        public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (types) types.Insert(0, typeof(TImpl)); }
        public static void RegisterSingleton<T>(T instance) where T : class { lock (types) singletons[typeof(T)] = instance; }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        /// <summary>
        /// There is no null check on execute, so a null action fails only when Execute runs,
        /// whereas the Xamarin.Forms Command constructors throw ArgumentNullException at once.
        /// </summary>
        public Command(Action<object> execute) { this.execute = execute; }
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { this.canExecute = canExecute; }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// A parameter that is not a T reaches the callbacks as default(T) here, whereas
        /// Xamarin.Forms skips execute and reports CanExecute as false for such a parameter.
        /// </summary>
        public Command(Action<T> execute) : base(o => execute(o is T t ? t : default(T))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(o is T t ? t : default(T)), o => canExecute(o is T t ? t : default(T))) { }
    }

    // Animations finish at once: the end value is set now and the task completes (false = not cancelled) on the UI loop's next turn.
    public static class ViewExtensions
    {
        static Task<bool> Done()
        {
            var tcs = new TaskCompletionSource<bool>();
            UiLoop.StartTimer(TimeSpan.Zero, () => { tcs.TrySetResult(false); return false; });
            return tcs.Task;
        }
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) { view.TranslationX = x; view.TranslationY = y; return Done(); }
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done(); }
        public static Task<bool> RelScaleTo(this VisualElement view, double dscale, uint length = 250, Easing easing = null) { view.Scale += dscale; return Done(); }
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done(); }
        /// <summary>
        /// RotateTo, RelRotateTo, RotateYTo and LayoutTo change nothing on the view in this stub,
        /// whereas Xamarin.Forms sets Rotation, RotationY or the bounds.
        /// </summary>
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done();
        public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null) => Done();
        public static Task<bool> RotateXTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.RotationX = rotation; return Done(); }
        public static Task<bool> RotateYTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done();
        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) => Done();
        /// <summary>
        /// This body is empty, whereas Xamarin.Forms stops the view's running animations.
        /// </summary>
        public static void CancelAnimations(VisualElement view) { }
    }

    public static class AutomationProperties
    {
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(AutomationProperties), null);
        public static readonly BindableProperty HelpTextProperty = BindableProperty.CreateAttached("HelpText", typeof(string), typeof(AutomationProperties), null);
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool?), typeof(AutomationProperties), null);
        public static readonly BindableProperty LabeledByProperty = BindableProperty.CreateAttached("LabeledBy", typeof(VisualElement), typeof(AutomationProperties), null);
        public static string GetName(BindableObject b) => (string)b.GetValue(NameProperty);
        public static void SetName(BindableObject b, string value) => b.SetValue(NameProperty, value);
        public static string GetHelpText(BindableObject b) => (string)b.GetValue(HelpTextProperty);
        public static void SetHelpText(BindableObject b, string value) => b.SetValue(HelpTextProperty, value);
        public static bool? GetIsInAccessibleTree(BindableObject b) => (bool?)b.GetValue(IsInAccessibleTreeProperty);
        public static void SetIsInAccessibleTree(BindableObject b, bool? value) => b.SetValue(IsInAccessibleTreeProperty, value);
    }

    public static class CompressedLayout
    {
        public static readonly BindableProperty IsHeadlessProperty = BindableProperty.CreateAttached("IsHeadless", typeof(bool), typeof(CompressedLayout), false);
        public static bool GetIsHeadless(BindableObject b) => (bool)b.GetValue(IsHeadlessProperty);
        public static void SetIsHeadless(BindableObject b, bool value) => b.SetValue(IsHeadlessProperty, value);
    }

    internal static class XamlLog
    {
        static readonly HashSet<string> seen = new HashSet<string>();
        public static void Warn(string message)
        {
            lock (seen) if (!seen.Add(message)) return;
            Console.Error.WriteLine("[forms] " + message);
        }
    }

    public interface IConfigPlatform { }
    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }

    internal sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformElementConfiguration(TElement element) { Element = element; }
        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        /// <summary>
        /// Nothing in this stub fills SafeAreaInsets, so it keeps its default unless it is set,
        /// whereas on iOS Xamarin.Forms sets it from the device's safe area.
        /// </summary>
        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.CreateAttached("SafeAreaInsets", typeof(Thickness), typeof(Page), default(Thickness));
        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value) { SetUseSafeArea(config.Element, value); return config; }
        public static bool UsingSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config) => GetUseSafeArea(config.Element);
        public static Thickness SafeAreaInsets(this IPlatformElementConfiguration<iOS, FormsElement> config) => (Thickness)config.Element.GetValue(SafeAreaInsetsProperty);
    }
}
