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

        static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif", [".mp4"] = "video/mp4", [".mp3"] = "audio/mpeg",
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
                ["Sys/First/ClientNewsInfo"] = ClientNewsInfo,
                ["Sys/First/ZBNewsPages"] = r => PostPage(Q(r, "Id")),
                ["Sys/First/GetVideoResult"] = GetVideoResult,
                ["NewsPolitics/NewsMsgs/VideoFuncApp"] = VideoFuncApp,
                ["Sys/First/DSOnline"] = r => PlayerPage(Q(r, "Id"), false),
                ["Sys/First/DSOnlineNew"] = r => PlayerPage(Q(r, "Id"), true),
                ["Sys/First/NewsPages"] = r => ArticlePage(Q(r, "Id")),
                ["Sys/First/NewsPages1"] = r => ArticlePage(DesId(r.Query["pw"].ToString())),
                ["Sys/First/ActionPages"] = r => RowPage("actions", Q(r, "Id"), o => NewsData.Str(o, "_Html")),
                ["Sys/First/ZHDetailPages"] = r => RowPage("zhitems", Q(r, "Id"), o => Meta(NewsData.Str(o, "S9")) + NewsData.Str(o, "_Html")),
                ["Sys/First/AdsPages"] = r => RowPage("ads", Q(r, "Id"), o => NewsData.Str(o, "_Html") ?? "<p><img src=\"/newsapp" + NewsData.Str(o, "S4") + "\" style=\"width:100%\"></p>"),
                ["Sys/First/RunLogin"] = RunLogin,
                ["Sys/First/YZMRequest"] = YZMRequest,
                ["Sys/First/RenewClientPwd"] = RenewClientPwd,
                ["Sys/First/RenewUserTXInfo"] = RenewUserTXInfo,
                ["Sys/First/ClientAdvicesInfo"] = ClientAdvicesInfo,
                ["Sys/First/RenewUserSetting"] = RenewUserSetting,
                ["Sys/First/ChkVer"] = ChkVer,
                ["Sys/First/AboutUs"] = AboutUs,
                ["Sys/First/AppFreQuestion"] = AppFreQuestion,
                ["Sys/First/RunDateResult"] = RunDateResult,
                ["Sys/First/OrderGoodsApp"] = OrderGoodsApp,
                ["Sys/First/MKDetailPages"] = r => RowPage("goods", Q(r, "Id"), o => Meta("所需积分 " + NewsData.Int(o, "D1") + " · 剩余 " + NewsData.Int(o, "I2") + " · 兑奖地址 " + NewsData.Str(o, "S3")) + NewsData.Str(o, "S9")),
            };
            // Sys/First/OuterRequest by Nums.
            outer = new Dictionary<int, Func<HttpRequest, IEnumerable<JsonObject>>>
            {
                [3] = News,
                [4] = UserItems,
                [5] = Notices,
                [11] = r => User(Q(r, "Act")) is JsonObject u ? new[] { UserRow(u) } : new JsonObject[0],
                [12] = SmsLogin,
                [27] = Stats,
                [7] = r => data.Rows("zh").OrderBy(o => NewsData.Int(o, "I1")).ThenBy(o => NewsData.Int(o, "I4")).ThenBy(o => NewsData.Int(o, "Id")),
                [8] = ZhItems,
                [9] = Videos,
                [14] = Bdb,
                [15] = Goods,
                [16] = GoodsOrders,
                [17] = r => data.Rows("tv").OrderBy(o => NewsData.Int(o, "I4")).ThenBy(o => NewsData.Int(o, "Id")),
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
                string file = DataFile(parts);
                return file != null ? Results.File(file, Types.GetValueOrDefault(Path.GetExtension(file).ToLowerInvariant(), media.Type)) : Results.Bytes(media.Body, media.Type);
            }
            Match paper = Regex.Match(string.Join("/", parts), @"^ykrb/html/(\d{4}-\d{1,2})/(\d{1,2})/node_(\d+)\.htm$", RegexOptions.IgnoreCase);
            Func<HttpRequest, IResult> handler = paper.Success ? r => NewspaperPage(paper.Groups[1].Value + "-" + paper.Groups[2].Value, int.Parse(paper.Groups[3].Value)) : null;
            if (handler != null || routes.TryGetValue(string.Join("/", parts.Skip(1)), out handler) || routes.TryGetValue(string.Join("/", parts), out handler))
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
        // A post of the activity feed (BPNewsPage sends Func = D5 + 3, its CommNewsPage Func 0; post ids never meet article ids):
        // the post (row 0) and its approved comments. Func >= 3 looks for a post first, otherwise for an article first.
        IResult GetNewsResult(HttpRequest r)
        {
            int id = Q(r, "NewsId"), user = Q(r, "Oid");
            bool postFirst = Q(r, "Func") >= 3;
            JsonObject a = postFirst && Post(id) != null ? null : Article(id);
            if (a != null)
            {
                Visit(user, a);
                var comments = Comments("comments", id).Where(o => InDates(o, "Time", r)).Select(CommentRow);
                return Json(new[] { ArticleRow(a, user) }.Concat(Related(id)).Concat(comments));
            }
            JsonObject p = Post(id);
            if (p == null)
            {
                return Json(new JsonObject[0]);
            }
            return Json(new[] { PostDetailRow(p, user) }.Concat(Comments("postcomments", id).Where(o => InDates(o, "Time", r)).Select(CommentRow)));
        }

        // GET ...?Id=article&UserId=&Txt=&Func=2 favourite | 4 like | 5 comment&Ot=1 undo -> InnerJson; Id 0 is success.
        // Favourites and likes are rows of "marks" (one per user, article and Func); a comment waits with Approved 0 until approved in the data file.
        // Func 11 comment | 23 favourite | 24 like act on a post of the activity feed (PostFuncApp).
        IResult FuncApp(HttpRequest r)
        {
            int id = Q(r, "Id"), user = Q(r, "UserId"), func = Q(r, "Func");
            if (func == 11 || func == 23 || func == 24)
            {
                return PostFuncApp(r);
            }
            if (Article(id) == null)
            {
                return Answer(1, "新闻不存在");
            }
            if (User(user) == null)
            {
                return Answer(2, "请先登录");
            }
            if (func == 2 || func == 4)
            {
                Toggle(user, id, func, Q(r, "Ot") == 1);
                data.Save();
                return Answer(0, (Q(r, "Ot") == 1 ? "取消" : "") + (func == 2 ? "收藏" : "点赞"));
            }
            return func == 5 ? AddComment("comments", id, user, r) : Answer(4, "未知操作");
        }

        // Txt as a comment of the item that waits with Approved 0 until approved in the data file (set "Approved": 1).
        IResult AddComment(string table, int id, int user, HttpRequest r)
        {
            string txt = r.Query["Txt"].ToString().Trim();
            if (txt == "")
            {
                return Answer(3, "评论内容为空");
            }
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            data.Table(table).Add(new JsonObject { ["Id"] = data.NextId(table), ["NewsId"] = id, ["UserId"] = user, ["Txt"] = txt, ["Time"] = now, ["Approved"] = 0 });
            data.Save();
            return Answer(0, "评论成功,需审核后可见");
        }

        // FuncApp on a post (BPNewsPage, CommNewsPage): Func 11 comment (Txt), 23 favourite, 24 like; Ot=1 undoes. I11/I10 keep the counts.
        IResult PostFuncApp(HttpRequest r)
        {
            int id = Q(r, "Id"), user = Q(r, "UserId"), func = Q(r, "Func");
            JsonObject p = Post(id);
            if (p == null)
            {
                return Answer(1, "内容不存在");
            }
            if (User(user) == null)
            {
                return Answer(2, "请先登录");
            }
            if (func == 11)
            {
                return AddComment("postcomments", id, user, r);
            }
            string count = func == 23 ? "I11" : "I10";
            p[count] = Math.Max(0, NewsData.Int(p, count) + Toggle(user, id, func, Q(r, "Ot") == 1));
            data.Save();
            return Answer(0, (Q(r, "Ot") == 1 ? "取消" : "") + (func == 23 ? "收藏" : "点赞"));
        }

        // POST multipart/form-data from CommPage: "Id" the circle (58: the whole feed), "nc" the text, "oid" the user, files "excelfile" (up to 5 images).
        // The post is shown at once, newest in its circle's feed and in the whole feed; the images go to DATA/Upload/pyq/. InnerJson: Id 1 is success.
        IResult ClientNewsInfo(HttpRequest r)
        {
            if (!r.HasFormContentType)
            {
                return Answer(5, "请求格式错误");
            }
            int circle = int.TryParse(FormValue(r, "Id"), out int c) ? c : 0, userId = int.TryParse(FormValue(r, "oid"), out int u) ? u : 0;
            string text = FormValue(r, "nc").Trim();
            JsonObject user = User(userId);
            if (user == null)
            {
                return Answer(2, "请先登录");
            }
            if (text.Length < 2)
            {
                return Answer(3, "请填写内容！");
            }
            var files = r.Form.Files.Where(f => f.Length > 0).ToList();
            if (files.Count > 5)
            {
                return Answer(4, "图片不能超过5张！");
            }
            if (files.Any(f => f.Length > 20 * 1024 * 1024))
            {
                return Answer(4, "图片不能超过20MB！");
            }
            int id = Math.Max(1001, data.NextId("posts"));
            var images = new JsonArray();
            Directory.CreateDirectory(Path.Combine(data.Dir, "Upload", "pyq"));
            for (int i = 0; i < files.Count; i++)
            {
                string ext = Path.GetExtension(files[i].FileName ?? "").ToLowerInvariant();
                string name = "Upload/pyq/" + id + "_" + (i + 1) + (Types.ContainsKey(ext) && ext != ".mp4" && ext != ".mp3" ? ext : ".jpg");
                using (Stream to = File.Create(Path.Combine(data.Dir, name)), from = files[i].OpenReadStream())
                {
                    from.CopyTo(to);
                }
                images.Add(name);
            }
            JsonObject home = data.Rows("circles").FirstOrDefault(o => NewsData.Int(o, "Id") == circle);
            DateTime now = DateTime.Now;
            string nick = NewsData.Str(user, "S1");
            data.Table("posts").Add(new JsonObject
            {
                ["Id"] = id, ["D6"] = 0, ["I4"] = 0, ["I10"] = 0, ["I11"] = 0, ["I12"] = 0, ["S1"] = text,
                ["S2"] = now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), ["S4"] = NewsData.Str(user, "S10") ?? "",
                ["S6"] = now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), ["S7"] = home == null ? "活动秀" : NewsData.Str(home, "S1"),
                ["S9"] = string.IsNullOrEmpty(nick) ? NewsData.Str(user, "S2") : nick, ["D5"] = 0, ["B6"] = true,
                ["_Circle"] = circle, ["_User"] = userId, ["_Images"] = images,
            });
            data.Save();
            NewsServerHost.Log?.Invoke("Post " + id + " in circle " + circle + " by user " + userId + " with " + images.Count + " image(s)");
            return Answer(1, "发布成功");
        }

        // GET ...?Oid=user&NewsId=TV channel&Func=0&StartDate&EndDate (DSOnline): the channel (row 0: D4 liked by the user, D5 approved comments)
        // and its approved comments (I10 == 2: S1 name, S2 text, S4 time), newest first.
        IResult GetVideoResult(HttpRequest r)
        {
            int id = Q(r, "NewsId"), user = Q(r, "Oid");
            JsonObject tv = Tv(id);
            if (tv == null)
            {
                return Json(new JsonObject[0]);
            }
            JsonObject o = NewsData.Out(tv);
            o["I10"] = 0;
            o["D4"] = Marks(user, id, 21).Any() ? 1 : 0;
            o["D5"] = Comments("videocomments", id).Count();
            return Json(new[] { o }.Concat(Comments("videocomments", id).Where(c => InDates(c, "Time", r)).Select(CommentRow)));
        }

        // GET ...?Id=TV channel&UserId=&Txt=&Func=18 comment | 21 like (Ot=1 unlike) | 9 visit&Ot -> InnerJson; Id 0 is success.
        IResult VideoFuncApp(HttpRequest r)
        {
            int id = Q(r, "Id"), user = Q(r, "UserId"), func = Q(r, "Func");
            JsonObject tv = Tv(id);
            if (tv == null)
            {
                return Answer(1, "频道不存在");
            }
            if (func == 9)
            {
                tv["I6"] = NewsData.Int(tv, "I6") + 1;
                data.Save();
                return Answer(0, "");
            }
            if (User(user) == null)
            {
                return Answer(2, "请先登录");
            }
            if (func == 18)
            {
                return AddComment("videocomments", id, user, r);
            }
            if (func == 21)
            {
                Toggle(user, id, 21, Q(r, "Ot") == 1);
                data.Save();
                return Answer(0, (Q(r, "Ot") == 1 ? "取消" : "") + "点赞");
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

        // ZBNewsPages?Id=post&UserId=&cn= (BPNewsPage's WebView and its share links): the post's poster, time, text, images and approved comments.
        IResult PostPage(int id)
        {
            JsonObject p = Post(id);
            if (p == null)
            {
                return Results.NotFound();
            }
            var body = new StringBuilder(Meta(Mask(NewsData.Str(p, "S9")) + " " + NewsData.Str(p, "S6")));
            body.Append("<p>").Append(WebUtility.HtmlEncode(NewsData.Str(p, "S1") ?? "")).Append("</p>\n");
            foreach (string img in (p["_Images"] as JsonArray ?? new JsonArray()).Select(o => o?.ToString()))
            {
                body.Append("<p><img src=\"/portal/").Append(WebUtility.HtmlEncode(img)).Append("\" style=\"width:100%\"></p>\n");
            }
            var comments = Comments("postcomments", id).ToList();
            body.Append(Meta("赞 " + NewsData.Int(p, "I10") + " · 评论 " + comments.Count));
            foreach (JsonObject c in comments.Select(CommentRow))
            {
                body.Append("<p><b>").Append(WebUtility.HtmlEncode(Mask(NewsData.Str(c, "S1")))).Append("</b> ").Append(WebUtility.HtmlEncode(NewsData.Str(c, "S2") ?? ""))
                    .Append(" <span style=\"color:#828282\">").Append(NewsData.Str(c, "S4")).Append("</span></p>\n");
            }
            return Html(NewsData.Str(p, "S7"), body.ToString());
        }

        // DSOnline?Id= (DSOnline's 270-pixel player; BPView's bubble) and DSOnlineNew?Id= (full screen): the channel's stream in a video element.
        // Id=0 is what the app loads on leaving, to stop the stream: an empty page.
        IResult PlayerPage(int id, bool full)
        {
            if (id == 0)
            {
                return Results.Text("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body style=\"background:#000\"></body></html>\n", "text/html; charset=utf-8", Encoding.UTF8);
            }
            JsonObject tv = Tv(id);
            if (tv == null)
            {
                return Results.NotFound();
            }
            string name = WebUtility.HtmlEncode(NewsData.Str(tv, "S1") ?? "");
            string label = (NewsData.Int(tv, "I1") == 2 ? "现场直播" : NewsData.Int(tv, "I1") == 1 ? "广播直播" : "电视直播") + " · " + name;
            return Results.Text("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><title>" + name + "</title></head>\n"
                + "<body style=\"margin:0;background:#000;color:#fff\">\n<video id=\"player\" src=\"" + WebUtility.HtmlEncode(NewsData.Str(tv, "_Stream") ?? "") + "\" controls autoplay playsinline"
                + " style=\"width:100%;height:" + (full ? "100vh" : "240px") + ";background:#000\"></video>\n<p style=\"margin:4px 8px;font-size:13px\">" + label + "</p>\n</body></html>\n",
                "text/html; charset=utf-8", Encoding.UTF8);
        }

        // The digital newspaper (DBView opens Nums=30's S1, http://www.newspaper.example/ykrb/html/yyyy-MM/dd/node_N.htm, over http):
        // the edition of that day, page N: its articles' headlines, four to a page, each linking to the article; the other pages and the day before.
        IResult NewspaperPage(string date, int node)
        {
            if (!DateTime.TryParseExact(date, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day))
            {
                return Results.NotFound();
            }
            string paper = data.Rows("newspaper").Select(o => NewsData.Str(o, "S2")).FirstOrDefault() ?? "营口日报";
            var all = data.Rows("articles").Where(o => NewsData.Date(o, "S2")?.Date == day.Date).OrderBy(o => NewsData.Int(o, "_Channel")).ThenByDescending(o => NewsData.Date(o, "S2")).ToList();
            int pages = Math.Max(1, (all.Count + 3) / 4);
            var body = new StringBuilder(Meta(day.ToString("yyyy年M月d日", CultureInfo.InvariantCulture) + " 第" + node.ToString("00") + "版 共" + pages + "版"));
            foreach (JsonObject a in all.Skip((node - 1) * 4).Take(node < 1 ? 0 : 4))
            {
                body.Append("<p><a href=\"/newsapp/Sys/First/NewsPages?Id=").Append(NewsData.Int(a, "Id")).Append("\">").Append(WebUtility.HtmlEncode(NewsData.Str(a, "S1") ?? "")).Append("</a></p>\n");
            }
            if (all.Count == 0 || node < 1 || node > pages)
            {
                body.Append("<p>本版暂无内容</p>\n");
            }
            body.Append("<p>");
            for (int i = 1; i <= pages; i++)
            {
                body.Append("<a href=\"node_").Append(i).Append(".htm\">第").Append(i.ToString("00")).Append("版</a> ");
            }
            DateTime before = day.AddDays(-1);
            body.Append("<a href=\"/ykrb/html/").Append(before.ToString("yyyy-MM/dd", CultureInfo.InvariantCulture)).Append("/node_1.htm\">上一期</a></p>\n");
            return Html(paper + " " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), body.ToString());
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
                .OrderByDescending(o => NewsData.Str(o, "S2"), StringComparer.Ordinal).ThenByDescending(o => NewsData.Int(o, "Id"));
            return (all ? data.Rows("circles") : new JsonObject[0]).Concat(Page(posts, r).Select(PostRow));
        }

        // Nums=9: the videos of channel Func (its sub-channels included; 0: all), for Videos' two columns: the articles with a video, newest first,
        // published by StartDate, paged by Dep. I7 is the article (Videos opens it), S8 its source, S4 its picture.
        IEnumerable<JsonObject> Videos(HttpRequest r)
        {
            int func = Q(r, "Func");
            var rows = data.Rows("articles").Where(o => (NewsData.Str(o, "S9") ?? "").Contains("<video") && InChannel(o, func) && InDates(o, "S2", r));
            return Page(rows.OrderByDescending(o => NewsData.Date(o, "S2") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id")), r).Select(a => new JsonObject
            {
                ["Id"] = NewsData.Int(a, "Id"), ["I6"] = NewsData.Int(a, "I6"), ["I7"] = NewsData.Int(a, "Id"), ["S1"] = NewsData.Str(a, "S1"), ["S2"] = NewsData.Str(a, "S2"),
                ["S4"] = NewsData.Str(a, "S4"), ["S7"] = NewsData.Str(a, "S7"), ["S8"] = NewsData.Str(a, "S7"),
            });
        }

        // Nums=8: the 智慧政务 items of category Func, published by StartDate, newest first, paged by Dep; I6 is the view count.
        IEnumerable<JsonObject> ZhItems(HttpRequest r)
        {
            int func = Q(r, "Func");
            var rows = data.Rows("zhitems").Where(o => NewsData.Int(o, "_Category") == func && InDates(o, "S2", r));
            return Page(rows.OrderByDescending(o => NewsData.Date(o, "S2") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id")), r);
        }

        // ---- accounts (issue 6) ----

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        JsonObject UserByPhone(string phone)
        {
            return data.Rows("users").FirstOrDefault(o => NewsData.Str(o, "S2") == phone);
        }

        // A user as the app keeps it in App.SysSetting: S1 nickname, S2 phone (S4 too), S3 password, S6 and S10 the avatar path, S8 promo code,
        // S12 bio, B2 male, I1/I2 the font settings, I3 = I4 = I5 the points; I8 1 (not a first run).
        static JsonObject UserRow(JsonObject u)
        {
            JsonObject o = NewsData.Out(u);
            o["S4"] = NewsData.Str(u, "S2");
            o["S6"] = NewsData.Str(u, "S10") ?? "";
            o["S10"] = NewsData.Str(u, "S10") ?? "";
            o["I4"] = NewsData.Int(u, "I3");
            o["I5"] = NewsData.Int(u, "I3");
            o["I8"] = 1;
            return o;
        }

        static IResult Reply(int id, string name, string appendix)
        {
            var o = new JsonObject { ["Id"] = id, ["Name"] = name, ["Appendix"] = appendix };
            return Results.Text(o.ToJsonString(Compact), "application/json; charset=utf-8", Encoding.UTF8);
        }

        static bool GoodPassword(string p) => p.Length >= 6 && p.Length <= 20;

        // GET ?usn=phone&pwd=password -> [the user] or [{"Id":0}] (the app reads row 0 either way).
        IResult RunLogin(HttpRequest r)
        {
            string usn = r.Query["usn"].ToString().Trim(), pwd = r.Query["pwd"].ToString();
            JsonObject u = UserByPhone(usn);
            bool ok = u != null && pwd != "" && NewsData.Str(u, "S3") == pwd;
            return Json(new[] { ok ? UserRow(u) : new JsonObject { ["Id"] = 0 } });
        }

        // GET ?Phone=&tg=&Classic=1 register (phone must be new) | 0 SMS login / reset (phone must exist) | none (Regist: either).
        // A random 6-digit code is kept in "sms" and printed as the SMS; InnerJson: Id the request (Nums=12's Act), Name the code,
        // Appendix says "已注册" when the phone has an account; Id 0 refuses with the reason in Appendix.
        IResult YZMRequest(HttpRequest r)
        {
            string phone = r.Query["Phone"].ToString().Trim(), classic = r.Query["Classic"].ToString();
            if (phone.Length != 11 || !phone.All(char.IsAsciiDigit) || phone[0] != '1')
            {
                return Reply(0, "", "请填写正确的手机号！");
            }
            bool known = UserByPhone(phone) != null;
            if (classic == "1" && known)
            {
                return Reply(0, "", "该手机号已注册，请直接登录！");
            }
            if (classic == "0" && !known)
            {
                return Reply(0, "", "该手机号未注册！");
            }
            string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6", CultureInfo.InvariantCulture);
            int id = data.NextId("sms");
            data.Table("sms").Add(new JsonObject
            {
                ["Id"] = id, ["Phone"] = phone, ["Code"] = code, ["Tg"] = classic == "1" ? r.Query["tg"].ToString().Trim() : "", ["Time"] = Now(), ["Used"] = 0,
            });
            data.Save();
            NewsServerHost.Log?.Invoke("SMS to " + phone + ": " + code);
            return Reply(id, code, known ? "验证码已发送，该手机号已注册" : "验证码已发送");
        }

        // The last code sent to the phone, or null.
        public string LastSmsCode(string phone)
        {
            lock (data.Lock)
            {
                data.Refresh();
                return data.Rows("sms").Where(o => NewsData.Str(o, "Phone") == phone).OrderBy(o => NewsData.Int(o, "Id")).Select(o => NewsData.Str(o, "Code")).LastOrDefault();
            }
        }

        // Nums=12&Act=the YZMRequest id&Func=promo code: the code was checked by the app; an unused request younger than 10 minutes logs its phone in,
        // making the account when there is none (S1 = the phone, no password yet, the promo code in S8). [{"Id":0}] otherwise.
        IEnumerable<JsonObject> SmsLogin(HttpRequest r)
        {
            JsonObject sms = data.Rows("sms").FirstOrDefault(o => NewsData.Int(o, "Id") == Q(r, "Act"));
            if (sms == null || NewsData.Int(sms, "Used") != 0 || (NewsData.Date(sms, "Time") ?? DateTime.MinValue) < DateTime.Now.AddMinutes(-10))
            {
                return new[] { new JsonObject { ["Id"] = 0 } };
            }
            sms["Used"] = 1;
            string phone = NewsData.Str(sms, "Phone");
            JsonObject u = UserByPhone(phone);
            if (u == null)
            {
                string tg = r.Query["Func"].ToString().Trim();
                u = new JsonObject
                {
                    ["Id"] = data.NextId("users"), ["S1"] = phone, ["S2"] = phone, ["S3"] = "", ["I3"] = 0, ["B2"] = false,
                    ["S8"] = tg != "" && tg != "0" ? tg : NewsData.Str(sms, "Tg") ?? "", ["S10"] = "", ["S12"] = "", ["I1"] = 0, ["I2"] = 1, ["_Time"] = Now(),
                };
                data.Table("users").Add(u);
                NewsServerHost.Log?.Invoke("New user " + NewsData.Int(u, "Id") + ": " + phone);
            }
            u["_Verified"] = Now();
            data.Save();
            return new[] { UserRow(u) };
        }

        // GET ?Id=user&Pwd= (SetPwd, right after an SMS check of that user within 30 minutes): Id 1 set; Id 0 with the reason.
        IResult RenewClientPwd(HttpRequest r)
        {
            JsonObject u = User(Q(r, "Id"));
            string pwd = r.Query["Pwd"].ToString();
            if (u == null)
            {
                return Reply(0, "", "用户不存在！");
            }
            if ((NewsData.Date(u, "_Verified") ?? DateTime.MinValue) < DateTime.Now.AddMinutes(-30))
            {
                return Reply(0, "", "验证已过期，请重新获取验证码！");
            }
            if (!GoodPassword(pwd))
            {
                return Reply(0, "", "密码须为6-20位！");
            }
            u["S3"] = pwd;
            data.Save();
            return Reply(1, "密码设置成功", "");
        }

        // POST multipart (AppUserInfo): "Id", "nc" nickname, "mm" password (6-20; empty keeps it), "styleSwitch1" 男/女, "jj" bio, file "excelfile"
        // (empty: keep the avatar). The avatar goes to DATA/Upload/user/; InnerJson Id 1 with the avatar path in Appendix.
        IResult RenewUserTXInfo(HttpRequest r)
        {
            if (!r.HasFormContentType)
            {
                return Reply(0, "", "请求格式错误");
            }
            JsonObject u = User(int.TryParse(FormValue(r, "Id"), out int id) ? id : 0);
            if (u == null)
            {
                return Reply(0, "", "请先登录！");
            }
            string nc = FormValue(r, "nc").Trim(), mm = FormValue(r, "mm"), jj = FormValue(r, "jj").Trim(), sex = FormValue(r, "styleSwitch1").Trim();
            if (mm != "" && !GoodPassword(mm))
            {
                return Reply(0, "", "密码须为6-20位！");
            }
            if (nc.Length > 20)
            {
                return Reply(0, "", "昵称不能超过20字！");
            }
            IFormFile file = r.Form.Files.FirstOrDefault(f => f.Length > 0);
            if (file != null && file.Length > 20 * 1024 * 1024)
            {
                return Reply(0, "", "图片不能超过20MB！");
            }
            if (file != null)
            {
                string ext = Path.GetExtension(file.FileName ?? "").ToLowerInvariant();
                string name = "Upload/user/" + id + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + (ext == ".jpg" || ext == ".jpeg" || ext == ".gif" ? ext : ".png");
                Directory.CreateDirectory(Path.Combine(data.Dir, "Upload", "user"));
                using (Stream to = File.Create(Path.Combine(data.Dir, name)), from = file.OpenReadStream())
                {
                    from.CopyTo(to);
                }
                u["S10"] = name;
            }
            if (nc != "")
            {
                u["S1"] = nc;
            }
            if (mm != "")
            {
                u["S3"] = mm;
            }
            if (sex != "")
            {
                u["B2"] = sex == "男";
            }
            u["S12"] = jj;
            data.Save();
            return Reply(1, "更新成功", NewsData.Str(u, "S10") ?? "");
        }

        // Nums=27&Act=user: I1 registered users, I2 article reads, I3 = I4 = 0 (show both), I5 the user's points.
        IEnumerable<JsonObject> Stats(HttpRequest r)
        {
            JsonObject u = User(Q(r, "Act"));
            int reads = data.Rows("articles").Sum(o => NewsData.Int(o, "I6") + NewsData.Int(o, "_Reads"));
            return new[] { new JsonObject { ["Id"] = 1, ["I1"] = data.Rows("users").Length, ["I2"] = reads, ["I3"] = 0, ["I4"] = 0, ["I5"] = u == null ? 0 : NewsData.Int(u, "I3") } };
        }

        // An article opened by a user (GetNewsResult with Oid): one "history" row per user and article, its Time the last visit; the article's _Reads counts every open.
        void Visit(int user, JsonObject a)
        {
            int id = NewsData.Int(a, "Id");
            a["_Reads"] = NewsData.Int(a, "_Reads") + 1;
            if (User(user) != null)
            {
                JsonObject h = data.Rows("history").FirstOrDefault(o => NewsData.Int(o, "UserId") == user && NewsData.Int(o, "NewsId") == id);
                if (h == null)
                {
                    data.Table("history").Add(h = new JsonObject { ["Id"] = data.NextId("history"), ["UserId"] = user, ["NewsId"] = id });
                }
                h["Time"] = Now();
            }
            data.Save();
        }

        // Nums=4&Act=user&Func=2 favourites | 1 history | 5 my comments (one row per article, its latest), newest first, paged by Dep.
        // Each row is the article (Id, S1, S4, S7, I6) with S2 the time of the favourite, visit or comment.
        IEnumerable<JsonObject> UserItems(HttpRequest r)
        {
            int user = Q(r, "Act"), func = Q(r, "Func");
            if (User(user) == null)
            {
                return new JsonObject[0];
            }
            IEnumerable<(int News, string Time)> items = func switch
            {
                2 => data.Rows("marks").Where(o => NewsData.Int(o, "UserId") == user && NewsData.Int(o, "Func") == 2).Select(o => (NewsData.Int(o, "NewsId"), NewsData.Str(o, "Time"))),
                1 => data.Rows("history").Where(o => NewsData.Int(o, "UserId") == user).Select(o => (NewsData.Int(o, "NewsId"), NewsData.Str(o, "Time"))),
                5 => data.Rows("comments").Where(o => NewsData.Int(o, "UserId") == user).Select(o => (NewsData.Int(o, "NewsId"), NewsData.Str(o, "Time"))),
                _ => new (int, string)[0],
            };
            var rows = items.Where(o => Article(o.News) != null)
                .OrderByDescending(o => DateTime.TryParse(o.Time, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : DateTime.MinValue)
                .DistinctBy(o => o.News)
                .Select(o =>
                {
                    JsonObject a = Article(o.News);
                    return new JsonObject
                    {
                        ["Id"] = o.News, ["I6"] = NewsData.Int(a, "I6"), ["I15"] = 0, ["S1"] = NewsData.Str(a, "S1"), ["S2"] = o.Time,
                        ["S4"] = NewsData.Str(a, "S4") ?? "", ["S7"] = NewsData.Str(a, "S7") ?? "",
                    };
                });
            return Page(rows, r);
        }

        // POST multipart (Advices): "ph" contact (7+), "nc" content (2+), "oid" user (0: a guest), up to 5 files "excelfile" -> "advices", images in DATA/Upload/advices/.
        IResult ClientAdvicesInfo(HttpRequest r)
        {
            if (!r.HasFormContentType)
            {
                return Reply(0, "", "请求格式错误");
            }
            string ph = FormValue(r, "ph").Trim(), nc = FormValue(r, "nc").Trim();
            int user = int.TryParse(FormValue(r, "oid"), out int u) ? u : 0;
            if (ph.Length < 7)
            {
                return Reply(0, "", "请填写联系方式！");
            }
            if (nc.Length < 2)
            {
                return Reply(0, "", "请填写反馈内容！");
            }
            var files = r.Form.Files.Where(f => f.Length > 0).ToList();
            if (files.Count > 5)
            {
                return Reply(0, "", "图片不能超过5张！");
            }
            if (files.Any(f => f.Length > 20 * 1024 * 1024))
            {
                return Reply(0, "", "图片不能超过20MB！");
            }
            int id = data.NextId("advices");
            var images = new JsonArray();
            Directory.CreateDirectory(Path.Combine(data.Dir, "Upload", "advices"));
            for (int i = 0; i < files.Count; i++)
            {
                string ext = Path.GetExtension(files[i].FileName ?? "").ToLowerInvariant();
                string name = "Upload/advices/" + id + "_" + (i + 1) + (ext == ".png" || ext == ".gif" || ext == ".jpeg" ? ext : ".jpg");
                using (Stream to = File.Create(Path.Combine(data.Dir, name)), from = files[i].OpenReadStream())
                {
                    from.CopyTo(to);
                }
                images.Add(name);
            }
            data.Table("advices").Add(new JsonObject { ["Id"] = id, ["UserId"] = User(user) == null ? 0 : user, ["Contact"] = ph, ["Txt"] = nc, ["Images"] = images, ["Time"] = Now() });
            data.Save();
            NewsServerHost.Log?.Invoke("Feedback " + id + " from " + ph + " with " + images.Count + " image(s)");
            return Reply(1, "提交成功", "");
        }

        // GET ?Id=user&zt=font&zh=size: kept as the user's I1/I2 (a guest, Id 0, keeps them only on the phone). Id 1 is success.
        IResult RenewUserSetting(HttpRequest r)
        {
            int zt = Q(r, "zt"), zh = Q(r, "zh");
            if (zt < 0 || zh < 0 || zh > 2)
            {
                return Reply(0, "", "设置无效！");
            }
            if (Q(r, "Id") == 0)
            {
                return Reply(1, "设置成功", "");
            }
            JsonObject u = User(Q(r, "Id"));
            if (u == null)
            {
                return Reply(0, "", "用户不存在！");
            }
            u["I1"] = zt;
            u["I2"] = zh;
            data.Save();
            return Reply(1, "设置成功", "");
        }

        // GET ?AppId=: Id 1 with the current version in Name.
        IResult ChkVer(HttpRequest r)
        {
            JsonObject app = AppInfo(r);
            return app == null ? Reply(0, "", "无法获取版本信息！") : Reply(1, NewsData.Str(app, "Version"), "当前版本 " + NewsData.Str(app, "Version"));
        }

        JsonObject AppInfo(HttpRequest r)
        {
            var rows = data.Rows("appinfo");
            return rows.FirstOrDefault(o => NewsData.Int(o, "AppId") == Q(r, "AppId")) ?? rows.FirstOrDefault();
        }

        // 关于我们: the app's name, its description (the channel list's row 0), version and contacts.
        IResult AboutUs(HttpRequest r)
        {
            JsonObject app = AppInfo(r) ?? new JsonObject();
            JsonObject info = data.Rows("channels").FirstOrDefault(o => NewsData.Int(o, "Id") == 0) ?? new JsonObject();
            string body = "<p>" + WebUtility.HtmlEncode(NewsData.Str(info, "LabNew3") ?? "") + "</p>\n"
                + Meta("版本 " + NewsData.Str(app, "Version")) + Meta(NewsData.Str(app, "Company")) + Meta("电话 " + NewsData.Str(app, "Phone") + " · 邮箱 " + NewsData.Str(app, "Email"));
            return Html(NewsData.Str(app, "Name") ?? NewsData.Str(info, "Name"), body);
        }

        // 帮助与反馈: the questions of "faq" in order.
        IResult AppFreQuestion(HttpRequest r)
        {
            var body = new StringBuilder();
            foreach (JsonObject q in data.Rows("faq").OrderBy(o => NewsData.Int(o, "Id")))
            {
                body.Append("<p><b>").Append(WebUtility.HtmlEncode(NewsData.Str(q, "Q") ?? "")).Append("</b><br>").Append(WebUtility.HtmlEncode(NewsData.Str(q, "A") ?? "")).Append("</p>\n");
            }
            return Html("帮助与反馈", body.ToString());
        }

        // ---- search and notices (issue 7) ----

        // GET ?Func=channel (0: all; a parent takes in its sub-channels)&w1=words&Dep&StartDate: the articles whose title or text holds every word, newest first, paged.
        IResult RunDateResult(HttpRequest r)
        {
            string[] words = Uri.UnescapeDataString(r.Query["w1"].ToString()).Split(new[] { ' ', '\u3000', ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Json(new JsonObject[0]);
            }
            int func = Q(r, "Func");
            var rows = data.Rows("articles").Where(o => InChannel(o, func) && InDates(o, "S2", r)).Where(o =>
            {
                string text = (NewsData.Str(o, "S1") ?? "") + "\n" + WebUtility.HtmlDecode(Regex.Replace(NewsData.Str(o, "S9") ?? "", "<[^>]*>", ""));
                return words.All(w => text.Contains(w, StringComparison.OrdinalIgnoreCase));
            });
            return Json(Page(rows.OrderByDescending(o => NewsData.Date(o, "S2") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id")), r));
        }

        // Nums=5: notices published by StartDate, newest first (S1 title, S2 text, I1 1 = article I2); MainView posts each Id once.
        IEnumerable<JsonObject> Notices(HttpRequest r)
        {
            var rows = data.Rows("notices").Where(o => InDates(o, "S3", r));
            return Page(rows.OrderByDescending(o => NewsData.Date(o, "S3") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id")), r);
        }

        // ---- points mall (issue 8) ----

        JsonObject OneGoods(int id)
        {
            return data.Rows("goods").FirstOrDefault(o => NewsData.Int(o, "Id") == id);
        }

        // Nums=15: the goods on sale by StartDate (S2), in order: S1 name, S3 where to collect it, S4 picture (a thumbnail "_s" that Goods widens),
        // S9 details (HTML), D1 the price in points, I2 how many are left.
        IEnumerable<JsonObject> Goods(HttpRequest r)
        {
            return data.Rows("goods").Where(o => InDates(o, "S2", r)).OrderBy(o => NewsData.Int(o, "I4")).ThenBy(o => NewsData.Int(o, "Id"));
        }

        // Nums=16&Act=user: the user's orders, newest first: the goods (S1, S4, D1 and I2 as they stand) with I4 the number bought,
        // I5 1 collected (blue stamp "已领取") or 0 waiting (orange "待领取"), S2 the time.
        IEnumerable<JsonObject> GoodsOrders(HttpRequest r)
        {
            int user = Q(r, "Act");
            return data.Rows("orders").Where(o => user != 0 && NewsData.Int(o, "UserId") == user && OneGoods(NewsData.Int(o, "GoodsId")) != null)
                .OrderByDescending(o => NewsData.Date(o, "Time") ?? DateTime.MinValue).ThenByDescending(o => NewsData.Int(o, "Id"))
                .Select(o =>
                {
                    JsonObject g = OneGoods(NewsData.Int(o, "GoodsId"));
                    return new JsonObject
                    {
                        ["Id"] = NewsData.Int(o, "Id"), ["S1"] = NewsData.Str(g, "S1"), ["S2"] = NewsData.Str(o, "Time"), ["S4"] = NewsData.Str(g, "S4") ?? "",
                        ["D1"] = NewsData.Int(g, "D1"), ["I2"] = NewsData.Int(g, "I2"), ["I4"] = NewsData.Int(o, "I4"), ["I5"] = NewsData.Int(o, "I5"),
                        ["S9"] = NewsData.Int(o, "I5") == 1 ? "已领取" : "待领取",
                    };
                });
        }

        // GET ?Id=goods&UserId=user: one of the goods for its price in the user's points (I3, which 我的 shows); the stock and the points go down
        // and the order waits to be collected (set "I5": 1 in the data file when it is). InnerJson: Id 0 done; otherwise the refusal in Appendix.
        IResult OrderGoodsApp(HttpRequest r)
        {
            JsonObject u = User(Q(r, "UserId")), g = OneGoods(Q(r, "Id"));
            if (u == null)
            {
                return Answer(2, "请先登录！");
            }
            if (g == null || (NewsData.Date(g, "S2") ?? DateTime.MinValue) > DateTime.Now)
            {
                return Answer(1, "商品不存在！");
            }
            int price = NewsData.Int(g, "D1"), points = NewsData.Int(u, "I3");
            if (NewsData.Int(g, "I2") <= 0)
            {
                return Answer(3, "商品已兑完！");
            }
            if (points < price)
            {
                return Answer(4, "积分不足！兑换需要" + price + "积分，您有" + points + "积分。");
            }
            u["I3"] = points - price;
            g["I2"] = NewsData.Int(g, "I2") - 1;
            data.Table("orders").Add(new JsonObject
            {
                ["Id"] = data.NextId("orders"), ["UserId"] = NewsData.Int(u, "Id"), ["GoodsId"] = NewsData.Int(g, "Id"), ["I4"] = 1, ["I5"] = 0, ["Points"] = price, ["Time"] = Now(),
            });
            data.Save();
            NewsServerHost.Log?.Invoke("Order of goods " + NewsData.Int(g, "Id") + " by user " + NewsData.Int(u, "Id") + " for " + price + " points");
            return Answer(0, "兑换成功");
        }

        // ---- posts and TV channels ----

        JsonObject Post(int id)
        {
            return data.Rows("posts").FirstOrDefault(o => NewsData.Int(o, "Id") == id);
        }

        JsonObject Tv(int id)
        {
            return id == 0 ? null : data.Rows("tv").FirstOrDefault(o => NewsData.Int(o, "Id") == id);
        }

        // A post as the feeds read it: I12 its approved comments (I10 likes and I11 favourites are kept on the row).
        JsonObject PostRow(JsonObject p)
        {
            JsonObject o = NewsData.Out(p);
            o["I12"] = Comments("postcomments", NewsData.Int(p, "Id")).Count();
            return o;
        }

        // The post as BPNewsPage reads it (row 0 of GetNewsResult): D3 favourited and D4 liked by the user, D5 its approved comments, S10 no audio;
        // I10 0, since CommNewsPage keeps the rows with I10 == 2 as comments.
        JsonObject PostDetailRow(JsonObject p, int user)
        {
            int id = NewsData.Int(p, "Id");
            JsonObject o = PostRow(p);
            o["I10"] = 0;
            o["S10"] = "";
            o["S11"] = Summary(NewsData.Str(p, "S1"));
            o["D3"] = Marks(user, id, 23).Any() ? 1 : 0;
            o["D4"] = Marks(user, id, 24).Any() ? 1 : 0;
            o["D5"] = Comments("postcomments", id).Count();
            return o;
        }

        // "13804171234" -> "138****1234", as the app shows phones; other names stay.
        static string Mask(string s)
        {
            return s != null && s.Length == 11 && s.All(char.IsAsciiDigit) ? s[..3] + "****" + s[7..] : s ?? "";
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

        // Sets (undo false) or clears the user's mark of Func on the item; gives +1, -1 or 0 (no change).
        int Toggle(int user, int id, int func, bool undo)
        {
            JsonObject old = Marks(user, id, func).FirstOrDefault();
            if (undo && old != null)
            {
                data.Table("marks").Remove(old);
                return -1;
            }
            if (!undo && old == null)
            {
                string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                data.Table("marks").Add(new JsonObject { ["Id"] = data.NextId("marks"), ["UserId"] = user, ["NewsId"] = id, ["Func"] = func, ["Time"] = now });
                return 1;
            }
            return 0;
        }

        // Approved comments of an item, newest first: "comments" (articles), "postcomments" (posts), "videocomments" (TV channels); NewsId is the item.
        IEnumerable<JsonObject> Comments(string table, int id)
        {
            return data.Rows(table).Where(o => NewsData.Int(o, "NewsId") == id && NewsData.Int(o, "Approved") == 1)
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
            o["D5"] = Comments("comments", id).Count();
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
            return new JsonObject
            {
                ["Id"] = NewsData.Int(c, "Id"), ["I10"] = 2, ["S1"] = name, ["S2"] = NewsData.Str(c, "Txt"), ["S3"] = NewsData.Str(c, "Time"), ["S4"] = NewsData.Str(c, "Time"),
                ["S15"] = u == null ? "" : NewsData.Str(u, "S10") ?? "",
            };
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

        // A file the app uploaded, by its path with or without the app's prefix (/portal/Upload/pyq/1006_1.jpg); null when there is none.
        string DataFile(string[] parts)
        {
            if (parts.Any(o => o == ".." || o.Contains('\\')))
            {
                return null;
            }
            string root = Path.GetFullPath(data.Dir) + Path.DirectorySeparatorChar;
            foreach (var rel in new[] { parts.Skip(1), parts })
            {
                string file = Path.GetFullPath(Path.Combine(root, Path.Combine(rel.ToArray())));
                if (rel.Any() && file.StartsWith(root, StringComparison.Ordinal) && File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        // A form field; CommPage quotes its field names ("\"Id\"").
        static string FormValue(HttpRequest r, string key)
        {
            return r.Form.FirstOrDefault(o => o.Key.Trim('"').Equals(key, StringComparison.OrdinalIgnoreCase)).Value.ToString() ?? "";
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
