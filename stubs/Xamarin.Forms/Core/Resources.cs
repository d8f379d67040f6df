// Stand-in for Xamarin.Forms: ResourceDictionary, Style/Setter and resource lookup (static and dynamic). Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary() { merged.CollectionChanged += (s, e) => DynamicResources.Changed(); }

        public ICollection<ResourceDictionary> MergedDictionaries => merged;
        /// <summary>
        /// This stub only stores the Uri and loads nothing from it, unlike Xamarin.Forms, where
        /// setting Source in XAML loads the referenced resource dictionary.
        /// </summary>
        public Uri Source { get; set; }

        public object this[string key]
        {
            get { if (TryGetValue(key, out var v)) return v; throw new KeyNotFoundException("The resource '" + key + "' is not present in the dictionary."); }
            set { inner[key] = value; DynamicResources.Changed(); }
        }

        /// <summary>
        /// Adding a key that already exists silently overwrites its value here, while Xamarin.Forms
        /// throws an ArgumentException for a duplicate key.
        /// </summary>
        public void Add(string key, object value) { inner[key] = value; DynamicResources.Changed(); }
        public void Add(Style implicitStyle) => Add(implicitStyle.TargetType?.FullName ?? "", implicitStyle);
        public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);
        public bool TryGetValue(string key, out object value)
        {
            if (key != null && inner.TryGetValue(key, out value)) return true;
            for (int i = merged.Count - 1; i >= 0; i--)
                if (merged[i] != null && merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) { bool r = inner.Remove(key); if (r) DynamicResources.Changed(); return r; }
        public void Clear() { inner.Clear(); DynamicResources.Changed(); }
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        public int Count => inner.Count;
        public bool IsReadOnly => false;
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => inner.Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }
        /// <summary>
        /// Behaviors and Triggers are only collected: Apply never attaches them to the target,
        /// unlike Xamarin.Forms, which adds a style's behaviors and triggers to the element it
        /// styles.
        /// </summary>
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();
        public IList<object> Triggers { get; } = new List<object>();

        internal IEnumerable<Setter> AllSetters()
        {
            var chain = new List<Style>();
            // The BasedOn chain is cut after 20 styles, so bases further out are dropped without
            // notice; Xamarin.Forms applies the whole chain.
            for (var s = this; s != null && chain.Count < 20; s = s.BasedOn) chain.Insert(0, s);
            return chain.SelectMany(s => s.Setters);
        }

        internal static void StyleChanged(BindableObject target, object oldValue, object newValue)
        {
            if (target.styleSet != null)
                foreach (var p in target.styleSet.ToList())
                    if (!target.HasLocal(p)) { target.styleSet.Remove(p); target.SetValueCore(p, p.DefaultValue, BindableObject.Src.Inherited); }
            if (target.dynamicResources != null)
                foreach (var k in target.dynamicResources.Where(kv => kv.Value.fromStyle).Select(kv => kv.Key).ToList()) target.dynamicResources.Remove(k);
            if (newValue is Style style) Apply(style, target);
        }

        internal static void Apply(Style style, BindableObject target)
        {
            foreach (var setter in style.AllSetters())
            {
                var bp = setter.Property;
                if (bp == null || target.HasLocal(bp)) continue;
                if (setter.Value is DynamicResourceRef dr) target.SetDynamicResourceCore(bp, dr.Key, true);
                else if (setter.Value is BindingBase b) target.SetBinding(bp, b);
                else target.SetValueCore(bp, setter.Value, BindableObject.Src.Style);
            }
        }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// TargetName is stored but Style.Apply ignores it and sets the property on the styled
        /// object itself, whereas Xamarin.Forms uses it to set the property on the named element.
        /// </summary>
        public string TargetName { get; set; }
    }

    // A {DynamicResource key} held as a style setter value.
    internal sealed class DynamicResourceRef
    {
        public string Key;
        public DynamicResourceRef(string key) { Key = key; }
    }

    internal static class ResourceLookup
    {
        public static bool TryFind(object start, string key, out object value)
        {
            for (object cur = start; cur != null; cur = (cur as Element)?.Parent)
            {
                if (cur is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
                if (cur is Application app && app.HasResources && app.Resources.TryGetValue(key, out value)) return true;
            }
            var a = Application.Current;
            if (a != null && a.HasResources && a.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
    }

    // Keeps the objects that hold {DynamicResource} values and refreshes them when any dictionary changes.
    internal static class DynamicResources
    {
        static readonly List<WeakReference<BindableObject>> holders = new List<WeakReference<BindableObject>>();
        static bool refreshing;

        public static void Track(BindableObject o)
        {
            lock (holders)
            {
                foreach (var w in holders) if (w.TryGetTarget(out var t) && ReferenceEquals(t, o)) return;
                holders.Add(new WeakReference<BindableObject>(o));
            }
        }

        public static void Changed()
        {
            if (refreshing) return;
            refreshing = true;
            try
            {
                List<BindableObject> live = new List<BindableObject>();
                lock (holders)
                {
                    holders.RemoveAll(w => !w.TryGetTarget(out _));
                    foreach (var w in holders) if (w.TryGetTarget(out var t)) live.Add(t);
                }
                foreach (var o in live) o.RefreshDynamicResources();
            }
            finally { refreshing = false; }
        }
    }
}
