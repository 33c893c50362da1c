using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using NewsServer;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelmeLio.Tests
{
    // One news server for the whole run, on a data folder of its own.
    public sealed class ServerFixture : IAsyncLifetime
    {
        WebApplication server;

        // The server's data folder (data.json and the uploaded files), for tests that check what it stored.
        public static string ServerDir { get; private set; }

        public async Task InitializeAsync()
        {
            ServerDir = NewFolder();
            server = await NewsServerHost.StartAsync(ServerDir);
        }

        // The server's data as it stands (data.json).
        public static JObject ServerData()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(ServerDir, "data.json")));
        }

        public async Task DisposeAsync()
        {
            await server.StopAsync();
        }

        public static string NewFolder()
        {
            // Each call gives a fresh, empty temp folder, so tests never share settings or server
            // data.
            return Directory.CreateTempSubdirectory("selmelio-test-").FullName;
        }

        // The app's local settings file, as RestService keeps it.
        public static JObject ReadSettings(string dataDir)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "SysSetting.txt")));
        }

        // A one-pixel picture in a file of the given name, for the camera and the gallery.
        public static string Photo(string name)
        {
            string path = Path.Combine(NewFolder(), name);
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP4//8/AwAI/AL+eMSysAAAAABJRU5ErkJggg=="));
            return path;
        }

        // The first label below element with the given text.
        public static Label LabelOf(Element element, string text)
        {
            if (element is Label label && label.Text == text)
            {
                return label;
            }
            // Depth-first through logical children, so the first match in tree order wins; null
            // when nothing below matches.
            return element.LogicalChildren.Select(e => LabelOf(e, text)).FirstOrDefault(e => e != null);
        }

        public static string WriteSettings(JObject settings)
        {
            string dataDir = NewFolder();
            // The returned folder becomes a Phone's data folder, so its settings file is in place
            // before the app starts.
            File.WriteAllText(Path.Combine(dataDir, "SysSetting.txt"), settings.ToString());
            return dataDir;
        }
    }

    /// <summary>
    /// Test classes join this fixture by the name "app". The server then starts once for all of
    /// them, and the assembly attribute keeps them from running in parallel.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }
}
