// Stand-in for Xamarin.Essentials, which no registry here serves: only the members this app calls; the phone (stubs/Device) sets the device state.
using System;
using System.IO;
using System.Reflection;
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
}
