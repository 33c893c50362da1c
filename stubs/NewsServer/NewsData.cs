// Replacement for the app's news portal server, which can't be reached from here: serves the calls the app makes from its own data.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NewsServer
{
    // The server's data: seed.json copied into the data folder as data.json; one JSON array per table.
    // Row keys are the app's model fields (Id, I1.., S1.., D1.., B1.., Name, LabNew1..); keys starting with "_" stay on the server.
    public class NewsData
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

        readonly string path;
        JsonObject root;
        DateTime stamp;

        public object Lock { get; } = new object();

        // The data folder: data.json, and the files the app uploads (Upload/...), served back on their path.
        public string Dir => Path.GetDirectoryName(Path.GetFullPath(path));

        NewsData(string path, JsonObject root)
        {
            this.path = path;
            this.root = root;
            stamp = File.GetLastWriteTimeUtc(path);
        }

        public static NewsData Open(string dataDir)
        {
            string path = Path.Combine(dataDir, "data.json");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Seed());
            }
            return new NewsData(path, JsonNode.Parse(File.ReadAllText(path)).AsObject());
        }

        public static string Seed()
        {
            using Stream s = typeof(NewsData).Assembly.GetManifestResourceStream("seed.json");
            using var r = new StreamReader(s);
            return r.ReadToEnd();
        }

        public JsonArray Table(string name)
        {
            if (root[name] is not JsonArray t)
            {
                t = new JsonArray();
                root[name] = t;
            }
            return t;
        }

        public JsonObject[] Rows(string name)
        {
            return Table(name).OfType<JsonObject>().ToArray();
        }

        public int NextId(string name)
        {
            return Rows(name).Select(o => Int(o, "Id")).DefaultIfEmpty(0).Max() + 1;
        }

        // Writes the whole copy back; every change the app makes goes through here.
        public void Save()
        {
            File.WriteAllText(path, root.ToJsonString(JsonOptions));
            stamp = File.GetLastWriteTimeUtc(path);
        }

        // Takes up edits made to the file by hand while the server runs (approving a comment: "Approved": 1); a broken edit is ignored.
        public void Refresh()
        {
            DateTime t = File.GetLastWriteTimeUtc(path);
            if (t == stamp)
            {
                return;
            }
            stamp = t;
            try
            {
                root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            }
            catch (JsonException)
            {
            }
        }

        public static int Int(JsonObject row, string key)
        {
            JsonNode n = row[key];
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out int i))
                {
                    return i;
                }
                if (v.TryGetValue(out double d))
                {
                    return (int)d;
                }
                if (v.TryGetValue(out string s) && int.TryParse(s, out i))
                {
                    return i;
                }
            }
            return 0;
        }

        public static string Str(JsonObject row, string key)
        {
            JsonNode n = row[key];
            return n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        }

        public static DateTime? Date(JsonObject row, string key)
        {
            return DateTime.TryParse(Str(row, key), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime d) ? d : null;
        }

        // The row as the app sees it: a copy without the server's own "_" keys.
        public static JsonObject Out(JsonObject row)
        {
            var o = new JsonObject();
            foreach (var kv in row)
            {
                if (!kv.Key.StartsWith("_"))
                {
                    o[kv.Key] = kv.Value?.DeepClone();
                }
            }
            return o;
        }
    }
}
