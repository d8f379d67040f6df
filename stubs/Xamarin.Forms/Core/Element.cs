// Stand-in for Xamarin.Forms: Element/VisualElement/View tree, name scopes, behaviors, gestures. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public abstract class Element : BindableObject
    {
        Element parent;
        internal readonly List<Element> logicalChildren = new List<Element>();
        internal INameScope nameScope;

        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create("AutomationId", typeof(string), typeof(Element));
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create("ClassId", typeof(string), typeof(Element));

        public Guid Id { get; } = Guid.NewGuid();
        public string StyleId { get; set; }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public event EventHandler ParentChanged;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                parent?.logicalChildren.Remove(this);
                parent = value;
                if (value != null && !value.logicalChildren.Contains(this)) value.logicalChildren.Add(this);
                SetInheritedBindingContext(this, value?.BindingContext);
                ApplyImplicitStyleAndResources(this);
                OnParentSet();
                ParentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnParentSet() { }
        protected virtual void OnChildAdded(Element child) { }
        protected virtual void OnChildRemoved(Element child) { }

        internal void AddChild(Element child) { if (child != null) { child.Parent = this; OnChildAdded(child); } }
        internal void RemoveChild(Element child) { if (child != null && child.parent == this) { child.Parent = null; OnChildRemoved(child); } }

        internal override void PropagateBindingContext()
        {
            foreach (var c in logicalChildren.ToList()) SetInheritedBindingContext(c, BindingContext);
        }

        static void ApplyImplicitStyleAndResources(Element root)
        {
            var stack = new Stack<Element>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var e = stack.Pop();
                e.RefreshDynamicResources();
                if (e is VisualElement ve && !ve.IsSet(VisualElement.StyleProperty) && !ve.implicitStyleApplied)
                {
                    for (var t = ve.GetType(); t != null && t != typeof(object); t = t.BaseType)
                        if (ResourceLookup.TryFind(ve, t.FullName, out var s) && s is Style st && (t == ve.GetType() || st.ApplyToDerivedTypes))
                        { ve.implicitStyleApplied = true; Style.Apply(st, ve); break; }
                }
                foreach (var c in e.logicalChildren) stack.Push(c);
            }
        }

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicResourceCore(property, key, false);

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.nameScope != null) return e.nameScope.FindByName(name);
            return null;
        }

        internal IEnumerable<Element> Descendants()
        {
            foreach (var c in logicalChildren.ToList())
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }

        // The children the text screen shows, in order.
        internal virtual IEnumerable<Element> VisualChildren => Enumerable.Empty<Element>();
    }

    public class VisualElement : Element
    {
        internal bool implicitStyleApplied;
        ResourceDictionary resources;

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create("MinimumHeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create("MinimumWidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create("Scale", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationXProperty = BindableProperty.Create("RotationX", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create("TranslationX", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create("TranslationY", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create("InputTransparent", typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null, propertyChanged: Style.StyleChanged);
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(double), typeof(VisualElement), -1d);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double RotationX { get => (double)GetValue(RotationXProperty); set => SetValue(RotationXProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public bool IsOpaque { get; set; }
        public bool IsFocused { get; private set; }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        /// <summary>
        /// X and Y are always 0 in this stub, whereas in Xamarin.Forms they give the position that
        /// layout assigned.
        /// </summary>
        public double X => 0;
        public double Y => 0;
        public IList<Behavior> Behaviors { get; }
        public IList<object> Triggers { get; } = new List<object>();
        public INavigation Navigation => NavigationProxy.For(this);

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        public VisualElement()
        {
            var b = new ObservableCollection<Behavior>();
            b.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (Behavior x in e.OldItems) x.DetachFrom(this);
                if (e.NewItems != null) foreach (Behavior x in e.NewItems) x.AttachTo(this);
            };
            Behaviors = b;
        }

        internal bool HasResources => resources != null;
        public ResourceDictionary Resources
        {
            get => resources ??= new ResourceDictionary();
            set { resources = value; DynamicResources.Changed(); }
        }

        /// <summary>
        /// Focus always marks the element as focused, raises Focused and returns true, whereas in
        /// Xamarin.Forms the platform decides and the call can return false.
        /// </summary>
        public bool Focus() { IsFocused = true; Focused?.Invoke(this, new FocusEventArgs(this, true)); OnFocusRequested(); return true; }
        internal virtual void OnFocusRequested() { }
        public void Unfocus() { IsFocused = false; Unfocused?.Invoke(this, new FocusEventArgs(this, false)); }

        protected virtual void OnSizeAllocated(double width, double height) { }
        internal void Layout(double width, double height)
        {
            if (Width == width && Height == height) return;
            SetValueCore(WidthProperty, width, Src.Inherited);
            SetValueCore(HeightProperty, height, Src.Inherited);
            OnSizeAllocated(width, height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both bodies are empty, unlike Xamarin.Forms, which tracks open batches for the
        /// renderers.
        /// </summary>
        public void BatchBegin() { }
        public void BatchCommit() { }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        public View()
        {
            var g = new ObservableCollection<IGestureRecognizer>();
            g.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var x in e.OldItems.OfType<Element>()) RemoveChild(x);
                if (e.NewItems != null) foreach (var x in e.NewItems.OfType<Element>()) AddChild(x);
            };
            GestureRecognizers = g;
        }
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior() : this(typeof(BindableObject)) { }
        internal Behavior(Type associatedType) { AssociatedType = associatedType; }
        protected Type AssociatedType { get; }
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        /// <summary>
        /// Attaching to an object that is not a T fails here with an InvalidCastException from the
        /// cast, whereas Xamarin.Forms checks AssociatedType first and throws
        /// InvalidOperationException.
        /// </summary>
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create("NumberOfTapsRequired", typeof(int), typeof(TapGestureRecognizer), 1);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public event EventHandler Tapped;

        internal void SendTapped(View sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed class SwipeGestureRecognizer : GestureRecognizer
    {
        /// <summary>
        /// Command, CommandParameter and Direction are plain properties here, not bindable ones as
        /// in Xamarin.Forms, so bindings cannot target them, and nothing in this stub raises
        /// Swiped.
        /// </summary>
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public SwipeDirection Direction { get; set; }
        public event EventHandler<EventArgs> Swiped;
    }

    [Flags] public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default(T);
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        object INameScope.FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;
        /// <summary>
        /// A repeated name overwrites the earlier element here, whereas the Xamarin.Forms NameScope
        /// throws ArgumentException for a duplicate name.
        /// </summary>
        void INameScope.RegisterName(string name, object scopedElement) => names[name] = scopedElement;
        void INameScope.UnregisterName(string name) => names.Remove(name);

        public static INameScope GetNameScope(BindableObject bindable) => (bindable as Element)?.nameScope;
        public static void SetNameScope(BindableObject bindable, INameScope value) { if (bindable is Element e) e.nameScope = value; }
    }
}
