// Stand-in for Xamarin.CommunityToolkit, which no registry here serves: only the members this app calls; a media element only changes state (no sound or video).
using System;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// The toolkit's class also has SetProperty and OnPropertyChanged; this stub has neither and
    /// never raises PropertyChanged.
    /// </summary>
    public abstract class ObservableObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    // The app imports this namespace (ActionsPage, NewsPage) and calls nothing in it: an internal type keeps the namespace in being.
    static class Imported
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    // Imported by the 活动秀 page (Views/PYQ), which calls nothing in it: an internal type keeps the namespace in being.
    static class Imported
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    // Imported by the 活动秀 page and Branchs, which call nothing in it: an internal type keeps the namespace in being.
    static class Imported
    {
    }
}

namespace Xamarin.CommunityToolkit.Core
{
    // A string is an address (http/https) or a file; an empty string is no source.
    public abstract class MediaSource
    {
        public static implicit operator MediaSource(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                ? new UriMediaSource { Uri = uri } : (MediaSource)new FileMediaSource { File = source };
        }

        public static implicit operator MediaSource(Uri uri)
        {
            return uri == null ? null : new UriMediaSource { Uri = uri };
        }
    }

    public sealed class UriMediaSource : MediaSource
    {
        public Uri Uri { get; set; }

        public override string ToString()
        {
            return Uri?.ToString();
        }
    }

    public sealed class FileMediaSource : MediaSource
    {
        public string File { get; set; }

        public override string ToString()
        {
            return File;
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }

    // Closed without a source; a new source is Opening, then (on the main loop) opened: MediaOpened, and Playing when AutoPlay, else Stopped.
    // Play, Pause and Stop only change the state; nothing plays, so the media never ends, fails or seeks.
    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null,
            propertyChanged: (b, o, n) => ((MediaElement)b).Open());
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);
        public static readonly BindableProperty ShowsPlaybackControlsProperty = BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);

        int opening;

        public MediaSource Source
        {
            get { return (MediaSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool ShowsPlaybackControls
        {
            get { return (bool)GetValue(ShowsPlaybackControlsProperty); }
            set { SetValue(ShowsPlaybackControlsProperty, value); }
        }

        public MediaElementState CurrentState
        {
            get { return (MediaElementState)GetValue(CurrentStateProperty); }
            private set { SetValue(CurrentStateProperty, value); }
        }

        public event EventHandler MediaOpened;

        // Never raised: nothing plays.
        public event EventHandler MediaEnded
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Handlers are dropped here; the toolkit raises MediaFailed when the media cannot be
        /// opened.
        /// </summary>
        public event EventHandler MediaFailed
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Handlers are dropped here; the toolkit raises SeekCompleted after a seek finishes.
        /// </summary>
        public event EventHandler SeekCompleted
        {
            add
            {
            }
            remove
            {
            }
        }

        public void Play()
        {
            if (Source != null && CurrentState != MediaElementState.Opening)
            {
                CurrentState = MediaElementState.Playing;
            }
        }

        public void Pause()
        {
            if (CurrentState == MediaElementState.Playing)
            {
                CurrentState = MediaElementState.Paused;
            }
        }

        public void Stop()
        {
            if (CurrentState == MediaElementState.Playing || CurrentState == MediaElementState.Paused)
            {
                CurrentState = MediaElementState.Stopped;
            }
        }

        void Open()
        {
            int ticket = ++opening;
            if (Source == null)
            {
                CurrentState = MediaElementState.Closed;
                return;
            }
            CurrentState = MediaElementState.Opening;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (ticket != opening)
                {
                    return;
                }
                CurrentState = AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
                MediaOpened?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
