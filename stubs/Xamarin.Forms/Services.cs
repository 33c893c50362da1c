// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    // Messages go to the subscribers of the same name and the same sender (and argument) types, at once, on the sender's thread.
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public string Message;
            public Type Sender;
            public Type Args;
            public Action<object, object> Callback;
        }

        static readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// No source parameter here, so every sender of the given type reaches the callback, unlike
        /// Xamarin.Forms, where an optional source limits the callback to that one sender.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), null, (s, a) => callback((TSender)s));
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), typeof(TArgs), (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Deliver(sender, message, typeof(TSender), null, null);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Deliver(sender, message, typeof(TSender), typeof(TArgs), args);
        }

        // A new app process: nobody is subscribed.
        public static void Reset()
        {
            lock (subscriptions)
            {
                subscriptions.Clear();
            }
        }

        /// <summary>
        /// The subscriber is only checked for null and never stored, so a callback stays registered
        /// until Reset; Xamarin.Forms keeps the subscriber, by a weak reference, and uses it for
        /// Unsubscribe.
        /// </summary>
        static void Add(object subscriber, string message, Type sender, Type args, Action<object, object> callback)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            lock (subscriptions)
            {
                subscriptions.Add(new Subscription { Message = message, Sender = sender, Args = args, Callback = callback });
            }
        }

        static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Subscription> matching;
            lock (subscriptions)
            {
                matching = subscriptions.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType).ToList();
            }
            foreach (var s in matching)
            {
                s.Callback(sender, args);
            }
        }
    }

    // Animations take no time here: the final value is set at once.
    public sealed class Easing
    {
        public static readonly Easing Linear = new Easing();
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Length and easing are ignored. False is also what Xamarin.Forms gives when an animation
        /// runs to its end rather than being cancelled.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            view.Opacity = opacity;
            return Task.FromResult(false);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    // The names of one XAML file or hand-written InitializeComponent; Element.FindByName searches the nearest scope up the tree.
    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> names;

        public NameScope()
        {
            names = new Dictionary<string, object>();
        }

        internal NameScope(Dictionary<string, object> names)
        {
            this.names = names;
        }

        public object FindByName(string name)
        {
            return names.TryGetValue(name, out var value) ? value : null;
        }

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name))
            {
                throw new ArgumentException("An element with the name \"" + name + "\" already exists in this NameScope");
            }
            names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable)
        {
            return (bindable as Element)?.NameScope;
        }

        /// <summary>
        /// Only an Element carries a scope here: on any other BindableObject the value is dropped
        /// and GetNameScope gives null, while Xamarin.Forms stores it as an attached property on
        /// any bindable object.
        /// </summary>
        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable is Element element)
            {
                element.NameScope = value;
            }
        }
    }

    public static class NumericExtensions
    {
        // Within [min, max]; max wins when the range is empty.
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(Math.Max(self, min), max);
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    // Android's WebView zoom controls: only held.
    public static class WebView
    {
        public static readonly BindableProperty EnableZoomControlsProperty = BindableProperty.CreateAttached("EnableZoomControls", typeof(bool), typeof(WebView), false);
        public static readonly BindableProperty DisplayZoomControlsProperty = BindableProperty.CreateAttached("DisplayZoomControls", typeof(bool), typeof(WebView), true);

        public static void SetEnableZoomControls(BindableObject element, bool value)
        {
            element.SetValue(EnableZoomControlsProperty, value);
        }

        public static void SetDisplayZoomControls(BindableObject element, bool value)
        {
            element.SetValue(DisplayZoomControlsProperty, value);
        }
    }
}
