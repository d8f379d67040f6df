// Stand-in for Xamarin.Forms: BindableObject/BindableProperty (values, bindings, styles, dynamic resources). Not the real library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        public bool IsReadOnly => false;
        internal BindingPropertyChangedDelegate Changed;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;
        internal bool IsExtra;
        internal PropertyInfo Clr;

        /// <summary>
        /// validateValue and propertyChanging are accepted but never used here, so invalid values
        /// are stored rather than rejected with an ArgumentException as in Xamarin.Forms; null
        /// names or types are not checked either, where Xamarin.Forms throws ArgumentNullException.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged, Coerce = coerceValue, DefaultCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        static readonly Dictionary<string, BindableProperty> extras = new Dictionary<string, BindableProperty>();
        static readonly Dictionary<(Type, string), BindableProperty> lookups = new Dictionary<(Type, string), BindableProperty>();

        // A property the stand-in type lacks: kept by name on the element (see BindableObject.Extras).
        internal static BindableProperty Extra(string name)
        {
            lock (extras)
            {
                if (!extras.TryGetValue(name, out var bp))
                    extras[name] = bp = new BindableProperty { PropertyName = name, ReturnType = typeof(object), DeclaringType = typeof(BindableObject), DefaultBindingMode = BindingMode.OneWay, IsExtra = true };
                return bp;
            }
        }

        // Finds "<name>Property" on the type (or a bindable wrapper of a plain CLR property); null if none.
        internal static BindableProperty Find(Type type, string name, bool allowClr = true)
        {
            lock (lookups)
            {
                if (lookups.TryGetValue((type, name), out var found)) return found;
                var f = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                BindableProperty bp = f?.GetValue(null) as BindableProperty;
                if (bp == null)
                {
                    var p = type.GetProperty(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                    bp = p?.GetValue(null) as BindableProperty;
                }
                if (bp == null && allowClr)
                {
                    var pi = Reflect.Prop(type, name);
                    if (pi != null && !pi.CanWrite) pi = null;
                    if (pi != null && typeof(BindableObject).IsAssignableFrom(type))
                        bp = new BindableProperty { PropertyName = name, ReturnType = pi.PropertyType, DeclaringType = type, DefaultBindingMode = BindingMode.OneWay, Clr = pi,
                            DefaultValue = pi.PropertyType.IsValueType ? Activator.CreateInstance(pi.PropertyType) : null };
                }
                lookups[(type, name)] = bp;
                return bp;
            }
        }

        public override string ToString() => PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal enum Src { Local, Binding, Style, Dynamic, DynamicStyle, Inherited }

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly HashSet<BindableProperty> local = new HashSet<BindableProperty>();
        Dictionary<BindableProperty, BindingExpression> bindings;
        internal Dictionary<BindableProperty, (string key, bool fromStyle)> dynamicResources;
        internal HashSet<BindableProperty> styleSet;
        internal object inheritedContext;
        bool ownContext;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject));

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }
        public IDispatcher Dispatcher => UiDispatcher.Instance;

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        public object GetValue(BindableProperty property)
        {
            if (values.TryGetValue(property, out var v)) return v;
            if (property.DefaultCreator != null) { v = property.DefaultCreator(this); values[property] = v; return v; }
            return property.DefaultValue;
        }

        /// <summary>
        /// A null property is silently ignored by SetValueCore, whereas Xamarin.Forms throws
        /// ArgumentNullException.
        /// </summary>
        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, Src.Local);
        public bool IsSet(BindableProperty property) => values.ContainsKey(property);

        public void ClearValue(BindableProperty property)
        {
            local.Remove(property);
            if (property == BindingContextProperty) { ownContext = false; SetValueCore(property, inheritedContext, Src.Inherited); return; }
            if (values.ContainsKey(property)) SetValueCore(property, property.DefaultValue, Src.Inherited);
            values.Remove(property);
        }

        // Names and values of the attributes whose property the stand-in type lacks.
        public IDictionary<string, object> Extras => values.Where(kv => kv.Key.IsExtra).ToDictionary(kv => kv.Key.PropertyName, kv => kv.Value);
        public object GetExtra(string name) => GetValue(BindableProperty.Extra(name));

        internal bool HasLocal(BindableProperty p) => local.Contains(p);

        internal void SetValueCore(BindableProperty property, object value, Src src)
        {
            if (property == null) return;
            value = ValueConverter.ConvertTo(value, property.ReturnType);
            if (property.Coerce != null) value = property.Coerce(this, value);
            switch (src)
            {
                case Src.Local:
                    local.Add(property); styleSet?.Remove(property);
                    if (bindings != null && bindings.TryGetValue(property, out var be) && be.Mode != BindingMode.TwoWay && be.Mode != BindingMode.OneWayToSource) RemoveBinding(property);
                    dynamicResources?.Remove(property);
                    if (property == BindingContextProperty) ownContext = true;
                    break;
                case Src.Binding:
                case Src.Dynamic:
                    local.Add(property); styleSet?.Remove(property);
                    if (property == BindingContextProperty) ownContext = true;
                    break;
                case Src.Style:
                case Src.DynamicStyle:
                    if (local.Contains(property)) return;
                    (styleSet ??= new HashSet<BindableProperty>()).Add(property);
                    break;
                case Src.Inherited:
                    if (property == BindingContextProperty && ownContext) return;
                    break;
            }
            var old = GetValue(property);
            bool same = Equals(old, value) && (values.ContainsKey(property) || property.DefaultCreator == null);
            if (same && property != BindingContextProperty) return;
            if (same && property == BindingContextProperty && src == Src.Inherited) return;
            OnPropertyChanging(property.PropertyName);
            values[property] = value;
            if (property.Clr != null) { try { property.Clr.SetValue(this, value); } catch (Exception e) { XamlLog.Warn("set " + property.PropertyName + ": " + e.InnerException?.Message); } }
            if (property == BindingContextProperty) ContextChanged();
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (src != Src.Binding && bindings != null && bindings.TryGetValue(property, out var tb)) tb.TargetChanged(value);
        }

        void ContextChanged()
        {
            if (bindings != null)
                foreach (var kv in bindings.ToList())
                    if (kv.Key != BindingContextProperty && !kv.Value.HasSource) kv.Value.Apply();
            PropagateBindingContext();
            OnBindingContextChanged();
        }

        internal virtual void PropagateBindingContext() { }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable.inheritedContext = value;
            if (bindable.bindings != null && bindable.bindings.TryGetValue(BindingContextProperty, out var be)) { if (!be.HasSource) be.Apply(); return; }
            if (!bindable.ownContext) bindable.SetValueCore(BindingContextProperty, value, Src.Inherited);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            // Null arguments return silently in this stub; Xamarin.Forms throws
            // ArgumentNullException for either.
            if (targetProperty == null || binding == null) return;
            bindings ??= new Dictionary<BindableProperty, BindingExpression>();
            if (bindings.TryGetValue(targetProperty, out var old)) old.Detach();
            dynamicResources?.Remove(targetProperty);
            local.Add(targetProperty);
            var be = new BindingExpression(this, targetProperty, binding);
            bindings[targetProperty] = be;
            be.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (bindings != null && bindings.TryGetValue(property, out var be)) { be.Detach(); bindings.Remove(property); }
        }

        internal BindingBase GetBinding(BindableProperty property) => bindings != null && bindings.TryGetValue(property, out var be) ? be.Binding : null;

        internal void SetDynamicResourceCore(BindableProperty property, string key, bool fromStyle)
        {
            if (property == null) return;
            if (!fromStyle) { local.Add(property); RemoveBinding(property); }
            else if (local.Contains(property)) return;
            dynamicResources ??= new Dictionary<BindableProperty, (string, bool)>();
            dynamicResources[property] = (key, fromStyle);
            DynamicResources.Track(this);
            RefreshDynamicResources();
        }

        internal void RefreshDynamicResources()
        {
            if (dynamicResources == null) return;
            foreach (var kv in dynamicResources.ToList())
                if (ResourceLookup.TryFind(this, kv.Value.key, out var v))
                    SetValueCore(kv.Key, v, kv.Value.fromStyle ? Src.DynamicStyle : Src.Dynamic);
        }

        protected void ApplyBindings() { if (bindings != null) foreach (var b in bindings.Values.ToList()) b.Apply(); }
        protected void UnapplyBindings() { if (bindings != null) foreach (var b in bindings.Values.ToList()) b.Detach(); }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
    }
}
