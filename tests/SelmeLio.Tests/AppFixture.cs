using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using NewsServer;
using Newtonsoft.Json.Linq;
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
            return Directory.CreateTempSubdirectory("selmelio-test-").FullName;
        }

        // The app's local settings file, as RestService keeps it.
        public static JObject ReadSettings(string dataDir)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "SysSetting.txt")));
        }

        public static string WriteSettings(JObject settings)
        {
            string dataDir = NewFolder();
            File.WriteAllText(Path.Combine(dataDir, "SysSetting.txt"), settings.ToString());
            return dataDir;
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }
}
