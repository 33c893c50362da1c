// Replacement for the app's news portal server, which can't be reached from here: serves the calls the app makes from its own data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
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
                ["Sys/First/GetNewsResult"] = GetNewsResult,
                ["NewsPolitics/NewsMsgs/FuncApp"] = FuncApp,
                ["Sys/First/NewsPages"] = r => ArticlePage(Q(r, "Id")),
                ["Sys/First/NewsPages1"] = r => ArticlePage(DesId(r.Query["pw"].ToString())),
                ["Sys/First/ActionPages"] = r => RowPage("actions", Q(r, "Id"), o => NewsData.Str(o, "_Html")),
                ["Sys/First/ZHDetailPages"] = r => RowPage("zhitems", Q(r, "Id"), o => Meta(NewsData.Str(o, "S9")) + NewsData.Str(o, "_Html")),
                ["Sys/First/AdsPages"] = r => RowPage("ads", Q(r, "Id"), o => NewsData.Str(o, "_Html") ?? "<p><img src=\"/newsapp" + NewsData.Str(o, "S4") + "\" style=\"width:100%\"></p>"),
            };
            // Sys/First/OuterRequest by Nums.
            outer = new Dictionary<int, Func<HttpRequest, IEnumerable<JsonObject>>>
            {
                [3] = News,
                [7] = r => data.Rows("zh").OrderBy(o => NewsData.Int(o, "I1")).ThenBy(o => NewsData.Int(o, "I4")).ThenBy(o => NewsData.Int(o, "Id")),
                [8] = ZhItems,
                [14] = Bdb,
                [18] = PicNews,
                [22] = Pyq,
                [26] = r => data.Rows("skin").Take(1),
                [28] = Ads,
                [29] = r => Article(Q(r, "Act")) is JsonObject a ? new[] { ArticleRow(a, Q(r, "Func")) } : new JsonObject[0],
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
                    data.Refresh();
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

        // GET ...?Oid=user&NewsId=..&Func=0&StartDate&EndDate: the article (row 0), its related items (I10 == 1) in their stored order,
        // then its approved comments (I10 == 2), newest first.
        IResult GetNewsResult(HttpRequest r)
        {
            int id = Q(r, "NewsId");
            JsonObject a = Article(id);
            if (a == null)
            {
                return Json(new JsonObject[0]);
            }
            var comments = Comments(id).Where(o => InDates(o, "Time", r)).Select(CommentRow);
            return Json(new[] { ArticleRow(a, Q(r, "Oid")) }.Concat(Related(id)).Concat(comments));
        }

        // GET ...?Id=article&UserId=&Txt=&Func=2 favourite | 4 like | 5 comment&Ot=1 undo -> InnerJson; Id 0 is success.
        // Favourites and likes are rows of "marks" (one per user, article and Func); a comment waits with Approved 0 until approved in the data file.
        IResult FuncApp(HttpRequest r)
        {
            int id = Q(r, "Id"), user = Q(r, "UserId"), func = Q(r, "Func");
            if (Article(id) == null)
            {
                return Answer(1, "新闻不存在");
            }
            if (User(user) == null)
            {
                return Answer(2, "请先登录");
            }
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (func == 2 || func == 4)
            {
                JsonArray marks = data.Table("marks");
                JsonObject old = Marks(user, id, func).FirstOrDefault();
                if (Q(r, "Ot") == 1 && old != null)
                {
                    marks.Remove(old);
                }
                else if (Q(r, "Ot") != 1 && old == null)
                {
                    marks.Add(new JsonObject { ["Id"] = data.NextId("marks"), ["UserId"] = user, ["NewsId"] = id, ["Func"] = func, ["Time"] = now });
                }
                data.Save();
                return Answer(0, (Q(r, "Ot") == 1 ? "取消" : "") + (func == 2 ? "收藏" : "点赞"));
            }
            if (func == 5)
            {
                string txt = r.Query["Txt"].ToString().Trim();
                if (txt == "")
                {
                    return Answer(3, "评论内容为空");
                }
                data.Table("comments").Add(new JsonObject { ["Id"] = data.NextId("comments"), ["NewsId"] = id, ["UserId"] = user, ["Txt"] = txt, ["Time"] = now[..16], ["Approved"] = 0 });
                data.Save();
                return Answer(0, "评论成功,需审核后可见");
            }
            return Answer(4, "未知操作");
        }

        // NewsPages?Id= (shared links) and NewsPages1?pw= (NewsDetail's WebView): the article's title, source, time and HTML body.
        IResult ArticlePage(int id)
        {
            JsonObject a = Article(id);
            return a == null ? Results.NotFound() : Html(NewsData.Str(a, "S1"), Meta(NewsData.Str(a, "S7") + " " + NewsData.Str(a, "S2")) + NewsData.Str(a, "S9"));
        }

        // A small page of one row of a table (activities, 智慧政务 items, ads): its S1 as the title.
        IResult RowPage(string table, int id, Func<JsonObject, string> body)
        {
            JsonObject row = data.Rows(table).FirstOrDefault(o => NewsData.Int(o, "Id") == id);
            return row == null ? Results.NotFound() : Html(NewsData.Str(row, "S1"), body(row));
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

        // Nums=8: the 智慧政务 items of category Func, published by StartDate, newest first, paged by Dep; I6 is the view count.
        IEnumerable<JsonObject> ZhItems(HttpRequest r)
        {
            int func = Q(r, "Func");
            var rows = data.Rows("zhitems").Where(o => NewsData.Int(o, "_Category") == func && InDates(o, "S2", r));
            return Page(rows.OrderByDescending(o => NewsData.Date(o, "S2") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id")), r);
        }

        // ---- articles ----

        JsonObject Article(int id)
        {
            return data.Rows("articles").FirstOrDefault(o => NewsData.Int(o, "Id") == id);
        }

        JsonObject User(int id)
        {
            return id == 0 ? null : data.Rows("users").FirstOrDefault(o => NewsData.Int(o, "Id") == id);
        }

        IEnumerable<JsonObject> Marks(int user, int id, int func)
        {
            return data.Rows("marks").Where(o => NewsData.Int(o, "UserId") == user && NewsData.Int(o, "NewsId") == id && NewsData.Int(o, "Func") == func);
        }

        IEnumerable<JsonObject> Comments(int id)
        {
            return data.Rows("comments").Where(o => NewsData.Int(o, "NewsId") == id && NewsData.Int(o, "Approved") == 1)
                .OrderByDescending(o => NewsData.Date(o, "Time") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id"));
        }

        // The article as NewsDetail and NewsPage read it: D3 favourited and D4 liked by the user, D5 its approved comments;
        // S4, S10 (audio) and S11 (share text) never null, since the app calls methods on them.
        JsonObject ArticleRow(JsonObject a, int user)
        {
            int id = NewsData.Int(a, "Id");
            JsonObject o = NewsData.Out(a);
            o["I10"] = 0;
            o["S4"] = NewsData.Str(a, "S4") ?? "";
            o["S10"] = NewsData.Str(a, "S10") ?? "";
            o["S11"] = NewsData.Str(a, "S11") ?? Summary(NewsData.Str(a, "S9"));
            o["D3"] = Marks(user, id, 2).Any() ? 1 : 0;
            o["D4"] = Marks(user, id, 4).Any() ? 1 : 0;
            o["D5"] = Comments(id).Count();
            return o;
        }

        // Rows of "related" with _News = the article: _Article (another article, I15 0 opens NewsPage), _Ad (an ad, I15 2 opens Ads)
        // or the row as stored (the 智慧政务 entry: I15 1 with Id 1 opens ZHLevel1). S4 is the thumbnail the app widens by dropping "_s".
        IEnumerable<JsonObject> Related(int id)
        {
            foreach (JsonObject rel in data.Rows("related").Where(o => NewsData.Int(o, "_News") == id))
            {
                JsonObject src = rel["_Article"] != null ? Article(NewsData.Int(rel, "_Article"))
                    : rel["_Ad"] != null ? data.Rows("ads").FirstOrDefault(o => NewsData.Int(o, "Id") == NewsData.Int(rel, "_Ad")) : rel;
                if (src == null)
                {
                    continue;
                }
                JsonObject o = src == rel ? NewsData.Out(rel) : new JsonObject
                {
                    ["Id"] = NewsData.Int(src, "Id"), ["I15"] = rel["_Article"] != null ? 0 : 2, ["S1"] = NewsData.Str(src, "S1"), ["S2"] = NewsData.Str(src, "S2"),
                    ["S4"] = Thumb(NewsData.Str(src, "S4")), ["S6"] = NewsData.Str(src, "S6") ?? "", ["S7"] = NewsData.Str(src, "S7"),
                };
                o["I10"] = 1;
                yield return o;
            }
        }

        JsonObject CommentRow(JsonObject c)
        {
            JsonObject u = User(NewsData.Int(c, "UserId"));
            string name = u == null ? "游客" : string.IsNullOrEmpty(NewsData.Str(u, "S1")) ? NewsData.Str(u, "S2") : NewsData.Str(u, "S1");
            return new JsonObject { ["Id"] = NewsData.Int(c, "Id"), ["I10"] = 2, ["S1"] = name, ["S2"] = NewsData.Str(c, "Txt"), ["S4"] = NewsData.Str(c, "Time") };
        }

        // "Upload/a.jpg" -> "/Upload/a_s.jpg"; absolute URLs and thumbnails stay.
        static string Thumb(string s)
        {
            if (string.IsNullOrEmpty(s) || s.StartsWith("http") || Path.GetFileNameWithoutExtension(s).EndsWith("_s"))
            {
                return s ?? "";
            }
            string t = s.TrimStart('/');
            int dot = t.LastIndexOf('.');
            return "/" + (dot < 0 ? t : t.Insert(dot, "_s"));
        }

        static string Summary(string html)
        {
            string t = WebUtility.HtmlDecode(Regex.Replace(html ?? "", "<[^>]*>", "")).Trim();
            return t.Length > 60 ? t[..60] + "…" : t;
        }

        // The id in NewsPages1's pw: Base64 of DES-CBC/PKCS7 with key = IV = the first 8 UTF-8 bytes of "CHANGEME", as RestService.DesEncrypt makes it.
        // The app leaves pw unescaped, so a '+' arrives as ' '.
        public static int DesId(string pw)
        {
            try
            {
                string b64 = pw.Trim().Replace(' ', '+').Replace('-', '+').Replace('_', '/');
                byte[] key = new byte[8];
                byte[] kb = Encoding.UTF8.GetBytes("CHANGEME");
                Array.Copy(kb, key, Math.Min(8, kb.Length));
                using DES des = DES.Create();
                des.Key = key;
                byte[] plain = des.DecryptCbc(Convert.FromBase64String(b64.PadRight((b64.Length + 3) / 4 * 4, '=')), key, PaddingMode.PKCS7);
                return int.TryParse(Encoding.UTF8.GetString(plain), out int id) ? id : 0;
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return 0;
            }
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

        static IResult Answer(int id, string name)
        {
            var o = new JsonObject { ["Id"] = id, ["Name"] = name, ["Appendix"] = id == 0 ? "" : name };
            return Results.Text(o.ToJsonString(Compact), "application/json; charset=utf-8", Encoding.UTF8);
        }

        static string Meta(string text)
        {
            return "<p style=\"color:#828282\">" + WebUtility.HtmlEncode(text ?? "") + "</p>\n";
        }

        static IResult Html(string title, string body)
        {
            string t = WebUtility.HtmlEncode(title ?? "");
            return Results.Text("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><title>" + t
                + "</title></head>\n<body><h3>" + t + "</h3>\n" + body + "\n</body></html>\n", "text/html; charset=utf-8", Encoding.UTF8);
        }
    }
}
