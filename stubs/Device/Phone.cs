// The phone: a stand-in for an Android device and the Forms platform, which can't run here; launches the app on its main thread and takes a person's (or a test's) commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Widget;
using Com.Tencent.MM.Opensdk.Openapi;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Device
{
    public sealed partial class Phone : IDisposable
    {
        // Idle means nothing ran on the main thread and no HTTP answer came for this long, and no request is open.
        // Shorter than the app's timers (a second or more): time runs between commands, and "wait" lets a person watch it.
        public static TimeSpan IdleTime = TimeSpan.FromSeconds(0.9);
        static readonly TimeSpan Poll = TimeSpan.FromMilliseconds(50);
        // A command's loop gives up waiting for idle after this long (a timer that never stops).
        public static TimeSpan MaxRun = TimeSpan.FromSeconds(20);
        // An answer that came after the last callback ran is still on its way to the main thread (its body loading, a busy thread pool): the loop waits this long for it.
        static readonly TimeSpan Delivery = TimeSpan.FromSeconds(3);
        // The launch runs at least this long, so the app's first requests are out before idle is judged.
        static readonly TimeSpan LaunchTime = TimeSpan.FromSeconds(2);

        readonly Looper looper;
        // Lines printed under the next screen: errors, toasts, intents.
        readonly List<string> events = new List<string>();
        int toastsSeen;
        int sentSeen;
        int sharesSeen;
        int speechSeen;
        int wechatSeen;
        int warningsSeen;
        int notificationsSeen;
        Assembly launcherAssembly;

        public Phone(string dataDir = null, bool offline = false)
        {
            Current?.Dispose();
            Current = this;
            DataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "selmelio-phone-" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            Directory.CreateDirectory(DataDir);
            FileSystem.AppDataDirectory = DataDir;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
            Connectivity.NetworkAccess = offline ? NetworkAccess.None : NetworkAccess.Internet;
            Activity.Stack.Clear();
            Activity.Sent.Clear();
            Activity.Waiting.Clear();
            lock (NotificationManager.Posted)
            {
                NotificationManager.Posted.Clear();
            }
            NotificationManager.Channels.Clear();
            MediaPicker.Reset();
            Toast.Shown.Clear();
            lock (Share.Requests)
            {
                Share.Requests.Clear();
            }
            lock (TextToSpeech.Spoken)
            {
                TextToSpeech.Spoken.Clear();
            }
            lock (WXAPIFactory.Requests)
            {
                WXAPIFactory.Requests.Clear();
            }
            CrossCurrentActivity.Current.Activity = null;
            // A new app process: Forms keeps nothing of the last one.
            Application.Current = null;
            PageTree.Reset();
            DependencyService.Reset();
            MessagingCenter.Reset();
            lock (Log.Messages)
            {
                warningsSeen = Log.Messages.Count;
            }
            _ = HttpWatch.Instance;
            looper = new Looper("phone main thread");
            Xamarin.Forms.Device.MainThreadContext = looper;
        }

        // The phone made last; a new one switches the old one off.
        public static Phone Current { get; private set; }

        public string DataDir { get; }
        // Also print what the XAML loader skipped (unknown attributes, binding paths that miss).
        public bool ShowWarnings { get; set; }
        // The last screen printed.
        public string Screen { get; private set; } = "";
        public Thread MainThread => looper.Thread;
        // The activity on top, and the Forms application it hosts.
        public Activity Activity => Activity.Stack.LastOrDefault();
        public Application Application => (Activity as Xamarin.Forms.Platform.Android.FormsAppCompatActivity)?.Application ?? Application.Current;

        // Launches the app's launcher activity (or the given one), runs until idle and returns the first screen.
        public string Start(Type launcher = null)
        {
            return looper.Invoke(() =>
            {
                Guard(() =>
                {
                    launcher ??= Assembly.Load("SelmeLio.Android").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                    launcherAssembly = launcher.Assembly;
                    Activity.Launch(launcher);
                });
                Loop(LaunchTime);
                return Screen = Render();
            });
        }

        // Runs one command as a person would type it, then the loop until idle; returns the screen.
        public string Do(string command)
        {
            return looper.Invoke(() =>
            {
                Guard(() => Execute(command.Trim()));
                Loop(TimeSpan.Zero);
                return Screen = Render();
            });
        }

        public void RunUntilIdle()
        {
            looper.Invoke(() =>
            {
                Loop(TimeSpan.Zero);
                Screen = Render();
            });
        }

        // Runs code on the phone's main thread (to read or change the app's state from a test).
        public T Run<T>(Func<T> function) => looper.Invoke(function);

        public void Run(Action action) => looper.Invoke(action);

        public void Dispose()
        {
            if (Current == this)
            {
                Current = null;
            }
            // The app's process dies: its timers stop, and what was already posted runs out (so Forms' pending page update is not left hanging).
            try
            {
                looper.Invoke(() =>
                {
                    StopTimers(Application);
                    while (looper.TryTake(TimeSpan.Zero, out var callback, out var state))
                    {
                        Guard(() => callback(state));
                    }
                });
            }
            catch
            {
            }
            looper.Stop();
        }

        // Processes posted callbacks for at least the given time and then until idle: nothing ran and no HTTP answer came for IdleTime, no request is open, and no answer waits for its callback.
        void Loop(TimeSpan atLeast)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var last = TimeSpan.Zero;
            while (clock.Elapsed < atLeast + MaxRun)
            {
                var now = clock.Elapsed;
                var quiet = now - last;
                bool undelivered = false;
                if (HttpWatch.Instance.SinceAnswer < quiet)
                {
                    quiet = HttpWatch.Instance.SinceAnswer;
                    undelivered = quiet < Delivery;
                }
                var wait = atLeast - now;
                if (HttpWatch.Instance.Open > 0 || undelivered)
                {
                    wait = wait > Poll ? wait : Poll;
                }
                else if (IdleTime - quiet > wait)
                {
                    wait = IdleTime - quiet;
                }
                if (wait <= TimeSpan.Zero)
                {
                    break;
                }
                if (looper.TryTake(wait < Poll ? wait : Poll, out var callback, out var state))
                {
                    Guard(() => callback(state));
                    last = clock.Elapsed;
                }
            }
        }

        // App code that throws doesn't stop the phone: the error is printed under the screen.
        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                events.Add("! error: " + Message(e));
            }
        }

        static string Message(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException || e is TypeInitializationException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e.GetType().Name + ": " + e.Message;
        }

        void Say(string line)
        {
            events.Add(line);
        }

        // Stops the timers of every element below root, and of the views the app keeps in its fields while another one is shown.
        void StopTimers(Element root, HashSet<Element> seen = null)
        {
            if (root == null)
            {
                return;
            }
            seen ??= new HashSet<Element>();
            foreach (var element in Descendants(root, true))
            {
                if (!seen.Add(element))
                {
                    continue;
                }
                for (var type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(element);
                        if (value is System.Timers.Timer timer)
                        {
                            timer.Stop();
                        }
                        else if (value is Element kept && !seen.Contains(kept))
                        {
                            StopTimers(kept, seen);
                        }
                    }
                }
            }
        }

        // Every element below root in tree order; all = also the invisible ones.
        static IEnumerable<Element> Descendants(Element root, bool all)
        {
            if (!all && root is VisualElement v && !v.IsVisible)
            {
                yield break;
            }
            yield return root;
            IReadOnlyList<Element> children;
            try
            {
                children = root.LogicalChildren.ToList();
            }
            catch
            {
                yield break;
            }
            foreach (var child in children)
            {
                foreach (var e in Descendants(child, all))
                {
                    yield return e;
                }
            }
        }
    }
}
