// Stand-in for Prism (Prism.Core + Prism.Forms): BindableBase, DelegateCommand, navigation parameters, behaviors. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName)) return false;
            onChanged?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        readonly HashSet<string> observed = new HashSet<string>();
        public event EventHandler CanExecuteChanged;
        public event EventHandler IsActiveChanged;
        bool isActive;
        public bool IsActive { get => isActive; set { if (isActive != value) { isActive = value; IsActiveChanged?.Invoke(this, EventArgs.Empty); } } }

        /// <summary>
        /// Raises the event directly on the calling thread, while Prism posts it to the
        /// synchronization context captured when the command was created.
        /// </summary>
        protected virtual void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public void RaiseCanExecuteChanged() => OnCanExecuteChanged();
        protected abstract void Execute(object parameter);
        protected abstract bool CanExecute(object parameter);
        void ICommand.Execute(object parameter) => Execute(parameter);
        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        // Raises CanExecuteChanged when the observed property (e.g. () => IsBusy) changes on its owner.
        protected internal void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            // A body that is not a member access is silently ignored. Only the last member's
            // owner, evaluated once here, is watched: for () => Model.Name, assigning a new Model
            // later is not seen, while Prism follows the whole property chain.
            if (!(propertyExpression.Body is MemberExpression m)) return;
            if (!observed.Add(m.ToString())) throw new ArgumentException(m + " is already being observed.");
            var owner = m.Expression == null ? null : Expression.Lambda<Func<object>>(Expression.Convert(m.Expression, typeof(object))).Compile()();
            if (owner is INotifyPropertyChanged npc)
                npc.PropertyChanged += (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == m.Member.Name) RaiseCanExecuteChanged(); };
        }

        /// <summary>
        /// More lenient than Prism, which casts straight to T. Here a string is passed to
        /// Convert.ChangeType with invariant culture when T is primitive, enum or nullable, so "5"
        /// becomes 5 for int, and an empty string becomes null for int?.
        /// </summary>
        internal static object Cast(object parameter, Type t)
        {
            if (parameter == null || t.IsInstanceOfType(parameter)) return parameter;
            if (parameter is string s && (t.IsPrimitive || t.IsEnum || Nullable.GetUnderlyingType(t) != null)) return s.Length == 0 ? null : ValueConverter2.To(s, t);
            throw new InvalidCastException("Unable to cast object of type '" + parameter.GetType() + "' to type '" + t + "'.");
        }
    }

    internal static class ValueConverter2
    {
        public static object To(string s, Type t) => Convert.ChangeType(s, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action execute;
        Func<bool> canExecute;
        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }
        public void Execute() => execute();
        public bool CanExecute() => canExecute();
        protected override void Execute(object parameter) => Execute();
        protected override bool CanExecute(object parameter) => CanExecute();
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression) { ObservesPropertyInternal(propertyExpression); return this; }
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression) { canExecute = canExecuteExpression.Compile(); ObservesPropertyInternal(canExecuteExpression); return this; }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> execute;
        Func<T, bool> canExecute;
        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, o => true) { }
        /// <summary>
        /// Accepts a non-nullable value type as T, while Prism's constructor throws
        /// InvalidCastException for such a T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }
        public void Execute(T parameter) => execute(parameter);
        public bool CanExecute(T parameter) => canExecute(parameter);
        protected override void Execute(object parameter) => execute((T)Cast(parameter, typeof(T)));
        protected override bool CanExecute(object parameter) => canExecute((T)Cast(parameter, typeof(T)));
        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression) { ObservesPropertyInternal(propertyExpression); return this; }
        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression) { var f = canExecuteExpression.Compile(); canExecute = _ => f(); ObservesPropertyInternal(canExecuteExpression); return this; }
    }
}

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();
        protected ParametersBase() { }
        protected ParametersBase(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;
            foreach (var kv in query.TrimStart('?').Split('&').Where(s => s.Length > 0))
            {
                int e = kv.IndexOf('=');
                Add(Uri.UnescapeDataString(e < 0 ? kv : kv.Substring(0, e)), e < 0 ? "" : Uri.UnescapeDataString(kv.Substring(e + 1)));
            }
        }
        public object this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;
        public int Count => entries.Count;
        public IEnumerable<string> Keys => entries.Select(e => e.Key);
        public void Add(string key, object value) => entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => entries.Any(e => e.Key == key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        static T ConvertValue<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum) return (T)(value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value));
            if (value is IConvertible) return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return (T)value;
        }

        public T GetValue<T>(string key) => ContainsKey(key) ? ConvertValue<T>(this[key]) : default(T);
        public IEnumerable<T> GetValues<T>(string key) => entries.Where(e => e.Key == key).Select(e => ConvertValue<T>(e.Value));
        public bool TryGetValue<T>(string key, out T value)
        {
            if (ContainsKey(key)) { try { value = ConvertValue<T>(this[key]); return true; } catch { } }
            value = default(T);
            return false;
        }

        public override string ToString()
            => entries.Count == 0 ? "" : "?" + string.Join("&", entries.Select(e => Uri.EscapeDataString(e.Key) + "=" + Uri.EscapeDataString(e.Value?.ToString() ?? "")));
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        System.Threading.Tasks.Task DisplayAlertAsync(string title, string message, string cancelButton);
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        int Count { get; }
        IEnumerable<string> Keys { get; }
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
        bool TryGetValue<T>(string key, out T value);
        object this[string key] { get; }
    }

    public class NavigationParameters : Prism.Common.ParametersBase, INavigationParameters
    {
        public NavigationParameters() { }
        public NavigationParameters(string query) : base(query) { }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware { }
}

