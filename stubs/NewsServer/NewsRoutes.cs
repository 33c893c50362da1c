// Replacement for the app's news portal server, which can't be reached from here: serves the calls the app makes from its own data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace NewsServer
{
    // The portal's calls. A path is /PREFIX/REST: the first segment (newsapp, app, news, portal, melretro, newsapi, site, media, ...)
    // is dropped and REST is looked up case-insensitively in the table below, whatever the host.
    public class NewsRoutes
    {
        public const int PageSize = 10;

        static readonly JsonSerializerOptions Compact = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP4//8/AwAI/AL+eMSysAAAAABJRU5ErkJggg==");
        static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
        static readonly Dictionary<string, (byte[] Body, string Type)> Media = new Dictionary<string, (byte[], string)>
        {
            [".png"] = (Png, "image/png"),
            [".jpg"] = (Png, "image/png"),
            [".jpeg"] = (Png, "image/png"),
            [".gif"] = (Gif, "image/gif"),
            [".mp4"] = (new byte[0], "video/mp4"),
            [".mp3"] = (new byte[0], "audio/mpeg"),
        };

        readonly NewsData data;
        readonly Dictionary<string, Func<HttpRequest, IResult>> routes;
        readonly Dictionary<int, Func<HttpRequest, IEnumerable<JsonObject>>> outer;

        public NewsRoutes(NewsData data)
        {
            this.data = data;
            routes = new Dictionary<string, Func<HttpRequest, IResult>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Sys/First/OuterRequest"] = OuterRequest,
                ["Sys/First/InnerRequest"] = InnerRequest,
                ["Sys/First/PassFuncLists1"] = PassFuncLists1,
                ["Sys/First/Weather"] = Weather,
                ["Sys/First/AppPolicy"] = AppPolicy,
                ["Sys/First/BDBPages"] = BDBPages,
            };
            // Sys/First/OuterRequest by Nums.
            outer = new Dictionary<int, Func<HttpRequest, IEnumerable<JsonObject>>>
            {
                [3] = News,
                [14] = Bdb,
                [18] = PicNews,
                [22] = Pyq,
                [26] = r => data.Rows("skin").Take(1),
                [28] = Ads,
                [30] = r => data.Rows("newspaper").Take(1),
            };
        }

        public IResult Handle(HttpRequest req)
        {
            string[] parts = (req.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return Results.NotFound();
            }
            if (Media.TryGetValue(Path.GetExtension(parts[^1]).ToLowerInvariant(), out var media))
            {
                return Results.Bytes(media.Body, media.Type);
            }
            if (routes.TryGetValue(string.Join("/", parts.Skip(1)), out var handler) || routes.TryGetValue(string.Join("/", parts), out handler))
            {
                lock (data.Lock)
                {
                    return handler(req);
                }
            }
            return Results.NotFound();
        }

        // ---- calls ----

        IResult OuterRequest(HttpRequest r)
        {
            return outer.TryGetValue(Q(r, "Nums"), out var query) ? Json(query(r)) : Results.NotFound();
        }

        // Guide pages (I1 == 1) and launch ads (I1 == 4); each caller keeps its kind.
        IResult InnerRequest(HttpRequest r)
        {
            return Json(data.Rows("guides").OrderBy(o => NewsData.Int(o, "I1")).ThenBy(o => NewsData.Int(o, "I4")));
        }

        // Channels, and the app-info row with Id 0.
        IResult PassFuncLists1(HttpRequest r)
        {
            return Json(data.Rows("channels"));
        }

        // GET .../Sys/First/Weather?Lat=..&Lng=.. -> {"area":..,"weather":..,"temperature":..,"weather_code":..} of the nearest city; without a position, the default city.
        IResult Weather(HttpRequest r)
        {
            var rows = data.Rows("weather");
            JsonObject row = rows.FirstOrDefault(o => NewsData.Int(o, "_Default") == 1) ?? rows.FirstOrDefault() ?? new JsonObject();
            if (double.TryParse(r.Query["Lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                && double.TryParse(r.Query["Lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
            {
                row = rows.OrderBy(o => Math.Pow((double)o["_Lat"] - lat, 2) + Math.Pow((double)o["_Lng"] - lng, 2)).FirstOrDefault() ?? row;
            }
            return Results.Text(NewsData.Out(row).ToJsonString(Compact), "application/json; charset=utf-8", Encoding.UTF8);
        }

        // Func=1 user agreement, Func=2 privacy policy.
        IResult AppPolicy(HttpRequest r)
        {
            JsonObject row = data.Rows("policies").FirstOrDefault(o => NewsData.Int(o, "Func") == Q(r, "Func"));
            return row == null ? Results.NotFound() : Html(NewsData.Str(row, "Title"), NewsData.Str(row, "Html"));
        }

        // The page that a 本地宝 entry's S3 opens.
        IResult BDBPages(HttpRequest r)
        {
            JsonObject row = data.Rows("bdb").FirstOrDefault(o => NewsData.Int(o, "Id") == Q(r, "Id"));
            return row == null ? Results.NotFound() : Html(NewsData.Str(row, "S1"), NewsData.Str(row, "_Html"));
        }

        // ---- OuterRequest queries ----

        // Nums=3: news, newest first; Func = channel id (its sub-channels included) or 0 for all; StartDate/EndDate bound S2; Dep = page.
        IEnumerable<JsonObject> News(HttpRequest r)
        {
            int func = Q(r, "Func");
            var rows = data.Rows("articles").Where(o => InChannel(o, func) && InDates(o, "S2", r));
            return Page(rows.OrderByDescending(o => NewsData.Date(o, "S2") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id")), r);
        }

        // Nums=18: picture news for the home carousel; same filters as news.
        IEnumerable<JsonObject> PicNews(HttpRequest r)
        {
            int func = Q(r, "Func");
            var rows = data.Rows("picnews").Where(o => InChannel(o, func) && InDates(o, "S2", r));
            return Page(rows.OrderBy(o => NewsData.Int(o, "I4")).ThenByDescending(o => NewsData.Date(o, "S2") ?? DateTime.MinValue), r);
        }

        // Nums=28: ads published by StartDate, in order, paged by Dep.
        IEnumerable<JsonObject> Ads(HttpRequest r)
        {
            var rows = data.Rows("ads").Where(o => InDates(o, "S2", r));
            return Page(rows.OrderBy(o => NewsData.Int(o, "I4")).ThenBy(o => NewsData.Int(o, "Id")), r);
        }

        // Nums=14: 本地宝 entries, by group (S5) and order.
        IEnumerable<JsonObject> Bdb(HttpRequest r)
        {
            return data.Rows("bdb").OrderBy(o => NewsData.Int(o, "I4")).ThenBy(o => NewsData.Int(o, "Id"));
        }

        // Nums=22: activity feed. Func=58 (or 0): every circle (D6 != 0) and page Dep of all posts (D6 == 0);
        // Func=circle id: page Dep of that circle's posts. Posts newest first by the sequence S2.
        IEnumerable<JsonObject> Pyq(HttpRequest r)
        {
            int func = Q(r, "Func");
            bool all = func == 58 || func == 0;
            var posts = data.Rows("posts").Where(o => all || NewsData.Int(o, "_Circle") == func)
                .OrderByDescending(o => NewsData.Str(o, "S2"), StringComparer.Ordinal);
            return (all ? data.Rows("circles") : new JsonObject[0]).Concat(Page(posts, r));
        }

        // ---- helpers ----

        bool InChannel(JsonObject row, int func)
        {
            if (func == 0)
            {
                return true;
            }
            int ch = NewsData.Int(row, "_Channel");
            if (ch == func)
            {
                return true;
            }
            JsonObject channel = data.Rows("channels").FirstOrDefault(o => NewsData.Int(o, "Id") == ch);
            return channel != null && NewsData.Str(channel, "LabNew3") == func.ToString();
        }

        // StartDate alone is an upper bound (the app sends "now"); both dates make a range; 2000-1-1 means none.
        static bool InDates(JsonObject row, string key, HttpRequest r)
        {
            DateTime? d = NewsData.Date(row, key), a = QDate(r, "StartDate"), b = QDate(r, "EndDate");
            if (d == null || (a == null && b == null))
            {
                return true;
            }
            if (a != null && b != null)
            {
                return d >= (a < b ? a : b) && d <= (a < b ? b : a);
            }
            return a != null ? d <= a : d >= b;
        }

        static IEnumerable<JsonObject> Page(IEnumerable<JsonObject> rows, HttpRequest r)
        {
            return rows.Skip(Math.Max(0, Q(r, "Dep")) * PageSize).Take(PageSize);
        }

        public static int Q(HttpRequest r, string key)
        {
            return int.TryParse(r.Query[key].ToString(), out int i) ? i : 0;
        }

        public static DateTime? QDate(HttpRequest r, string key)
        {
            string s = Uri.UnescapeDataString(r.Query[key].ToString());
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) && d.Year > 2000 ? d : null;
        }

        static IResult Json(IEnumerable<JsonObject> rows)
        {
            var a = new JsonArray(rows.Select(o => (JsonNode)NewsData.Out(o)).ToArray());
            return Results.Text(a.ToJsonString(Compact), "application/json; charset=utf-8", Encoding.UTF8);
        }

        static IResult Html(string title, string body)
        {
            string t = WebUtility.HtmlEncode(title ?? "");
            return Results.Text("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><title>" + t
                + "</title></head>\n<body><h3>" + t + "</h3>\n" + body + "\n</body></html>\n", "text/html; charset=utf-8", Encoding.UTF8);
        }
    }
}
