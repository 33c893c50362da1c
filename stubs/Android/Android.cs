// Stand-in for Mono.Android (Android.*, Java.*), which no registry or host here serves: only the members this app calls; the phone (stubs/Device) plays the system.
using System;
using System.Collections.Generic;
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

        public static Activity Launch(Type type, Bundle bundle = null)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            Stack.Add(activity);
            activity.OnCreate(bundle);
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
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
            Sent.Add(intent);
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            Stack.Remove(this);
        }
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
        public void Show() { }
        public void Dismiss() { }
    }
}

namespace Android.Content
{
    public class Context
    {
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

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        public ActivityFlags Flags { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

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
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26
    }

    public static class Build
    {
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
