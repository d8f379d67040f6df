// Stand-in for the Xamarin.Forms XAML build task (XamlG): emits the x:Class partial of each .xaml. Not the real tool.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace XamlG
{
	[Generator(LanguageNames.CSharp)]
	public sealed class XamlGenerator : IIncrementalGenerator
	{
		const string FormsNs = "http://xamarin.com/schemas/2014/forms";
		const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";

#pragma warning disable RS2008
		static readonly DiagnosticDescriptor Skipped = new DiagnosticDescriptor("XAMLG001", "XAML file skipped",
			"XamlG skipped '{0}': {1}", "XamlG", DiagnosticSeverity.Warning, true);
#pragma warning restore RS2008

		sealed class XamlClass
		{
			public string Path, FullName, Namespace, Name, BaseType, Error;
			public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>(); // name -> type

			public string Key => Path + "|" + Error + "|" + FullName + "|" + BaseType + "|" +
				string.Join(",", Fields.Select(f => f.Key + ":" + f.Value));
			public override bool Equals(object obj) => obj is XamlClass o && o.Key == Key;
			public override int GetHashCode() => Key.GetHashCode();
		}

		public void Initialize(IncrementalGeneratorInitializationContext context)
		{
			var classes = context.AdditionalTextsProvider
				.Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
				.Select((f, ct) => Parse(f.Path, f.GetText(ct)))
				.Where(c => c != null)
				.Collect();
			context.RegisterSourceOutput(classes.Combine(context.CompilationProvider), (spc, pair) => Emit(spc, pair.Left, pair.Right));
		}

		static XamlClass Parse(string path, SourceText text)
		{
			var c = new XamlClass { Path = path };
			try
			{
				if (text == null) throw new InvalidOperationException("file could not be read");
				var root = XDocument.Parse(text.ToString()).Root;
				var cls = (string)root.Attribute(XName.Get("Class", XNs));
				if (string.IsNullOrWhiteSpace(cls)) return null; // no x:Class: nothing to generate
				c.FullName = cls.Trim();
				var dot = c.FullName.LastIndexOf('.');
				c.Namespace = dot < 0 ? null : c.FullName.Substring(0, dot);
				c.Name = c.FullName.Substring(dot + 1);
				c.BaseType = TypeOf(root);
				Collect(root, c.Fields);
			}
			catch (Exception e)
			{
				c.Error = e.Message;
			}
			return c;
		}

		static void Collect(XElement e, List<KeyValuePair<string, string>> fields)
		{
			var name = (string)e.Attribute(XName.Get("Name", XNs));
			if (!string.IsNullOrWhiteSpace(name) && fields.All(f => f.Key != name))
			{
				var type = TypeOf(e);
				if (type != null) fields.Add(new KeyValuePair<string, string>(name.Trim(), type));
			}
			foreach (var child in e.Elements())
			{
				var local = child.Name.LocalName;
				if (child.Name.NamespaceName == FormsNs && (local == "DataTemplate" || local == "ControlTemplate")) continue;
				Collect(child, fields);
			}
		}

		// The element's CLR type as global::Ns.Name (with x:TypeArguments), or null when its namespace maps to no type.
		static string TypeOf(XElement e)
		{
			var type = Map(e.Name.NamespaceName, e.Name.LocalName);
			if (type == null) return null;
			var args = (string)e.Attribute(XName.Get("TypeArguments", XNs));
			if (string.IsNullOrWhiteSpace(args)) return type;
			var list = args.Split(',').Select(a => a.Trim()).Select(a =>
			{
				var colon = a.IndexOf(':');
				var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(a.Substring(0, colon));
				return Map(ns?.NamespaceName ?? "", colon < 0 ? a : a.Substring(colon + 1))
					?? throw new InvalidOperationException("unknown type argument " + a);
			});
			return type + "<" + string.Join(", ", list) + ">";
		}

		static string Map(string xmlns, string local)
		{
			if (xmlns == FormsNs) return "global::Xamarin.Forms." + local;
			if (xmlns == XNs)
			{
				switch (local)
				{
					case "Boolean": case "Byte": case "Char": case "DateTime": case "Decimal": case "Double": case "Int16":
					case "Int32": case "Int64": case "Object": case "Single": case "String": case "TimeSpan": case "Uri":
						return "global::System." + local;
					default: return null;
				}
			}
			foreach (var prefix in new[] { "clr-namespace:", "using:" })
				if (xmlns.StartsWith(prefix, StringComparison.Ordinal))
				{
					var ns = xmlns.Substring(prefix.Length).Split(';')[0].Trim();
					return "global::" + (ns.Length == 0 ? "" : ns + ".") + local;
				}
			return null; // design-time (d:), markup-compatibility or unknown namespaces
		}

		static void Emit(SourceProductionContext spc, ImmutableArray<XamlClass> classes, Compilation compilation)
		{
			var done = new HashSet<string>();
			foreach (var c in classes)
			{
				if (c.Error == null && !done.Add(c.FullName)) c.Error = "x:Class " + c.FullName + " is already generated from another file";
				if (c.Error == null && c.BaseType == null) c.Error = "root element type cannot be mapped";
				if (c.Error != null)
				{
					spc.ReportDiagnostic(Diagnostic.Create(Skipped, Location.None, c.Path, c.Error));
					continue;
				}
				var existing = compilation.GetTypeByMetadataName(c.FullName);
				bool Declared(string member) => existing != null && existing.GetMembers(member).Length > 0;

				var sb = new StringBuilder();
				sb.AppendLine("// <auto-generated/>").AppendLine("#nullable disable");
				var indent = "";
				if (c.Namespace != null) { sb.AppendLine("namespace " + c.Namespace).AppendLine("{"); indent = "\t"; }
				sb.AppendLine(indent + "partial class " + c.Name + " : " + c.BaseType).AppendLine(indent + "{");
				var fields = c.Fields.Where(f => f.Key != c.Name && !Declared(f.Key)).ToList();
				foreach (var f in fields)
					sb.AppendLine(indent + "\tprivate " + f.Value + " " + f.Key + ";");
				if (existing == null || !existing.GetMembers("InitializeComponent").OfType<IMethodSymbol>().Any())
				{
					sb.AppendLine(indent + "\tprivate void InitializeComponent()").AppendLine(indent + "\t{");
					sb.AppendLine(indent + "\t\tglobal::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(" + c.Name + "));");
					foreach (var f in fields)
						sb.AppendLine(indent + "\t\t" + f.Key + " = global::Xamarin.Forms.NameScopeExtensions.FindByName<" + f.Value + ">(this, \"" + f.Key + "\");");
					sb.AppendLine(indent + "\t}");
				}
				sb.AppendLine(indent + "}");
				if (c.Namespace != null) sb.AppendLine("}");
				spc.AddSource(c.FullName + ".xaml.g.cs", SourceText.From(sb.ToString(), Encoding.UTF8));
			}
		}
	}
}
