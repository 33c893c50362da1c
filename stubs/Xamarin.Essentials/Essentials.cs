// Stand-in for Xamarin.Essentials, which no registry here serves: only the members this app calls; the phone (stubs/Device) sets the device state and shows shares and speech.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    /// <summary>
    /// The setter exists only in this stub; in Essentials NetworkAccess is read-only and follows
    /// the device.
    /// </summary>
    public static class Connectivity
    {
        // The phone switches this with --offline and "network on|off".
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class FileSystem
    {
        // The app's private storage; the phone points it at its --data folder.
        public static string AppDataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "selmelio-data");

        // The app package's assets: files under the phone's assets folder, when there is one.
        public static string AppPackageDirectory { get; set; } = AppContext.BaseDirectory;

        public static Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            return Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppPackageDirectory, filename)));
        }
    }

    public static class AppInfo
    {
        public static string VersionString { get; private set; } = "1.0";

        internal static void From(Assembly assembly)
        {
            VersionString = assembly.GetName().Version.ToString(3);
        }
    }

    public static class Platform
    {
        // The activity's assembly is the app package: its version is the app's version.
        public static void Init(object activity, object bundle)
        {
            AppInfo.From(activity.GetType().Assembly);
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        // The phone's position fix; null when the phone has none.
        public static Location Current { get; set; } = new Location(40.6669, 122.2350);

        /// <summary>
        /// Checks no location permission, unlike Essentials, which throws a PermissionException
        /// when location access is not granted.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(Current);
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        // Every share sheet the app opened, for the phone to show; the sheet is left at once.
        public static readonly List<ShareTextRequest> Requests = new List<ShareTextRequest>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            lock (Requests)
            {
                Requests.Add(request);
            }
            return Task.CompletedTask;
        }
    }

    public static class TextToSpeech
    {
        // Every text the app had spoken, for the phone to show; nothing sounds, so speaking ends at once.
        public static readonly List<string> Spoken = new List<string>();

        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            lock (Spoken)
            {
                Spoken.Add(text);
            }
            return Task.CompletedTask;
        }
    }

    // A file the user chose or shot.
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; private set; }
        public string FileName { get; private set; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public static class MediaPicker
    {
        static TaskCompletionSource<FileResult> shot;

        // True while the camera waits for a shot (the phone answers with "file PATH", or back).
        public static bool CameraWaiting
        {
            get { return shot != null; }
        }

        /// <summary>
        /// A second call replaces the pending request, so the earlier task never completes.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync()
        {
            shot = new TaskCompletionSource<FileResult>();
            return shot.Task;
        }

        // Called by the phone for a new app process: the old camera request is gone, unanswered.
        public static void Reset()
        {
            shot = null;
        }

        // Called by the phone: the shot taken (a file path), or null when the camera was left.
        public static void AnswerCamera(string path)
        {
            var waiting = shot;
            shot = null;
            waiting?.SetResult(path == null ? null : new FileResult(path));
        }
    }
}
