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
}
