// Stand-in for Xamarin.Forms.Xaml: attributes, LoadFromXaml and the small tolerant runtime XAML loader. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// With Compile, Xamarin.Forms turns XAML into code at build time. In this stub, LoadFromXaml
    /// parses the embedded XAML at run time whatever the option.
    /// </summary>
    [Flags] public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = null) { FilePath = filePath; }
        public string FilePath { get; }
    }

    public class XamlParseException : Exception { public XamlParseException(string message) : base(message) { } }

    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, XElement>> docs = new Dictionary<Assembly, Dictionary<string, XElement>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XElement root;
            lock (docs)
            {
                if (!docs.TryGetValue(callingType.Assembly, out var map))
                {
                    docs[callingType.Assembly] = map = new Dictionary<string, XElement>();
                    foreach (var name in callingType.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            using var s = callingType.Assembly.GetManifestResourceStream(name);
                            var el = XDocument.Load(s).Root;
                            var cls = el.Attribute(XamlLoader.X2009 + "Class")?.Value ?? el.Attribute(XamlLoader.X2006 + "Class")?.Value;
                            if (cls != null) map[cls] = el;
                        }
                        catch (Exception e) { XamlLog.Warn("cannot parse " + name + ": " + e.Message); }
                    }
                }
                map.TryGetValue(callingType.FullName, out root);
            }
            if (root == null) throw new XamlParseException("No embedded XAML found for " + callingType.FullName);
            new XamlLoader(view).Load(root);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(view).Load(XDocument.Parse(xaml).Root);
            return view;
        }
    }

    internal sealed class XamlLoader
    {
        public static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";
        public static readonly XNamespace X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        public static readonly XNamespace X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly string[] defaultContent = { "Content", "Children", "Items", "View", "Setters", "Spans" };
        static readonly object NullValue = new object();

        readonly object root;
        INameScope scope;
        readonly INameScope outerScope;
        List<object> stack = new List<object>();
        readonly List<Action> deferred = new List<Action>();
        HashSet<string> ignorable = new HashSet<string>();

        public XamlLoader(object root) { this.root = root; }
        XamlLoader(object root, INameScope outer, List<object> stack, HashSet<string> ignorable) { this.root = root; outerScope = outer; this.stack = stack; this.ignorable = ignorable; }

        static bool IsX(XNamespace ns) => ns == X2009 || ns == X2006;

        public void Load(XElement el)
        {
            scope = (root as Element)?.nameScope ?? new NameScope();
            if (root is Element e && e.nameScope == null) NameScope.SetNameScope(e, scope);
            Fill(root, el);
            foreach (var d in deferred) d();
        }

        object FindName(string name) => scope?.FindByName(name) ?? outerScope?.FindByName(name);

        // ---- types ----
        internal static Type FindType(string fullName)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out var t)) return t;
                var own = typeof(XamlLoader).Assembly.GetType(fullName);
                t = own ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => { try { return a.GetType(fullName); } catch { return null; } }).FirstOrDefault(x => x != null);
                if (t != null) typeCache[fullName] = t;
                return t;
            }
        }

        static Type ResolveType(XNamespace ns, string local)
        {
            string n = ns.NamespaceName;
            if (IsX(ns))
                return local switch
                {
                    "String" => typeof(string), "Int32" => typeof(int), "Int64" => typeof(long), "Double" => typeof(double), "Single" => typeof(float),
                    "Boolean" => typeof(bool), "Object" => typeof(object), "Decimal" => typeof(decimal), "TimeSpan" => typeof(TimeSpan), "Char" => typeof(char),
                    "Byte" => typeof(byte), "DateTime" => typeof(DateTime), "Uri" => typeof(Uri), _ => null
                };
            if (n == Forms.NamespaceName || n.Length == 0) return FindType("Xamarin.Forms." + local) ?? FindType("Xamarin.Forms.Xaml." + local);
            if (n.StartsWith("clr-namespace:") || n.StartsWith("using:"))
            {
                // The ;assembly= part is dropped, and FindType takes the first loaded assembly
                // that holds the full name. Xamarin.Forms looks in the named assembly, and an
                // assembly that is not yet loaded is not searched here.
                var clr = n.Substring(n.IndexOf(':') + 1).Split(';')[0].Trim();
                return FindType(clr + "." + local);
            }
            return null;
        }

        static Type ResolveTypeName(string name, XElement context)
        {
            name = name.Trim();
            int c = name.IndexOf(':');
            var ns = c < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(name.Substring(0, c)) ?? XNamespace.None;
            var local = c < 0 ? name : name.Substring(c + 1);
            var t = ResolveType(ns, local);
            if (t == null) XamlLog.Warn("XAML: unknown type " + name);
            return t;
        }

        // ---- objects ----
        object Create(XElement el)
        {
            var ns = el.Name.Namespace; var local = el.Name.LocalName;
            if (IsX(ns))
            {
                switch (local)
                {
                    case "Null": return null;
                    case "Static": return StaticMember(el.Attribute("Member")?.Value, el);
                    case "Reference": return FindName(el.Attribute("Name")?.Value);
                    case "Type": return ResolveTypeName(el.Attribute("TypeName")?.Value ?? el.Value, el);
                    case "Array":
                        var et = ArgType(el.Attribute("Type")?.Value, el) ?? typeof(object);
                        var items = el.Elements().Select(Create).ToList();
                        var arr = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) arr.SetValue(ValueConverter.ConvertTo(items[i], et), i);
                        return arr;
                }
                var prim = ResolveType(ns, local);
                return prim != null ? ValueConverter.ConvertTo(el.Value, prim) : null;
            }
            if (ns == Forms)
            {
                switch (local)
                {
                    // OnPlatform always picks Android and OnIdiom always picks Phone here, while
                    // Xamarin.Forms uses the platform and idiom of the running device. The markup
                    // forms in Eval do the same, and AppThemeBinding always takes Light.
                    case "OnPlatform": return OnPlatformValue(el, "Android");
                    case "OnIdiom": return OnPlatformValue(el, "Phone");
                    case "DataTemplate": return Template(el);
                    case "Binding": return MakeBinding(el.Attributes().Where(a => !a.IsNamespaceDeclaration).ToDictionary(a => a.Name.LocalName, a => (object)a.Value), el);
                }
            }
            var type = ResolveType(ns, local);
            if (type != null && type.IsGenericTypeDefinition)
            {
                var args = el.Attribute(X2009 + "TypeArguments")?.Value ?? el.Attribute(X2006 + "TypeArguments")?.Value;
                if (args != null) type = type.MakeGenericType(args.Split(',').Select(a => ArgType(a, el)).ToArray());
            }
            if (type != null && !el.HasElements && !string.IsNullOrWhiteSpace(el.Value) && (type.IsValueType || ContentProperty(type) == null) && !typeof(ResourceDictionary).IsAssignableFrom(type))
                return ValueConverter.ConvertTo(el.Value.Trim(), type);
            object obj;
            // An unknown element type only logs a warning and becomes an XamlUnknownElement that
            // still takes its attributes and children. An abstract type yields null. Xamarin.Forms
            // stops the load with a XamlParseException in both cases.
            if (type == null) { XamlLog.Warn("XAML: unknown element " + el.Name); obj = new XamlUnknownElement { TypeName = local }; }
            else if (type.IsAbstract) { XamlLog.Warn("XAML: abstract element " + type.Name); return null; }
            else
            {
                // Objects are always built with the parameterless constructor. x:Arguments
                // children and the x:FactoryMethod attribute are skipped in Fill, unlike
                // Xamarin.Forms, which passes them to the matching constructor or factory method.
                try { obj = Activator.CreateInstance(type, true); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            }
            Fill(obj, el);
            return obj;
        }

        Type ArgType(string name, XElement el) => name == null ? null : ResolveTypeName(name, el);

        object OnPlatformValue(XElement el, string platform)
        {
            var targetType = ArgType(el.Attribute(X2009 + "TypeArguments")?.Value ?? el.Attribute(X2006 + "TypeArguments")?.Value, el) ?? typeof(object);
            object value = null; bool found = false;
            foreach (var on in el.Elements().Where(e => e.Name.LocalName == "On"))
            {
                var plats = (on.Attribute("Platform")?.Value ?? "").Split(',').Select(p => p.Trim());
                if (!plats.Contains(platform, StringComparer.OrdinalIgnoreCase)) continue;
                var v = on.Attribute("Value")?.Value;
                value = v != null ? (IsMarkup(v) ? Markup(v, on, targetType) : v) : on.Elements().Select(Create).FirstOrDefault();
                found = true; break;
            }
            if (!found)
            {
                var attr = el.Attribute(platform) ?? el.Attribute("Default");
                if (attr != null) { value = IsMarkup(attr.Value) ? Markup(attr.Value, el, targetType) : attr.Value; found = true; }
            }
            return value is string s && targetType != typeof(object) ? ValueConverter.ConvertTo(s, targetType) : value;
        }

        DataTemplate Template(XElement el)
        {
            var content = el.Elements().FirstOrDefault();
            var snapshot = stack.ToList();
            var outer = scope;
            var ign = ignorable;
            var r = root;
            return new DataTemplate(() =>
            {
                if (content == null) return null;
                var l = new XamlLoader(r, outer, snapshot.ToList(), ign) { scope = new NameScope() };
                var o = l.Create(content);
                if (o is Element e && e.nameScope == null) NameScope.SetNameScope(e, l.scope);
                foreach (var d in l.deferred) d();
                return o;
            });
        }

        void Fill(object obj, XElement el)
        {
            stack.Add(obj);
            try
            {
                var ign = el.Attribute(Mc + "Ignorable")?.Value;
                if (ign != null) { ignorable = new HashSet<string>(ignorable); foreach (var p in ign.Split(' ', StringSplitOptions.RemoveEmptyEntries)) { var n = el.GetNamespaceOfPrefix(p); if (n != null) ignorable.Add(n.NamespaceName); } }
                var xname = el.Attribute(X2009 + "Name")?.Value ?? el.Attribute(X2006 + "Name")?.Value;
                if (xname != null)
                {
                    scope.RegisterName(xname, obj);
                    if (obj is Element ne && ne.StyleId == null) ne.StyleId = xname;
                }
                foreach (var a in el.Attributes())
                {
                    if (a.IsNamespaceDeclaration || IsX(a.Name.Namespace) || a.Name.Namespace == Mc || ignorable.Contains(a.Name.NamespaceName)) continue;
                    if (obj is Setter && (a.Name.LocalName == "Property" || a.Name.LocalName == "Value")) continue;
                    // An attribute that fails to apply is logged and skipped, and the rest of the
                    // element still loads. Only a XamlParseException is let through, whereas
                    // Xamarin.Forms stops the load on any such failure.
                    try { SetAttribute(obj, el, a); }
                    catch (Exception e) when (!(e is XamlParseException)) { XamlLog.Warn("XAML: " + el.Name.LocalName + "." + a.Name.LocalName + "=\"" + a.Value + "\": " + (e.InnerException ?? e).Message); }
                }
                if (obj is Setter setter) SetupSetter(setter, el);
                var children = el.Elements().Where(c => !ignorable.Contains(c.Name.NamespaceName)).ToList();
                foreach (var child in children)
                {
                    var ln = child.Name.LocalName;
                    if (IsX(child.Name.Namespace) && ln == "Arguments") continue;
                    if (ln.Contains('.')) PropertyElement(obj, el, child);
                    else AddContent(obj, Create(child), child);
                }
                if (children.Count == 0 && !string.IsNullOrWhiteSpace(el.Value) && !(obj is string))
                {
                    var cp = ContentProperty(obj.GetType());
                    if (cp != null) Assign(obj, cp, el.Value.Trim(), el);
                }
                if (obj is Setter s2 && s2.Value is string sv && s2.Property != null) s2.Value = ValueConverter.ConvertTo(sv, s2.Property.ReturnType);
            }
            finally { stack.RemoveAt(stack.Count - 1); }
        }

        static string ContentProperty(Type t)
        {
            var a = t.GetCustomAttribute<ContentPropertyAttribute>(true);
            if (a != null) return a.Name;
            return defaultContent.FirstOrDefault(n => Reflect.Prop(t, n) != null);
        }

        void AddContent(object obj, object value, XElement child)
        {
            if (obj is ResourceDictionary rd) { AddResource(rd, value, child); return; }
            var cp = ContentProperty(obj.GetType());
            if (cp != null) { SetProperty(obj, cp, value, true); return; }
            if (obj is IList list) { list.Add(value); return; }
            var add = obj.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
            if (add != null) { add.Invoke(obj, new[] { ValueConverter.ConvertTo(value, add.GetParameters()[0].ParameterType) }); return; }
            XamlLog.Warn("XAML: " + obj.GetType().Name + " takes no content (" + child.Name.LocalName + ")");
        }

        static void AddResource(ResourceDictionary rd, object value, XElement child)
        {
            var key = child.Attribute(X2009 + "Key")?.Value ?? child.Attribute(X2006 + "Key")?.Value;
            if (key != null) rd.Add(key, value);
            else if (value is Style s) rd.Add(s);
            else if (value is ResourceDictionary m) rd.MergedDictionaries.Add(m);
            else XamlLog.Warn("XAML: resource without x:Key (" + child.Name.LocalName + ")");
        }

        void PropertyElement(object obj, XElement el, XElement child)
        {
            var ln = child.Name.LocalName;
            var owner = ln.Substring(0, ln.IndexOf('.'));
            var prop = ln.Substring(ln.IndexOf('.') + 1);
            var ownerType = ResolveType(child.Name.Namespace, owner);
            var items = child.Elements().ToList();
            bool attached = ownerType != null && !ownerType.IsAssignableFrom(obj.GetType());
            if (attached)
            {
                var bp = BindableProperty.Find(ownerType, prop, false) ?? BindableProperty.Extra(ln);
                var v = items.Count > 0 ? Create(items[0]) : child.Value;
                if (obj is BindableObject bo) ApplyToBindable(bo, bp, v);
                return;
            }
            var pi = Reflect.Prop(obj.GetType(), prop);
            if (pi != null && pi.PropertyType == typeof(ResourceDictionary) && !(items.Count == 1 && typeof(ResourceDictionary).IsAssignableFrom(ResolveType(items[0].Name.Namespace, items[0].Name.LocalName) ?? typeof(object))))
            {
                var rd = (ResourceDictionary)pi.GetValue(obj);
                if (rd == null && pi.CanWrite) pi.SetValue(obj, rd = new ResourceDictionary());
                stack.Add(rd);
                try { foreach (var i in items) AddResource(rd, Create(i), i); } finally { stack.RemoveAt(stack.Count - 1); }
                return;
            }
            if (items.Count == 0) { Assign(obj, prop, child.Value, el); return; }
            bool collection = pi != null && IsCollection(pi.PropertyType);
            foreach (var i in items)
            {
                var v = Create(i);
                if (collection && !(v != null && pi.PropertyType.IsInstanceOfType(v))) SetProperty(obj, prop, v, true);
                else { SetProperty(obj, prop, v, false); if (!collection) break; }
            }
        }

        static bool IsCollection(Type t) => t != typeof(string) && (typeof(IList).IsAssignableFrom(t) || t.GetInterfaces().Concat(new[] { t }).Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)));

        // ---- attributes ----
        void SetAttribute(object obj, XElement el, XAttribute a)
        {
            var name = a.Name.LocalName;
            var raw = a.Value;
            if (name.Contains('.'))
            {
                var ownerName = name.Substring(0, name.IndexOf('.'));
                var prop = name.Substring(name.IndexOf('.') + 1);
                var ns = a.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace() : a.Name.Namespace;
                var ownerType = ResolveType(ns, ownerName);
                if (ownerType != null && ownerType.IsAssignableFrom(obj.GetType())) { SetAttributeValue(obj, el, prop, raw); return; }
                if (!(obj is BindableObject bo)) return;
                var bp = ownerType != null ? BindableProperty.Find(ownerType, prop, false) : null;
                bp ??= BindableProperty.Extra(ownerName + "." + prop);
                object v = IsMarkup(raw) ? Markup(raw, el, bp.ReturnType) : raw;
                ApplyToBindable(bo, bp, v);
                return;
            }
            var ev = obj.GetType().GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (ev != null && !IsMarkup(raw)) { HookEvent(obj, ev, raw); return; }
            SetAttributeValue(obj, el, name, raw);
        }

        void SetAttributeValue(object obj, XElement el, string name, string raw)
        {
            if (IsMarkup(raw))
            {
                var target = BindableProperty.Find(obj.GetType(), name)?.ReturnType ?? Reflect.Prop(obj.GetType(), name)?.PropertyType ?? typeof(object);
                var v = Markup(raw, el, target);
                if (v is ReferenceSource rs) { deferred.Add(() => SetProperty(obj, name, rs.Resolve(), false)); return; }
                SetProperty(obj, name, v, false);
            }
            else Assign(obj, name, raw.StartsWith("{}") ? raw.Substring(2) : raw, el);
        }

        void Assign(object obj, string name, string raw, XElement el)
        {
            var pi = Reflect.Prop(obj.GetType(), name);
            var bp = BindableProperty.Find(obj.GetType(), name, false);
            var t = bp?.ReturnType ?? pi?.PropertyType;
            object v = raw;
            if (t == typeof(Type)) v = ResolveTypeName(raw, el);
            else if (t != null && t != typeof(string) && t != typeof(object)) v = ValueConverter.FromString(raw, Nullable.GetUnderlyingType(t) ?? t);
            SetProperty(obj, name, v, false);
        }

        void HookEvent(object obj, EventInfo ev, string method)
        {
            MethodInfo mi = null;
            for (var t = root.GetType(); t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == method);
            var d = mi == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, mi.IsStatic ? null : root, mi, false);
            // A handler missing on the root type, or one whose signature does not fit
            // (CreateDelegate is told not to throw), only logs here. Xamarin.Forms fails the load
            // with a XamlParseException.
            if (d == null) { XamlLog.Warn("XAML: no handler " + method + " on " + root.GetType().Name + " for " + ev.Name); return; }
            ev.AddEventHandler(obj, d);
        }

        static void ApplyToBindable(BindableObject bo, BindableProperty bp, object v)
        {
            if (v is BindingBase b) bo.SetBinding(bp, b);
            else if (v is DynamicResourceRef d) bo.SetDynamicResourceCore(bp, d.Key, false);
            else bo.SetValue(bp, v == NullValue ? null : v);
        }

        // Sets a property from an object value (adding to it when it is a collection and add is true or the value does not fit).
        void SetProperty(object obj, string name, object value, bool add)
        {
            if (value == NullValue) value = null;
            var type = obj.GetType();
            var pi = Reflect.Prop(type, name);
            var bp = BindableProperty.Find(type, name, false);
            if (value is BindingBase binding && obj is BindableObject bb && !(obj is Setter) && !(pi != null && typeof(BindingBase).IsAssignableFrom(pi.PropertyType)))
            { bb.SetBinding(bp ?? BindableProperty.Find(type, name) ?? BindableProperty.Extra(name), binding); return; }
            if (value is DynamicResourceRef dr && obj is BindableObject db && !(obj is Setter))
            { db.SetDynamicResourceCore(bp ?? BindableProperty.Find(type, name) ?? BindableProperty.Extra(name), dr.Key, false); return; }
            if (pi != null && IsCollection(pi.PropertyType) && (add || !pi.CanWrite) && !(value != null && pi.PropertyType.IsInstanceOfType(value) && pi.CanWrite))
            {
                var coll = pi.GetValue(obj);
                if (coll == null && pi.CanWrite) { coll = Activator.CreateInstance(pi.PropertyType); pi.SetValue(obj, coll); }
                var addM = coll?.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
                if (addM != null) { addM.Invoke(coll, new[] { ValueConverter.ConvertTo(value, addM.GetParameters()[0].ParameterType) }); return; }
            }
            if (bp != null && obj is BindableObject bo) { bo.SetValue(bp, value); return; }
            if (pi != null && pi.CanWrite) { pi.SetValue(obj, ValueConverter.ConvertTo(value, pi.PropertyType)); return; }
            // A property the object lacks is stored as an extra bindable value on a
            // BindableObject, and other objects only get a warning. Xamarin.Forms rejects such
            // attributes as errors.
            if (obj is BindableObject eo) { eo.SetValue(BindableProperty.Extra(name), value); return; }
            XamlLog.Warn("XAML: " + type.Name + " has no property " + name);
        }

        void SetupSetter(Setter s, XElement el)
        {
            var prop = el.Attribute("Property")?.Value;
            var style = stack.OfType<Style>().LastOrDefault();
            var target = style?.TargetType ?? typeof(VisualElement);
            if (prop != null)
            {
                if (prop.Contains('.'))
                {
                    var owner = ResolveTypeName(prop.Substring(0, prop.IndexOf('.')), el);
                    s.Property = (owner != null ? BindableProperty.Find(owner, prop.Substring(prop.IndexOf('.') + 1)) : null) ?? BindableProperty.Extra(prop);
                }
                else s.Property = BindableProperty.Find(target, prop) ?? BindableProperty.Extra(prop);
            }
            var raw = el.Attribute("Value")?.Value;
            if (raw == null) return;
            var rt = s.Property?.ReturnType ?? typeof(object);
            if (IsMarkup(raw))
            {
                var v = Markup(raw, el, rt, true);
                s.Value = v == NullValue ? null : v;
            }
            else s.Value = rt == typeof(Type) ? ResolveTypeName(raw, el) : ValueConverter.ConvertTo(raw, rt);
        }

        // ---- markup extensions ----
        static bool IsMarkup(string s) => s != null && s.StartsWith("{") && !s.StartsWith("{}") && s.TrimEnd().EndsWith("}");

        sealed class Ext { public string Name; public List<object> Positional = new List<object>(); public Dictionary<string, object> Named = new Dictionary<string, object>(); }

        static Ext Parse(string s)
        {
            s = s.Trim();
            var inner = s.Substring(1, s.Length - 2).Trim();
            int i = 0;
            while (i < inner.Length && !char.IsWhiteSpace(inner[i]) && inner[i] != ',') i++;
            var ext = new Ext { Name = inner.Substring(0, i) };
            foreach (var part in SplitArgs(inner.Substring(i)))
            {
                int eq = TopLevelIndexOf(part, '=');
                object Val(string v) { v = v.Trim(); if (v.Length >= 2 && (v[0] == '\'' || v[0] == '"') && v[v.Length - 1] == v[0]) return v.Substring(1, v.Length - 2); return IsMarkup(v) ? Parse(v) : (object)v; }
                if (eq > 0 && !part.TrimStart().StartsWith("{")) ext.Named[part.Substring(0, eq).Trim()] = Val(part.Substring(eq + 1));
                else ext.Positional.Add(Val(part));
            }
            return ext;
        }

        static int TopLevelIndexOf(string s, char c)
        {
            int depth = 0; char q = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                if (q != '\0') { if (s[i] == q) q = '\0'; continue; }
                if (s[i] == '\'' || s[i] == '"') q = s[i];
                else if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (depth == 0 && s[i] == c) return i;
            }
            return -1;
        }

        static IEnumerable<string> SplitArgs(string s)
        {
            int depth = 0, start = 0; char q = '\0';
            for (int i = 0; i <= s.Length; i++)
            {
                if (i < s.Length && q != '\0') { if (s[i] == q) q = '\0'; continue; }
                if (i == s.Length || (depth == 0 && s[i] == ','))
                {
                    var part = s.Substring(start, i - start).Trim();
                    if (part.Length > 0) yield return part;
                    start = i + 1;
                    continue;
                }
                if (s[i] == '\'' || s[i] == '"') q = s[i];
                else if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
            }
        }

        object Markup(string raw, XElement el, Type target, bool inSetter = false) => Eval(Parse(raw), el, target, inSetter);

        object Eval(object arg, XElement el, Type target, bool inSetter = false)
        {
            if (!(arg is Ext e)) return arg;
            string name = e.Name; int c = name.IndexOf(':');
            var ns = c < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(name.Substring(0, c));
            var local = c < 0 ? name : name.Substring(c + 1);
            if (local.EndsWith("Extension")) local = local.Substring(0, local.Length - 9);
            string First(string key) => (e.Named.TryGetValue(key, out var v) ? v : e.Positional.FirstOrDefault()) as string;
            switch (local)
            {
                case "Binding":
                // TemplateBinding becomes an ordinary Binding with the same path. It therefore
                // resolves against the BindingContext, not against the templated parent as in
                // Xamarin.Forms.
                case "TemplateBinding":
                    var d = new Dictionary<string, object>(e.Named);
                    if (e.Positional.Count > 0 && !d.ContainsKey("Path")) d["Path"] = e.Positional[0];
                    return MakeBinding(d, el);
                case "StaticResource":
                    var key = First("Key");
                    if (TryResource(key, out var res)) return res;
                    // A missing key only warns and gives null, where Xamarin.Forms throws a
                    // XamlParseException.
                    XamlLog.Warn("XAML: StaticResource not found: " + key);
                    return NullValue;
                case "DynamicResource":
                    return new DynamicResourceRef(First("Key"));
                case "Static":
                    return StaticMember(First("Member"), el) ?? NullValue;
                case "Reference":
                    var rn = First("Name");
                    return FindName(rn) ?? (object)new ReferenceSource { Resolver = () => FindName(rn) };
                case "Null":
                    return NullValue;
                case "Type":
                    return ResolveTypeName(First("TypeName"), el);
                case "DataTemplate":
                    var tt = ResolveTypeName(First("TypeName"), el);
                    return tt == null ? null : new DataTemplate(tt);
                case "OnPlatform":
                case "OnIdiom":
                case "AppThemeBinding":
                    var pk = local == "OnPlatform" ? "Android" : local == "OnIdiom" ? "Phone" : "Light";
                    var pv = e.Named.TryGetValue(pk, out var x) ? x : e.Named.TryGetValue("Default", out var y) ? y : null;
                    pv = Eval(pv, el, target, inSetter);
                    return pv is string ps && target != typeof(object) && target != typeof(string) ? ValueConverter.ConvertTo(ps, target) : pv;
            }
            // An unknown markup extension yields null with a warning. This includes a custom
            // IMarkupExtension class, which Xamarin.Forms would create and call.
            XamlLog.Warn("XAML: unknown markup extension {" + name + "}");
            return NullValue;
        }

        Binding MakeBinding(Dictionary<string, object> d, XElement el)
        {
            var b = new Binding();
            foreach (var kv in d)
            {
                var v = kv.Value is string str && IsMarkup(str) ? Markup(str, el, typeof(object)) : Eval(kv.Value, el, typeof(object));
                if (v == NullValue) v = null;
                // Binding properties not named in this switch are dropped without a warning,
                // unlike Xamarin.Forms, which can set any of them from markup.
                switch (kv.Key)
                {
                    case "Path": b.Path = v as string; break;
                    case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)v, true); break;
                    case "Converter": b.Converter = v as IValueConverter; break;
                    case "ConverterParameter": b.ConverterParameter = v; break;
                    case "StringFormat": b.StringFormat = v as string; break;
                    case "Source": b.Source = v; break;
                    case "TargetNullValue": b.TargetNullValue = v; break;
                    case "FallbackValue": b.FallbackValue = v; break;
                    case "UpdateSourceEventName": b.UpdateSourceEventName = v as string; break;
                }
            }
            return b;
        }

        bool TryResource(string key, out object value)
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                var o = stack[i];
                if (o is ResourceDictionary rd && rd.TryGetValue(key, out value)) return true;
                if (o is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
                if (o is Application app && app.HasResources && app.Resources.TryGetValue(key, out value)) return true;
            }
            return ResourceLookup.TryFind(root, key, out value);
        }

        static object StaticMember(string member, XElement el)
        {
            if (string.IsNullOrEmpty(member)) return null;
            int dot = member.LastIndexOf('.');
            var type = ResolveTypeName(member.Substring(0, dot), el);
            var m = member.Substring(dot + 1);
            if (type == null) return null;
            const BindingFlags F = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var f = type.GetField(m, F);
            if (f != null) return f.GetValue(null);
            var p = type.GetProperty(m, F);
            if (p != null) return p.GetValue(null);
            XamlLog.Warn("XAML: x:Static member not found: " + member);
            return null;
        }
    }
}

namespace Xamarin.Forms
{
    // Stands for an element whose type the loader could not find: keeps its attributes (as extras) and its children.
    internal sealed class XamlUnknownElement : StackLayout
    {
        public string TypeName { get; set; }
    }
}
