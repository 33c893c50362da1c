// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        public static string RuntimePlatform
        {
            // Always Android in this stub, where Xamarin.Forms gives the platform the app actually
            // runs on.
            get { return Android; }
        }

        // The device loop's context: Forms.Init (or the phone) sets it; else the Application constructor captures the current one.
        public static SynchronizationContext MainThreadContext { get; set; }

        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public static void BeginInvokeOnMainThread(Action action)
        {
            var context = MainThreadContext ?? SynchronizationContext.Current;
            // With no context set or current, this stub runs the action at once on the calling
            // thread, where Xamarin.Forms queues it on the platform's UI thread.
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timers)
                    {
                        timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            }));
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // Font sizes in points for the named sizes (our own table).
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        public Type Implementor { get; private set; }
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance
    }

    // Get<T> finds the first registered or [assembly: Dependency]-marked type assignable to T; one shared instance per type.
    public static class DependencyService
    {
        static readonly List<Type> types = new List<Type>();
        static readonly Dictionary<Type, Type> mapped = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static readonly HashSet<System.Reflection.Assembly> scanned = new HashSet<System.Reflection.Assembly>();

        public static void Register<T>() where T : class
        {
            lock (types)
            {
                types.Add(typeof(T));
            }
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (types)
            {
                mapped[typeof(T)] = typeof(TImpl);
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type impl;
            lock (types)
            {
                impl = Find(typeof(T));
                if (impl == null)
                {
                    Scan();
                    impl = Find(typeof(T));
                }
                if (impl == null)
                {
                    return null;
                }
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && instances.TryGetValue(impl, out var existing))
                {
                    return (T)existing;
                }
            }
            var instance = Activator.CreateInstance(impl, true);
            if (fetchTarget == DependencyFetchTarget.GlobalInstance)
            {
                lock (types)
                {
                    instances[impl] = instance;
                }
            }
            return (T)instance;
        }

        // A new app process: no shared instance, no registration.
        public static void Reset()
        {
            lock (types)
            {
                types.Clear();
                mapped.Clear();
                instances.Clear();
                scanned.Clear();
            }
        }

        static Type Find(Type wanted)
        {
            if (mapped.TryGetValue(wanted, out var impl))
            {
                return impl;
            }
            return types.FirstOrDefault(wanted.IsAssignableFrom);
        }

        static void Scan()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(assembly))
                {
                    continue;
                }
                foreach (DependencyAttribute a in assembly.GetCustomAttributes(typeof(DependencyAttribute), false))
                {
                    types.Add(a.Implementor);
                }
            }
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android
    {
    }
}

namespace Xamarin.Forms.StyleSheets
{
    // Imported by Political, which calls nothing in it: an internal type keeps the namespace in being.
    internal static class Unused
    {
    }
}
