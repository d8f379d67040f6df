// Stand-in for Xamarin.Forms: type converters for XAML strings and binding values (Color, Thickness, GridLength...). Not the real library.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    internal static class Reflect
    {
        // The most derived public instance property of that name (a 'new' property hides its base).
        public static PropertyInfo Prop(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }
    }

    internal static class ValueConverter
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static object ConvertTo(object value, Type target)
        {
            if (target == null || target == typeof(object)) return value;
            if (value == null) return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
            if (target.IsInstanceOfType(value)) return value;
            var t = Nullable.GetUnderlyingType(target) ?? target;
            try
            {
                if (value is string s) return FromString(s, t);
                if (t == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
                if (t.IsEnum) return Enum.ToObject(t, value);
                if (value is IConvertible && (t.IsPrimitive || t == typeof(decimal))) return Convert.ChangeType(value, t, Inv);
                if (t == typeof(ImageSource) && value is Uri u) return (ImageSource)u;
                if (t == typeof(WebViewSource) && value is Uri wu) return (WebViewSource)wu;
                if (t == typeof(Thickness) && value is IConvertible) return new Thickness(Convert.ToDouble(value, Inv));
                if (t == typeof(GridLength) && value is IConvertible) return new GridLength(Convert.ToDouble(value, Inv));
                if (Implicit(value, t, out var r)) return r;
            }
            catch (Exception e) { XamlLog.Warn("cannot convert '" + value + "' to " + t.Name + ": " + e.Message); }
            // Where Xamarin.Forms fails on a value it cannot convert, this stub logs a warning and
            // returns null or the target type's default value. A bad XAML or binding value
            // therefore loads without an error.
            XamlLog.Warn("cannot convert " + value.GetType().Name + " '" + value + "' to " + t.Name);
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        static bool Implicit(object value, Type t, out object result)
        {
            foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && t.IsAssignableFrom(m.ReturnType))
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) { result = m.Invoke(null, new[] { value }); return true; }
                }
            }
            result = null;
            return false;
        }

        static double[] Numbers(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, NumberStyles.Float, Inv)).ToArray();

        public static object FromString(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            var v = s.Trim();
            if (t == typeof(bool)) return bool.Parse(v);
            if (t == typeof(double) || t == typeof(float))
            {
                if (!double.TryParse(v, NumberStyles.Float, Inv, out double d))
                    d = Enum.TryParse<NamedSize>(v, true, out var ns) ? NamedSizes.Get(ns) : throw new FormatException("not a number: " + v);
                return t == typeof(float) ? (object)(float)d : d;
            }
            if (t.IsEnum)
            {
                var parts = v.Split(new[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim());
                long acc = 0;
                foreach (var p in parts) acc |= Convert.ToInt64(Enum.Parse(t, p, true), Inv);
                return Enum.ToObject(t, acc);
            }
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v, t, Inv);
            if (t == typeof(Color))
            {
                if (v.StartsWith("#")) return Color.FromHex(v);
                var name = v.StartsWith("Color.") ? v.Substring(6) : v;
                var f = typeof(Color).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (f != null) return f.GetValue(null);
                if (v.Length == 6 || v.Length == 8) return Color.FromHex(v);
                throw new FormatException("unknown colour " + v);
            }
            if (t == typeof(Thickness))
            {
                var n = Numbers(v);
                return n.Length switch { 1 => new Thickness(n[0]), 2 => new Thickness(n[0], n[1]), 4 => new Thickness(n[0], n[1], n[2], n[3]), _ => throw new FormatException(v) };
            }
            if (t == typeof(CornerRadius)) { var n = Numbers(v); return n.Length == 4 ? new CornerRadius(n[0], n[1], n[2], n[3]) : new CornerRadius(n[0]); }
            if (t == typeof(Rectangle)) { var n = Numbers(v); return new Rectangle(n[0], n[1], n[2], n[3]); }
            if (t == typeof(LayoutOptions) || t == typeof(Easing) || t == typeof(Keyboard))
            {
                var name = v.Contains('.') ? v.Substring(v.LastIndexOf('.') + 1) : v;
                var m = (MemberInfo)t.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) ?? t.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                return m is FieldInfo fi ? fi.GetValue(null) : m is PropertyInfo pi ? pi.GetValue(null) : throw new FormatException(v);
            }
            if (t == typeof(GridLength)) return ParseGridLength(v);
            if (t == typeof(RowDefinitionCollection)) { var c = new RowDefinitionCollection(); foreach (var p in v.Split(',')) c.Add(new RowDefinition { Height = ParseGridLength(p) }); return c; }
            if (t == typeof(ColumnDefinitionCollection)) { var c = new ColumnDefinitionCollection(); foreach (var p in v.Split(',')) c.Add(new ColumnDefinition { Width = ParseGridLength(p) }); return c; }
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(v, Inv);
            if (t == typeof(DateTime)) return DateTime.Parse(v, Inv);
            if (t == typeof(Uri)) return new Uri(v, UriKind.RelativeOrAbsolute);
            if (Implicit(s, t, out var r)) return r;
            var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { v });
            throw new FormatException("no converter from string to " + t.Name);
        }

        static GridLength ParseGridLength(string v)
        {
            v = v.Trim();
            if (v.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (v.EndsWith("*")) { var n = v.TrimEnd('*'); return new GridLength(n.Length == 0 ? 1 : double.Parse(n, Inv), GridUnitType.Star); }
            return new GridLength(double.Parse(v, Inv));
        }
    }
}
