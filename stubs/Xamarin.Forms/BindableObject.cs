// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms binding core. BindableProperty holds definitions, and
    /// BindableObject keeps each property's local, style and created values in a dictionary of
    /// slots. BindingExpression resolves a dotted path against Source or the target's
    /// BindingContext, subscribes to INotifyPropertyChanged along the way, and writes the converted
    /// result back through SetLocal.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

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
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal BindingPropertyChangingDelegate PropertyChanging;
        internal ValidateValueDelegate ValidateValue;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        /// <summary>
        /// Xamarin.Forms throws ArgumentNullException for a null name, return type or declaring
        /// type, and ArgumentException when defaultValue is not an instance of returnType. This
        /// stub checks none of these.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DeclaringType = declaringType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                ValidateValue = validateValue,
                PropertyChanged = propertyChanged,
                PropertyChanging = propertyChanging,
                CoerceValue = coerceValue,
                DefaultValueCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }

        public override string ToString()
        {
            return DeclaringType.Name + "." + PropertyName;
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.OnBindingContextChanged());

        // Value layers: a local value (code, XAML, binding, dynamic resource) wins over a style value, which wins over the default.
        sealed class Slot
        {
            public object Local, Style, Created;
            public bool HasLocal, HasStyle, HasCreated;
            public BindingExpression Binding;
            public string LocalKey, StyleKey;
        }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();
        object inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set { SetValue(BindingContextProperty, value); }
        }

        public object GetValue(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s))
            {
                if (s.HasLocal)
                {
                    return s.Local;
                }
                if (s.HasStyle)
                {
                    return s.Style;
                }
            }
            if (property == BindingContextProperty)
            {
                return inheritedContext;
            }
            if (property.DefaultValueCreator != null)
            {
                s = GetSlot(property);
                if (!s.HasCreated)
                {
                    s.Created = property.DefaultValueCreator(this);
                    s.HasCreated = true;
                }
                return s.Created;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            var s = GetSlot(property);
            s.LocalKey = null;
            if (s.Binding != null && (s.Binding.Mode == BindingMode.OneWay || s.Binding.Mode == BindingMode.OneTime))
            {
                s.Binding.Detach();
                s.Binding = null;
            }
            SetLocal(property, value);
            if (s.Binding != null)
            {
                s.Binding.PushToSource(GetValue(property));
            }
        }

        public void ClearValue(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var s) || !s.HasLocal)
            {
                return;
            }
            var old = GetValue(property);
            s.HasLocal = false;
            s.Local = null;
            s.LocalKey = null;
            Changed(property, old);
        }

        public bool IsSet(BindableProperty property)
        {
            return slots.TryGetValue(property, out var s) && (s.HasLocal || s.HasStyle);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            var s = GetSlot(targetProperty);
            s.Binding?.Detach();
            s.LocalKey = null;
            // Xamarin.Forms accepts any BindingBase here, such as a TemplateBinding. This stub
            // casts to Binding, so any other kind throws InvalidCastException.
            s.Binding = new BindingExpression(this, targetProperty, (Binding)binding);
            s.Binding.Apply();
        }

        public void SetBinding(BindableProperty targetProperty, string path)
        {
            SetBinding(targetProperty, new Binding(path));
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s) && s.Binding != null)
            {
                s.Binding.Detach();
                s.Binding = null;
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable.slots.TryGetValue(BindingContextProperty, out var s) && s.HasLocal)
            {
                return;
            }
            if (ReferenceEquals(bindable.inheritedContext, value))
            {
                return;
            }
            var old = bindable.inheritedContext;
            bindable.inheritedContext = value;
            bindable.Changed(BindingContextProperty, old);
        }

        protected virtual void OnBindingContextChanged()
        {
            foreach (var kv in slots.Where(kv => kv.Value.Binding != null).ToList())
            {
                kv.Value.Binding.Apply();
            }
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        Slot GetSlot(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var s))
            {
                s = new Slot();
                slots[property] = s;
            }
            return s;
        }

        internal void SetLocal(BindableProperty property, object value)
        {
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
            {
                throw new ArgumentException("Value is an invalid value for " + property.PropertyName, nameof(value));
            }
            if (property.CoerceValue != null)
            {
                value = property.CoerceValue(this, value);
            }
            var old = GetValue(property);
            // Only the property's own PropertyChanging delegate runs here. SetLocal never calls
            // OnPropertyChanging, so the PropertyChanging event does not fire on a value change in
            // this stub, whereas Xamarin.Forms raises it before storing the new value.
            property.PropertyChanging?.Invoke(this, old, value);
            var s = GetSlot(property);
            s.Local = value;
            s.HasLocal = true;
            Changed(property, old);
        }

        internal void SetStyleValue(BindableProperty property, object value)
        {
            var old = GetValue(property);
            var s = GetSlot(property);
            s.StyleKey = null;
            s.Style = value;
            s.HasStyle = true;
            Changed(property, old);
        }

        internal void ClearStyleValue(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var s))
            {
                return;
            }
            var old = GetValue(property);
            s.StyleKey = null;
            s.HasStyle = false;
            s.Style = null;
            Changed(property, old);
        }

        void Changed(BindableProperty property, object old)
        {
            var value = GetValue(property);
            if (Equals(old, value))
            {
                return;
            }
            property.PropertyChanged?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        // Dynamic resources: every object holding one is kept (weakly) in one list and re-resolved whenever any
        // ResourceDictionary changes or the object moves in the element tree.
        static readonly List<WeakReference<BindableObject>> dynamicUsers = new List<WeakReference<BindableObject>>();
        bool registered;

        internal void SetDynamic(BindableProperty property, string key, bool fromStyle, bool apply = true)
        {
            var s = GetSlot(property);
            if (fromStyle)
            {
                s.StyleKey = key;
            }
            else
            {
                s.Binding?.Detach();
                s.Binding = null;
                s.LocalKey = key;
            }
            if (!registered)
            {
                registered = true;
                lock (dynamicUsers)
                {
                    dynamicUsers.Add(new WeakReference<BindableObject>(this));
                }
            }
            if (apply)
            {
                ApplyDynamicResources();
            }
        }

        internal void RemoveDynamic(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s))
            {
                s.LocalKey = null;
            }
        }

        internal void ApplyDynamicResources()
        {
            if (!registered)
            {
                return;
            }
            foreach (var kv in slots.Where(kv => kv.Value.LocalKey != null || kv.Value.StyleKey != null).ToList())
            {
                var p = kv.Key;
                var s = kv.Value;
                var key = s.LocalKey ?? s.StyleKey;
                bool local = s.LocalKey != null;
                if (!TryFindResource(key, out var value))
                {
                    if (p == NavigableElement.ImplicitStyleProperty && s.HasLocal)
                    {
                        SetLocal(p, null);
                    }
                    continue;
                }
                if (!XamlConvert.TryTo(value, p.ReturnType, out value))
                {
                    continue;
                }
                if (local)
                {
                    SetLocal(p, value);
                }
                else
                {
                    SetStyleValue(p, value);
                    s.StyleKey = key;
                }
            }
        }

        internal virtual bool TryFindResource(string key, out object value)
        {
            value = null;
            var app = Application.Current;
            return app != null && app.Resources.TryGetValue(key, out value);
        }

        internal static void RefreshDynamicResources()
        {
            List<BindableObject> alive = new List<BindableObject>();
            lock (dynamicUsers)
            {
                dynamicUsers.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var w in dynamicUsers)
                {
                    if (w.TryGetTarget(out var o))
                    {
                        alive.Add(o);
                    }
                }
            }
            foreach (var o in alive)
            {
                o.ApplyDynamicResources();
            }
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, object source = null)
        {
            Path = path;
            Mode = mode;
            Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }
    }

    // One live binding: evaluates Path against Source or the target's BindingContext and follows INotifyPropertyChanged on every step.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        object leafObject;
        PropertyInfo leafProperty;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
        }

        public BindingMode Mode
        {
            get { return binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode; }
        }

        public void Apply()
        {
            Detach();
            leafObject = null;
            leafProperty = null;
            object value = binding.Source ?? (property == BindableObject.BindingContextProperty ? null : target.BindingContext);
            if (value == null)
            {
                return;
            }
            var path = binding.Path;
            if (!string.IsNullOrEmpty(path) && path.Trim() != ".")
            {
                var parts = path.Split('.');
                for (int i = 0; i < parts.Length; i++)
                {
                    if (value == null)
                    {
                        break;
                    }
                    if (value is INotifyPropertyChanged npc && Mode != BindingMode.OneTime)
                    {
                        npc.PropertyChanged += SourceChanged;
                        watched.Add(npc);
                    }
                    var pi = FindProperty(value.GetType(), parts[i].Trim());
                    if (pi == null)
                    {
                        Log.Warning("Binding", "'" + parts[i] + "' property not found on '" + value.GetType().FullName + "'");
                        value = null;
                        break;
                    }
                    leafObject = value;
                    leafProperty = pi;
                    value = pi.GetValue(value);
                }
            }
            if (Mode == BindingMode.OneWayToSource)
            {
                return;
            }
            if (XamlConvert.TryTo(value, property.ReturnType, out var converted))
            {
                target.SetLocal(property, converted);
            }
        }

        public void PushToSource(object value)
        {
            if ((Mode == BindingMode.TwoWay || Mode == BindingMode.OneWayToSource) && leafObject != null && leafProperty.CanWrite
                && XamlConvert.TryTo(value, leafProperty.PropertyType, out var converted))
            {
                leafProperty.SetValue(leafObject, converted);
            }
        }

        public void Detach()
        {
            foreach (var npc in watched)
            {
                npc.PropertyChanged -= SourceChanged;
            }
            watched.Clear();
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || binding.Path.Split('.').Any(p => p.Trim() == e.PropertyName))
            {
                Apply();
            }
        }

        /// <summary>
        /// Indexed properties are skipped, and paths are only split on dots. An indexer step such
        /// as "Items[0]", which Xamarin.Forms paths accept, is therefore not found here and ends
        /// the path with a warning.
        /// </summary>
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.GetIndexParameters().Length == 0)
                {
                    return pi;
                }
            }
            return null;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public class DynamicResource
    {
        public DynamicResource(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    public static class Log
    {
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Warnings are only appended to Messages as "category: message" strings. The library's Log
        /// passes them to its registered listeners instead.
        /// </summary>
        public static void Warning(string category, string message)
        {
            lock (Messages)
            {
                Messages.Add(category + ": " + message);
            }
        }
    }
}
