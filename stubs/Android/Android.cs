// Stand-in for Mono.Android (Android.*, Java.*), which no registry or host here serves: only the members this app calls; the phone (stubs/Device) plays the system.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        // The activities that are running, the top one last.
        public static readonly List<Activity> Stack = new List<Activity>();
        // The intents the app sent to other apps (installers, share sheets), for the phone to show.
        public static readonly List<Intent> Sent = new List<Intent>();

        public Window Window { get; } = new Window();
        public string PackageName => "com.selmelio.app";
        public bool IsFinishing { get; private set; }

        // The intent that started the activity (an empty one for the launcher).
        public Intent Intent { get; set; } = new Intent();

        public static Activity Launch(Type type, Bundle bundle = null, Intent intent = null)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent ?? new Intent();
            Stack.Add(activity);
            activity.OnCreate(bundle);
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // A single-top activity already on top gets a new intent here instead of a new instance.
        protected virtual void OnNewIntent(Intent intent)
        {
        }

        // Called by the phone when a notification's activity intent is opened: as Android starts an activity for an intent.
        public static void Deliver(Intent intent)
        {
            var top = Stack.LastOrDefault();
            var mode = intent.Component?.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? Android.Content.PM.LaunchMode.Standard;
            // Here SingleTask and SingleInstance reuse only an instance that is on top; Android
            // also reuses one from deeper in the task.
            if (top != null && top.GetType() == intent.Component && mode != Android.Content.PM.LaunchMode.Standard)
            {
                top.Intent = intent;
                top.OnNewIntent(intent);
                return;
            }
            Launch(intent.Component, null, intent);
        }

        public void StartActivity(Type type)
        {
            var attribute = GetType().GetCustomAttribute<ActivityAttribute>();
            if (attribute != null && attribute.NoHistory)
            {
                Finish();
            }
            Launch(type);
        }

        public void StartActivity(Intent intent)
        {
            // This stub only records the intent; Android would start the target app or activity.
            Sent.Add(intent);
        }

        // Activities started for a result that have not answered yet (the gallery's picker), oldest first; the phone answers them.
        public static readonly List<(Activity Caller, int RequestCode, Intent Intent)> Waiting = new List<(Activity, int, Intent)>();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Waiting.Add((this, requestCode, intent));
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        // Called by the phone: the started activity finished with this result (the oldest waiting one; false if none waits).
        public static bool SendResult(Result resultCode, Intent data)
        {
            if (Waiting.Count == 0)
            {
                return false;
            }
            var waiting = Waiting[0];
            Waiting.RemoveAt(0);
            waiting.Caller.OnActivityResult(waiting.RequestCode, resultCode, data);
            return true;
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            // Removed from the stack at once, whereas Android finishes an activity asynchronously
            // through its lifecycle callbacks.
            Stack.Remove(this);
        }
    }

    // The context for code outside an activity (the top activity).
    public class Application : Android.Content.Context
    {
        /// <summary>
        /// Returns the top activity, or a new bare context, unlike Android, whose application
        /// context is a single object separate from any activity.
        /// </summary>
        public static Android.Content.Context Context => Activity.Stack.LastOrDefault() ?? new Android.Content.Context();
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public NotificationChannel(string id, Java.Lang.String name, NotificationImportance importance) : this(id, name?.ToString(), importance)
        {
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    // The notifications the app posted stay in Posted (oldest first) for the phone to list and open.
    public class NotificationManager
    {
        public static readonly List<(int Id, Notification Notification)> Posted = new List<(int, Notification)>();
        public static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();

        /// <summary>
        /// Adding a channel id again appends a duplicate here; Android keeps one channel per id and
        /// only updates its name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Channels.Add(channel);
        }

        /// <summary>
        /// A repeated id adds a second entry here, whereas Android replaces the posted notification
        /// that has the same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Posted)
            {
                Posted.Add((id, notification));
            }
        }

        public void Cancel(int id)
        {
            lock (Posted)
            {
                Posted.RemoveAll(p => p.Id == id);
            }
        }
    }

    public class Notification
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public bool AutoCancel { get; private set; }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Android.Content.Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            /// <summary>
            /// The icon is ignored here; Android rejects a notification that has no valid small
            /// icon when it is posted.
            /// </summary>
            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetPriority(int priority)
            {
                return this;
            }

            public Notification Build()
            {
                return notification;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864
    }

    // An intent the system sends later for the app: it starts an activity or reaches a broadcast receiver.
    public class PendingIntent
    {
        public Android.Content.Intent Intent { get; private set; }
        public bool IsBroadcast { get; private set; }

        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            // The request code and flags are ignored, unlike Android, which matches existing
            // PendingIntents by intent and request code and applies UpdateCurrent to their extras.
            return new PendingIntent { Intent = intent };
        }

        public static PendingIntent GetBroadcast(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent, IsBroadcast = true };
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public enum ProgressDialogStyle
    {
        Spinner,
        Horizontal
    }

    public class ProgressDialog
    {
        public ProgressDialog(Context context)
        {
        }

        public int Max { get; set; }
        public int Progress { get; set; }
        public void SetTitle(string title) { }
        public void SetCancelable(bool cancelable) { }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        /// <summary>
        /// All dialog methods do nothing here; nothing is shown.
        /// </summary>
        public void Show() { }
        public void Dismiss() { }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        static readonly Android.App.NotificationManager notifications = new Android.App.NotificationManager();

        // Only the notification manager is served.
        public object GetSystemService(string name)
        {
            // Every service other than notifications gives null here, unlike Android.
            return name == NotificationService ? notifications : null;
        }
    }

    public abstract class BroadcastReceiver : Context
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    // Reads what a content Uri names; the phone's picks are files, given as file:// Uris.
    public class ContentResolver
    {
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            return System.IO.File.OpenRead(new System.Uri(uri.ToString()).LocalPath);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NewTask = 268435456
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        // An explicit intent for one of the app's activities or receivers.
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Type Component { get; private set; }
        // The extras, or null when none was put.
        public Android.OS.Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras ??= new Android.OS.Bundle();
            Extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras?.GetString(name);
        }

        public string Action { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        // A chooser's title and the intent it offers (CreateChooser).
        public string Title { get; private set; }
        public Intent Target { get; private set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser) { Target = target, Title = title };
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Standard = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.Provider
{
    // The system's content providers; the photo picker's gallery lives here.
    public static class MediaStore
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26
    }

    public static class Build
    {
        /// <summary>
        /// SdkInt is fixed at 29 here instead of reporting the device's version.
        /// </summary>
        public static class VERSION
        {
            // The phone reports Android 10.
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)29;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        Uri(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + file.Path);
        }

        public static Uri Parse(string text)
        {
            return new Uri(text);
        }

        public override string ToString() => Text;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        // #RRGGBB or #AARRGGBB, as Android reads it; anything else throws as on Android.
        public static Color ParseColor(string text)
        {
            // Android's parseColor also accepts colour names such as "red"; this stub throws for
            // them.
            if (text == null || text.Length != 7 && text.Length != 9 || text[0] != '#')
            {
                throw new ArgumentException("Unknown color");
            }
            uint value = Convert.ToUInt32(text.Substring(1), 16);
            if (text.Length == 7)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        public override string ToString() => "#" + ToArgb.ToString("X8");
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        DrawsSystemBarBackgrounds = int.MinValue
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public Android.Graphics.Color? StatusBarColor { get; private set; }
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get; } = new View();

        // LIGHT_STATUS_BAR asks for dark icons on a light bar.
        public bool LightStatusBar => ((int)DecorView.SystemUiVisibility & 0x2000) != 0;

        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            StatusBarColor = color;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        // The toasts shown, for the phone to print.
        public static readonly List<string> Shown = new List<string>();

        Toast(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Shown.Add(Text);
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            // Keeps only the file name, whereas Android maps the file through the provider's
            // configured path names.
            return Android.Net.Uri.Parse("content://" + authority + "/" + System.IO.Path.GetFileName(file.Path));
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Android.App.Activity Activity { get; set; }

        public void Init(Android.App.Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}

namespace Java.Lang
{
    public class String
    {
        readonly string text;

        public String(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;

        // The same notification as Android.App.Notification.Builder makes.
        public class Builder
        {
            readonly Android.App.Notification.Builder builder;

            public Builder(Android.Content.Context context, string channelId)
            {
                builder = new Android.App.Notification.Builder(context, channelId);
            }

            public Builder SetContentTitle(string title)
            {
                builder.SetContentTitle(title);
                return this;
            }

            public Builder SetContentText(string text)
            {
                builder.SetContentText(text);
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                builder.SetContentIntent(intent);
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                builder.SetAutoCancel(autoCancel);
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetPriority(int priority)
            {
                return this;
            }

            public Android.App.Notification Build()
            {
                return builder.Build();
            }
        }
    }
}

namespace Android
{
    // The system's own resources (icons for notifications).
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}
