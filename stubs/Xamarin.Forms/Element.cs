// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms element tree, gestures and data triggers. Setting Parent passes
    /// down the binding context and re-resolves dynamic resources through PropagationChildren, and
    /// name and resource lookups climb the Parent chain. ElementCollection links and unlinks Parent
    /// as children come and go, and an explicit Style overrides the implicit one keyed by the
    /// type's full name. Gestures fire only when the phone calls the Send methods, and a
    /// DataTrigger follows its binding through a hidden probe, saving the target's values and
    /// restoring them when the condition ends.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Element : BindableObject
    {
        static readonly IReadOnlyList<Element> none = new Element[0];
        Element parent;

        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element), null);

        // Set by the XAML loader on the root of each loaded file and of each DataTemplate instance, or by NameScope.SetNameScope.
        internal Xamarin.Forms.Internals.INameScope NameScope;

        public string StyleId { get; set; }

        public string ClassId
        {
            get { return (string)GetValue(ClassIdProperty); }
            set { SetValue(ClassIdProperty, value); }
        }

        public Element Parent
        {
            get { return parent; }
            set
            {
                if (parent == value)
                {
                    return;
                }
                parent = value;
                OnParentSet();
            }
        }

        // The children the phone walks (Page -> Content -> Children ...).
        public virtual IReadOnlyList<Element> LogicalChildren
        {
            get { return none; }
        }

        // Children that inherit BindingContext and resources; never realises anything lazily.
        internal virtual IEnumerable<Element> PropagationChildren
        {
            get { return LogicalChildren; }
        }

        protected virtual void OnParentSet()
        {
            SetInheritedBindingContext(this, parent?.BindingContext);
            OnPropertyChanged(nameof(Parent));
            RefreshTree(this);
        }

        static void RefreshTree(Element e)
        {
            e.ApplyDynamicResources();
            foreach (var c in e.PropagationChildren.ToList())
            {
                RefreshTree(c);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var c in PropagationChildren.ToList())
            {
                SetInheritedBindingContext(c, BindingContext);
            }
        }

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                if (e.NameScope != null)
                {
                    return e.NameScope.FindByName(name);
                }
            }
            return null;
        }

        // Every element below this one through LogicalChildren, depth first (for tests).
        public IEnumerable<Element> Descendants()
        {
            foreach (var child in LogicalChildren.ToList())
            {
                yield return child;
                foreach (var e in child.Descendants())
                {
                    yield return e;
                }
            }
        }

        public T FindByName<T>(string name)
        {
            return (T)FindByName(name);
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            SetDynamic(property, key, false);
        }

        public void RemoveDynamicResource(BindableProperty property)
        {
            RemoveDynamic(property);
        }

        internal virtual ResourceDictionary LocalResources
        {
            get { return null; }
        }

        internal override bool TryFindResource(string key, out object value)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                var rd = e.LocalResources;
                if (rd != null && rd.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            return base.TryFindResource(key, out value);
        }
    }

    // Children collection that sets each item's Parent and tells its owner about changes.
    internal class ElementCollection<T> : Collection<T> where T : class
    {
        readonly Element owner;
        readonly Action changed;

        public ElementCollection(Element owner, Action changed = null)
        {
            this.owner = owner;
            this.changed = changed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element e)
            {
                e.Parent = owner;
            }
            changed?.Invoke();
        }

        protected override void SetItem(int index, T item)
        {
            if (this[index] is Element old)
            {
                old.Parent = null;
            }
            base.SetItem(index, item);
            if (item is Element e)
            {
                e.Parent = owner;
            }
            changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is Element old)
            {
                old.Parent = null;
            }
            base.RemoveItem(index);
            changed?.Invoke();
        }

        protected override void ClearItems()
        {
            foreach (var item in this.OfType<Element>())
            {
                item.Parent = null;
            }
            base.ClearItems();
            changed?.Invoke();
        }
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).UpdateStyle());

        // Implicit style = the resource keyed by the element's own type's full name, found like a dynamic resource.
        internal static readonly BindableProperty ImplicitStyleProperty = BindableProperty.Create("ImplicitStyle", typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).UpdateStyle());

        Style applied;

        public NavigableElement()
        {
            SetDynamic(ImplicitStyleProperty, GetType().FullName, false, false);
        }

        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public INavigation Navigation
        {
            get { return navigation ?? (navigation = new PageNavigation(this)); }
        }

        INavigation navigation;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            (navigation as PageNavigation)?.Attached();
        }

        void UpdateStyle()
        {
            var style = Style ?? (Style)GetValue(ImplicitStyleProperty);
            if (style == applied)
            {
                return;
            }
            applied?.UnApply(this);
            applied = style;
            style?.Apply(this);
        }
    }

    public partial class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), 0.5);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), 0.5);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);

        // Held only: nothing is drawn.
        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        ResourceDictionary resources;

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public double WidthRequest
        {
            get { return (double)GetValue(WidthRequestProperty); }
            set { SetValue(WidthRequestProperty, value); }
        }

        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public FlowDirection FlowDirection
        {
            get { return (FlowDirection)GetValue(FlowDirectionProperty); }
            set { SetValue(FlowDirectionProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public double AnchorX
        {
            get { return (double)GetValue(AnchorXProperty); }
            set { SetValue(AnchorXProperty, value); }
        }

        public double AnchorY
        {
            get { return (double)GetValue(AnchorYProperty); }
            set { SetValue(AnchorYProperty, value); }
        }

        public double TranslationX
        {
            get { return (double)GetValue(TranslationXProperty); }
            set { SetValue(TranslationXProperty, value); }
        }

        public double TranslationY
        {
            get { return (double)GetValue(TranslationYProperty); }
            set { SetValue(TranslationYProperty, value); }
        }

        // Nothing is ever laid out: an element keeps the bounds of one that was never measured.
        public double X
        {
            get { return 0; }
        }

        public double Y
        {
            get { return 0; }
        }

        public double Width
        {
            get { return -1; }
        }

        public double Height
        {
            get { return -1; }
        }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set
            {
                resources = value;
                RefreshDynamicResources();
            }
        }

        internal override ResourceDictionary LocalResources
        {
            get { return resources; }
        }
    }

    public partial class VisualElement
    {
        /// <summary>
        /// In this stub Background is a plain property, so it cannot be bound, styled or set from a
        /// dynamic resource; Xamarin.Forms backs it with BackgroundProperty.
        /// </summary>
        public Brush Background { get; set; }

        // The look asked for ("Material"); nothing draws it.
        public string Visual { get; set; }

        // The phone has no keyboard: Focus only says yes.
        public bool Focus()
        {
            return true;
        }

        // Triggers added from code (DataTrigger): each one follows its binding from the moment it is added.
        public IList<TriggerBase> Triggers
        {
            get
            {
                if (triggers == null)
                {
                    triggers = new TriggerList(this);
                }
                return triggers;
            }
        }

        TriggerList triggers;

        sealed class TriggerList : System.Collections.ObjectModel.Collection<TriggerBase>
        {
            readonly VisualElement owner;

            public TriggerList(VisualElement owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Only insertion attaches a trigger here, so a removed trigger keeps acting and one
            /// set by index is never attached; Xamarin.Forms attaches and detaches triggers as its
            /// collection changes.
            /// </summary>
            protected override void InsertItem(int index, TriggerBase item)
            {
                base.InsertItem(index, item);
                item.Attach(owner);
            }
        }

        // Never raised: the phone has no keyboard focus.
        public event EventHandler<FocusEventArgs> Focused
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler<FocusEventArgs> Unfocused
        {
            add
            {
            }
            remove
            {
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        readonly ElementCollection<IGestureRecognizer> gestureRecognizers;

        public View()
        {
            gestureRecognizers = new ElementCollection<IGestureRecognizer>(this);
        }

        public LayoutOptions HorizontalOptions
        {
            get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
            set { SetValue(HorizontalOptionsProperty, value); }
        }

        public LayoutOptions VerticalOptions
        {
            get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
            set { SetValue(VerticalOptionsProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public IList<IGestureRecognizer> GestureRecognizers
        {
            get { return gestureRecognizers; }
        }

        internal override IEnumerable<Element> PropagationChildren
        {
            get { return base.PropagationChildren.Concat(gestureRecognizers.OfType<Element>()); }
        }
    }

    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public int NumberOfTapsRequired
        {
            get { return (int)GetValue(NumberOfTapsRequiredProperty); }
            set { SetValue(NumberOfTapsRequiredProperty, value); }
        }

        public event EventHandler Tapped;

        // Called by the phone for a tap on the view that holds this recognizer.
        public void SendTapped(View sender)
        {
            // Here tapping only raises Tapped with empty arguments; Xamarin.Forms also runs
            // Command with CommandParameter and passes CommandParameter in TappedEventArgs.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public sealed class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object parameter, SwipeDirection direction)
        {
            Parameter = parameter;
            Direction = direction;
        }

        public object Parameter { get; private set; }
        public SwipeDirection Direction { get; private set; }
    }

    public sealed class SwipeGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(SwipeDirection), typeof(SwipeGestureRecognizer), default(SwipeDirection));

        public SwipeDirection Direction
        {
            get { return (SwipeDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public event EventHandler<SwipedEventArgs> Swiped;

        // Called by the phone for a swipe over the view that holds this recognizer, in one of its directions.
        public void SendSwiped(View sender, SwipeDirection direction)
        {
            // Parameter is always null in this stub; Xamarin.Forms passes CommandParameter there
            // and runs Command before raising Swiped.
            Swiped?.Invoke(sender, new SwipedEventArgs(null, direction));
        }
    }

    public sealed class PinchGestureUpdatedEventArgs : EventArgs
    {
        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale, Point origin)
        {
            Status = status;
            Scale = scale;
            ScaleOrigin = origin;
        }

        public GestureStatus Status { get; private set; }
        public double Scale { get; private set; }
        public Point ScaleOrigin { get; private set; }
    }

    public sealed class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;

        // Called by the phone: one update of a pinch (Started, then Running with the scale since the last update, then Completed).
        public void SendPinch(View sender, GestureStatus status, double scale, Point origin)
        {
            PinchUpdated?.Invoke(sender, new PinchGestureUpdatedEventArgs(status, scale, origin));
        }
    }

    public abstract class TriggerBase : BindableObject
    {
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal abstract void Attach(VisualElement target);
    }

    // Applies its setters while the bound value equals Value (compared as text, ignoring case, as XAML gives it), and takes them back otherwise.
    public sealed class DataTrigger : TriggerBase
    {
        static readonly BindableProperty ProbeProperty = BindableProperty.Create("Probe", typeof(object), typeof(DataTrigger), null,
            propertyChanged: (b, o, n) => ((Probe)b).Trigger.Update(((Probe)b).Target, n));

        public DataTrigger(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        sealed class Probe : BindableObject
        {
            public DataTrigger Trigger;
            public VisualElement Target;
        }

        internal override void Attach(VisualElement target)
        {
            var probe = new Probe { Trigger = this, Target = target, BindingContext = target.BindingContext };
            target.BindingContextChanged += (s, e) => probe.BindingContext = target.BindingContext;
            probe.SetBinding(ProbeProperty, Binding);
        }

        void Update(VisualElement target, object value)
        {
            var text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            var want = Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            bool on = value != null && (Equals(value, Value) || string.Equals(text, want, StringComparison.OrdinalIgnoreCase));
            if (on == applied)
            {
                return;
            }
            applied = on;
            // Applied setters win over the element's own values, which come back when the condition ends.
            foreach (var setter in Setters)
            {
                if (on)
                {
                    if (!saved.ContainsKey(setter.Property))
                    {
                        saved[setter.Property] = target.GetValue(setter.Property);
                    }
                    target.SetValue(setter.Property, Xaml.XamlConvert.To(setter.Value, setter.Property.ReturnType));
                }
                else if (saved.TryGetValue(setter.Property, out var old))
                {
                    target.SetValue(setter.Property, old);
                    saved.Remove(setter.Property);
                }
            }
        }

        bool applied;
        readonly Dictionary<BindableProperty, object> saved = new Dictionary<BindableProperty, object>();
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return element.FindByName<T>(name);
        }
    }
}