namespace Prism.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            if (bindable.BindingContext != null) BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e) => OnBindingContextChanged();
        protected override void OnBindingContextChanged() { base.OnBindingContextChanged(); if (AssociatedObject != null && BindingContext != AssociatedObject.BindingContext) BindingContext = AssociatedObject.BindingContext; }
    }

    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Rehook((string)o));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterParameterProperty = BindableProperty.Create(nameof(EventArgsConverterParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }
        public object EventArgsConverterParameter { get => GetValue(EventArgsConverterParameterProperty); set => SetValue(EventArgsConverterParameterProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); Hook(EventName); }
        protected override void OnDetachingFrom(BindableObject bindable) { Unhook(); base.OnDetachingFrom(bindable); }

        void Rehook(string old) { if (AssociatedObject == null) return; Unhook(); Hook(EventName); }

        void Hook(string name)
        {
            if (AssociatedObject == null || string.IsNullOrEmpty(name)) return;
            eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name) ?? throw new ArgumentException("EventToCommandBehavior: Can't find any event named '" + name + "' on attached type");
            var mi = typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, mi);
            eventInfo.AddEventHandler(AssociatedObject, handler);
        }

        void Unhook()
        {
            if (eventInfo != null && handler != null && AssociatedObject != null) eventInfo.RemoveEventHandler(AssociatedObject, handler);
            eventInfo = null; handler = null;
        }

        protected virtual void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null) return;
            object parameter = CommandParameter;
            if (parameter == null && !string.IsNullOrEmpty(EventArgsParameterPath))
            {
                object value = eventArgs;
                foreach (var part in EventArgsParameterPath.Split('.'))
                {
                    var pi = value.GetType().GetProperty(part) ?? throw new MissingMemberException("Unable to find " + EventArgsParameterPath);
                    value = pi.GetValue(value);
                    if (value == null) break;
                }
                parameter = value;
            }
            if (parameter == null && eventArgs != null && eventArgs != EventArgs.Empty && EventArgsConverter != null)
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), EventArgsConverterParameter, CultureInfo.CurrentUICulture);
            if (command.CanExecute(parameter)) command.Execute(parameter);
        }
    }
}
