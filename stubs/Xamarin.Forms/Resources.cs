// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    // Lookups search the own entries, then the dictionary loaded from Source, then the merged dictionaries, last added first.
    // Every change re-resolves the dynamic resources of all elements.
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> entries = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();
        internal ResourceDictionary MergedInstance;

        public ResourceDictionary()
        {
            merged.CollectionChanged += (s, e) => Changed();
        }

        public ICollection<ResourceDictionary> MergedDictionaries
        {
            get { return merged; }
        }

        public Uri Source { get; internal set; }

        public int Count
        {
            get { return entries.Count; }
        }

        public ICollection<string> Keys
        {
            get { return entries.Keys; }
        }

        public ICollection<object> Values
        {
            get { return entries.Values; }
        }

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value))
                {
                    return value;
                }
                throw new KeyNotFoundException("The resource '" + index + "' is not present in the dictionary.");
            }
            set
            {
                entries[index] = value;
                Changed();
            }
        }

        public void Add(string key, object value)
        {
            if (entries.ContainsKey(key))
            {
                throw new ArgumentException("A resource with the key '" + key + "' is already present in the ResourceDictionary.");
            }
            entries.Add(key, value);
            Changed();
        }

        // An implicit style: keyed by its target type's full name.
        public void Add(Style style)
        {
            // A second implicit style for the same target type silently replaces the first here.
            // Forms adds it under the same key and throws ArgumentException for the duplicate.
            entries[style.TargetType.FullName] = style;
            Changed();
        }

        public void Add(ResourceDictionary mergedResourceDictionary)
        {
            merged.Add(mergedResourceDictionary);
        }

        public bool ContainsKey(string key)
        {
            return entries.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            var removed = entries.Remove(key);
            Changed();
            return removed;
        }

        public void Clear()
        {
            entries.Clear();
            Changed();
        }

        public bool TryGetValue(string key, out object value)
        {
            if (entries.TryGetValue(key, out value))
            {
                return true;
            }
            if (MergedInstance != null && MergedInstance.TryGetValue(key, out value))
            {
                return true;
            }
            for (int i = merged.Count - 1; i >= 0; i--)
            {
                if (merged[i].TryGetValue(key, out value))
                {
                    return true;
                }
            }
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static void Changed()
        {
            BindableObject.RefreshDynamicResources();
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; private set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var setter in Setters)
            {
                setter.Apply(target);
            }
        }

        internal void UnApply(BindableObject target)
        {
            BasedOn?.UnApply(target);
            foreach (var setter in Setters)
            {
                target.ClearStyleValue(setter.Property);
            }
        }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        // A DynamicResource value makes the target follow that resource; other values are converted to the property's type or skipped.
        internal void Apply(BindableObject target)
        {
            if (Value is DynamicResource dynamic)
            {
                target.SetDynamic(Property, dynamic.Key, true);
            }
            else if (XamlConvert.TryTo(Value, Property.ReturnType, out var value))
            {
                target.SetStyleValue(Property, value);
            }
        }
    }

    public static class VisualStateManager
    {
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement), null,
            defaultValueCreator: b => new VisualStateGroupList());

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement)
        {
            return (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);
        }

        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value)
        {
            visualElement.SetValue(VisualStateGroupsProperty, value);
        }
    }

    // Visual states are only held: no state is ever applied.
    public class VisualStateGroupList : Collection<VisualStateGroup>
    {
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    [ContentProperty("Setters")]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }
}
