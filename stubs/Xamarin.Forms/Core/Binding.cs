// Stand-in for Xamarin.Forms: Binding/BindingBase/IValueConverter and the live binding expression. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            // A null or blank path is stored as given, unlike Xamarin.Forms, which throws
            // ArgumentNullException or ArgumentException here; in this stub SplitPath turns it
            // into an empty path, so the binding yields the source object itself.
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string UpdateSourceEventName { get; set; }
    }

    // One applied binding: watches every object along the path and pushes values to the target (and back for TwoWay).
    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        internal readonly BindingBase Binding;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object leafObject; string leafPart; bool applied; bool writing;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding) { this.target = target; this.property = property; Binding = binding; }

        public bool HasSource => (Binding as Binding)?.Source != null;
        public BindingMode Mode => Binding.Mode == BindingMode.Default ? property.DefaultBindingMode : Binding.Mode;

        object Source
        {
            get
            {
                var b = Binding as Binding;
                if (b?.Source != null) return b.Source is ReferenceSource r ? r.Resolve() : b.Source;
                return property == BindableObject.BindingContextProperty ? target.inheritedContext : target.BindingContext;
            }
        }

        internal static string[] SplitPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".") return new string[0];
            var parts = new List<string>();
            foreach (var seg in path.Trim().Split('.'))
            {
                var s = seg.Trim();
                if (s.Length == 0) continue;
                int i = s.IndexOf('[');
                if (i > 0) { parts.Add(s.Substring(0, i)); s = s.Substring(i); }
                while (s.StartsWith("[")) { int e = s.IndexOf(']'); parts.Add(s.Substring(0, e + 1)); s = s.Substring(e + 1); }
                if (s.Length > 0) parts.Add(s);
            }
            return parts.ToArray();
        }

        public void Apply()
        {
            Unsubscribe();
            applied = true;
            if (Mode == BindingMode.OneWayToSource) { Subscribe(out _); TargetChanged(target.GetValue(property)); return; }
            bool ok = Subscribe(out var value);
            if (Mode == BindingMode.OneTime) Unsubscribe();
            if (!ok) value = Binding.FallbackValue ?? property.DefaultValue;
            else value = Transform(value);
            writing = true;
            try { target.SetValueCore(property, value, BindableObject.Src.Binding); }
            finally { writing = false; }
        }

        object Transform(object value)
        {
            if (Binding is Binding b && b.Converter != null)
            {
                // If the converter throws, this stub logs a warning and uses the property's
                // default value; Xamarin.Forms does not catch the exception here.
                try { value = b.Converter.Convert(value, property.ReturnType, b.ConverterParameter, CultureInfo.CurrentUICulture); }
                catch (Exception e) { XamlLog.Warn("converter " + b.Converter.GetType().Name + " on " + b.Path + ": " + e.Message); value = property.DefaultValue; }
            }
            if (value == null && Binding.TargetNullValue != null) value = Binding.TargetNullValue;
            if (!string.IsNullOrEmpty(Binding.StringFormat) && value != null)
                try { value = string.Format(CultureInfo.CurrentCulture, Binding.StringFormat, value); } catch (FormatException) { }
            return value;
        }

        // Walks the path from the source, subscribing to PropertyChanged on each object; false if it cannot be resolved.
        bool Subscribe(out object value)
        {
            object cur = Source;
            var parts = SplitPath((Binding as Binding)?.Path);
            leafObject = null; leafPart = null;
            value = cur;
            if (cur == null) return parts.Length == 0;
            for (int i = 0; i < parts.Length; i++)
            {
                if (cur is INotifyPropertyChanged npc)
                {
                    string watched = parts[i].StartsWith("[") ? "Item" : parts[i];
                    PropertyChangedEventHandler h = (s, e) => OnSourceChanged(e.PropertyName, watched);
                    npc.PropertyChanged += h; subs.Add((npc, h));
                }
                if (i == parts.Length - 1) { leafObject = cur; leafPart = parts[i]; }
                if (!TryGetMember(cur, parts[i], out cur)) { value = null; return false; }
                if (cur == null && i < parts.Length - 1) { value = null; return false; }
            }
            value = cur;
            return true;
        }

        void OnSourceChanged(string changed, string watched)
        {
            if (!applied || writing) return;
            if (!string.IsNullOrEmpty(changed) && changed != watched && !(watched == "Item" && changed.StartsWith("Item"))) return;
            if (UiLoop.IsUiThread || !UiLoop.Installed) Apply(); else UiLoop.Post(() => { if (applied) Apply(); });
        }

        internal static bool TryGetMember(object obj, string part, out object result)
        {
            result = null;
            if (obj == null) return false;
            if (part.StartsWith("["))
            {
                string idx = part.Substring(1, part.Length - 2);
                if (obj is IList list && int.TryParse(idx, out int n)) { if (n < 0 || n >= list.Count) return false; result = list[n]; return true; }
                if (obj is IDictionary d) { if (!d.Contains(idx)) return false; result = d[idx]; return true; }
                var ip = obj.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                if (ip == null) return false;
                var pt = ip.GetIndexParameters()[0].ParameterType;
                try { result = ip.GetValue(obj, new[] { ValueConverter.ConvertTo(idx, pt) }); return true; } catch { return false; }
            }
            var t = obj.GetType();
            var pi = Reflect.Prop(t, part);
            if (pi != null) { try { result = pi.GetValue(obj); } catch (TargetInvocationException e) { XamlLog.Warn("binding " + part + ": " + e.InnerException?.Message); } return true; }
            var fi = t.GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (fi != null) { result = fi.GetValue(obj); return true; }
            if (obj is BindableObject bo) { var bp = BindableProperty.Find(t, part, false); if (bp != null) { result = bo.GetValue(bp); return true; } }
            if (obj is IDictionary<string, object> sd && sd.TryGetValue(part, out result)) return true;
            return false;
        }

        public void TargetChanged(object value)
        {
            if (!applied || writing) return;
            var mode = Mode;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
            if (leafObject == null || leafPart == null) { if (mode == BindingMode.OneWayToSource) { Unsubscribe(); Subscribe(out _); } if (leafObject == null) return; }
            if (Binding is Binding b && b.Converter != null)
            {
                // ConvertBack receives typeof(object) as its target type, unlike Xamarin.Forms,
                // which passes the type of the source property being written.
                try { value = b.Converter.ConvertBack(value, typeof(object), b.ConverterParameter, CultureInfo.CurrentUICulture); } catch (Exception e) { XamlLog.Warn("ConvertBack: " + e.Message); return; }
            }
            writing = true;
            try
            {
                var t = leafObject.GetType();
                if (leafPart.StartsWith("["))
                {
                    string idx = leafPart.Substring(1, leafPart.Length - 2);
                    if (leafObject is IList l && int.TryParse(idx, out int n)) l[n] = value;
                    else if (leafObject is IDictionary d) d[idx] = value;
                    return;
                }
                var pi = Reflect.Prop(t, leafPart);
                if (pi != null && pi.CanWrite) pi.SetValue(leafObject, ValueConverter.ConvertTo(value, pi.PropertyType));
                else if (leafObject is BindableObject bo) { var bp = BindableProperty.Find(t, leafPart, false); if (bp != null) bo.SetValue(bp, value); }
            }
            catch (Exception e) { XamlLog.Warn("write back " + leafPart + ": " + (e.InnerException ?? e).Message); if (e is TargetInvocationException tie && tie.InnerException != null) throw tie.InnerException; }
            finally { writing = false; }
        }

        void Unsubscribe()
        {
            foreach (var (o, h) in subs) o.PropertyChanged -= h;
            subs.Clear();
        }

        public void Detach() { applied = false; Unsubscribe(); }
    }

    // x:Reference used as Binding.Source: resolved when the binding is applied.
    internal sealed class ReferenceSource
    {
        internal Func<object> Resolver;
        public object Resolve() => Resolver?.Invoke();
    }
}
