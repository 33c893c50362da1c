/*
 * Covers the live, TV and radio, local services, newspaper and video screens by checking the
 * screen text a Phone returns. Where a screen wraps a web view, the same page is also fetched from
 * the server with HttpClient to check its content. LikedByServer reads a channel's like state
 * straight from the server, so a tap's effect is confirmed outside the app. ServerEdit changes the
 * server's data file for one test and puts the original text back on Dispose. It is declared
 * before the phone, so using disposes the phone first and restores the file after.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SelmeLio.Tests
{
    [Collection("app")]
    public class VideoTests
    {
        // The server's answer for a TV channel and a user: row 0 is the channel with D4 = liked by the user.
        static double LikedByServer(int userId, int channelId)
        {
            // Blocks on .Result. D4 is read as a double, which the callers compare with 1 and 0.
            string json = new HttpClient().GetStringAsync("https://www.newsportal.example/news/Sys/First/GetVideoResult?Oid=" + userId + "&NewsId=" + channelId + "&Func=0&StartDate=2000-1-1&EndDate=2000-1-1").Result;
            return (double)JArray.Parse(json)[0]["D4"];
        }

        // Changes the server's data until disposed, as an edit of its file by hand.
        sealed class ServerEdit : IDisposable
        {
            readonly string file = Path.Combine(ServerFixture.ServerDir, "data.json");
            readonly string saved;

            public ServerEdit(Action<JObject> edit)
            {
                // The file's exact text is kept before parsing, so Dispose restores it formatting
                // included. If edit throws, nothing has been written yet and no object exists to
                // dispose.
                saved = File.ReadAllText(file);
                JObject data = JObject.Parse(saved);
                edit(data);
                File.WriteAllText(file, data.ToString());
            }

            public void Dispose()
            {
                // Writes back the text read in the constructor, whatever the test changed in
                // between.
                File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void TheLiveTabShowsTheStreamAndSharesItWithTheCover()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("tab 直播");
            Assert.Contains("page: AppShell > Page1", screen);
            Assert.Contains("web: https://www.newsportal.example/news/Sys/First/DSOnline?Id=11 #webView", screen);
            // The share bar stays off screen until ShareNews.svg is tapped and closes after each
            // share. That is why the icon is tapped before every target.
            Assert.DoesNotContain("#ShareBar", screen);

            Assert.Contains("#wx", phone.Do("tap ShareNews.svg"));
            screen = phone.Do("tap wx");
            // The wx share line must carry the title, a description, the stream link and a
            // thumbnail. The captured byte count must not be 0, so an empty thumbnail fails.
            var wechat = Regex.Match(screen, @"wechat: 微信好友: 掌上新营口直播 \| 掌上新营口是[^|]*\| https://www.newsportal.example/news/Sys/First/DSOnline\?Id=11 \| 缩略图 (\d+) 字节");
            Assert.True(wechat.Success, screen);
            Assert.NotEqual("0", wechat.Groups[1].Value);
            Assert.DoesNotContain("#ShareBar", screen);
            phone.Do("tap ShareNews.svg");
            Assert.Contains("wechat: 微信朋友圈: 掌上新营口直播", phone.Do("tap pyq"));
            phone.Do("tap ShareNews.svg");
            Assert.Contains("share sheet: 分享到 | https://www.newsportal.example/news/Sys/First/DSOnline?Id=11", phone.Do("tap qq"));
            screen = phone.Do("tap qqkj");
            // qqkj opens a PageShare web page whose share link passes the cover image as pics.
            // Back returns to the live page.
            Assert.Contains("PageShare", screen);
            Assert.Contains("qzshare", screen);
            Assert.Contains("pics=https://www.newsportal.example/news/Upload/cover.jpg", screen);
            phone.Do("back");
            phone.Do("tap ShareNews.svg");
            Assert.Contains("service.weibo.com/share/share.php?title=掌上新营口直播", phone.Do("tap wb"));
        }

        [Fact]
        public void TvChannelsAreTheChannelsAndStationsGroupedByKindAndOpenTheirPlayer()
        {
            // A station without a cover gets the app's own; a cover path without a dot is kept whole.
            using var edit = new ServerEdit(d =>
            {
                ((JArray)d["tv"]).Add(new JObject { ["Id"] = 13, ["I1"] = 1, ["I4"] = 8, ["S1"] = "营口音乐广播", ["S4"] = "", ["S7"] = "广播频率" });
                ((JArray)d["tv"]).Add(new JObject { ["Id"] = 14, ["I1"] = 1, ["I4"] = 9, ["S1"] = "营口交通广播", ["S4"] = "/Upload/tv/fm3", ["S7"] = "广播频率" });
            });
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open DSViews");
            // The five covers expected, in display order. Each must appear along with its list
            // index, [0] to [4].
            string[] covers = { "tv1", "tv2", "tv3", "fm1", "fm2" };
            for (int i = 0; i < covers.Length; i++)
            {
                Assert.Contains("https://www.newsportal.example/newsapp/Upload/tv/" + covers[i] + ".jpg", screen);
                Assert.Contains("[" + i + "]", screen);
            }
            // TV covers come before radio covers, live-scene items (live1) are left out, and no
            // _s.jpg variant of a cover is used.
            Assert.True(screen.IndexOf("/tv3.jpg") < screen.IndexOf("/fm1.jpg"));
            Assert.DoesNotContain("live1", screen);
            Assert.DoesNotContain("_s.jpg", screen);
            Assert.Contains("BRATEVEX.png", screen);
            Assert.Contains("https://www.newsportal.example/newsapp/Upload/tv/fm3", screen);

            screen = phone.Do("item samp 3");
            Assert.Contains("page: AppShell > DSOnline", screen);
            Assert.Contains("营口新闻广播 #tal", screen);
            Assert.Contains("新闻资讯广播，整点播报本地新闻。 #jj", screen);
            Assert.Contains("07:00 早间新闻", screen);
            Assert.Contains("web: https://www.newsportal.example/news/sys/first/DSOnline?Id=4 #webView", screen);
        }

        [Fact]
        public void WatchingAChannelListsApprovedCommentsAndLetsAUserCommentLikeShareAndGoFullScreen()
        {
            using (var phone = ArticleTests.Started(1, "海边的小王", "13812345678"))
            {
                phone.Do("open DSList");
                string screen = phone.Do("item samp 0");
                Assert.Contains("营口新闻综合频道 #tal", screen);
                // The player page is fetched separately to check that it points at the channel's
                // video file.
                string player = new HttpClient().GetStringAsync("https://www.newsportal.example/news/sys/first/DSOnline?Id=1").Result;
                Assert.Contains("/newsapp/Live/tv1.mp4", player);
                // The list counts 2 comments. Phone numbers are masked with four asterisks in the
                // middle, and an unapproved comment stays hidden.
                Assert.Contains("全部评论 2 #qbpl", screen);
                Assert.Contains("138****1234", screen);
                Assert.DoesNotContain("13804171234", screen);
                Assert.DoesNotContain("希望增加回看功能", screen);

                phone.Do("type nc 今晚的新闻很精彩");
                // Entering nc posts the comment. It shows at once, marked 待审核, for this user.
                screen = phone.Do("enter nc");
                Assert.Contains("评论成功 #wordmsg", screen);
                Assert.Contains("刚刚{待审核}", screen);

                // DZ toggles the like: the first tap sets the server's D4 to 1 and the second sets
                // it back to 0.
                Assert.Contains("点赞成功 #wordmsg", phone.Do("tap DZ"));
                Assert.Equal(1, LikedByServer(1, 1));
                Assert.Contains("取消点赞 #wordmsg", phone.Do("tap DZ"));
                Assert.Equal(0, LikedByServer(1, 1));

                phone.Do("tap 分享");
                Assert.Contains("wechat: 微信好友: 营口新闻综合频道 | 营口新闻综合频道 | https://www.newsportal.example/news/sys/first/DSOnline?Id=1", phone.Do("tap wx"));

                screen = phone.Do("tap 全屏");
                Assert.Contains("page: AppShell > DSOnlineNew", screen);
                // Full screen turns the status bar black. Going back restores the skin colour
                // D81E06.
                Assert.Contains("status bar: #FF000000, light icons", screen);
                Assert.Contains("sys/first/DSOnlinenew?Id=1 #webView", screen);
                screen = phone.Do("tap icon:f104");
                Assert.Contains("page: AppShell > DSOnline", screen);
                Assert.Contains("status bar: #FFD81E06, light icons", screen);

                Assert.Contains("page: AppShell > DSList", phone.Do("tap icon:f104"));
                // Not approved yet: a second visit does not list it.
                screen = phone.Do("item samp 0");
                Assert.Contains("全部评论 2 #qbpl", screen);
                Assert.DoesNotContain("今晚的新闻很精彩", screen);
            }
            using (var phone = ArticleTests.Started())
            {
                phone.Do("open DSList");
                // A logged-out phone gets no lyBar on the same channel.
                Assert.DoesNotContain("#lyBar", phone.Do("item samp 0"));
            }
        }

        [Fact]
        public void TheLiveSceneAndWatchTvPagesShowTheirChannelsAndOpenThePlayer()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open DSZB");
            Assert.Contains("现场直播", screen);
            Assert.Contains("https://news.example/app/Upload/tv/live1.jpg", screen);
            Assert.Contains("https://news.example/app/Upload/tv/live2.jpg", screen);
            // DSZB lists only live-scene items, so TV and radio covers are absent.
            Assert.DoesNotContain("tv1", screen);
            Assert.DoesNotContain("fm1", screen);
            screen = phone.Do("item samp 0");
            Assert.Contains("辽河老街冰雪嘉年华开幕式 #tal", screen);
            Assert.Contains("全部评论 1 #qbpl", screen);
            Assert.Contains("139****1111", screen);
            phone.Do("tap icon:f104");
            phone.Do("back");

            screen = phone.Do("open DSList");
            // DSList shows the group headers 电视频道 and 广播频率, each before its own covers.
            Assert.Contains("DSList \"看电视\"", screen);
            Assert.True(screen.IndexOf("电视频道") < screen.IndexOf("/tv1.jpg"));
            Assert.True(screen.IndexOf("/tv3.jpg") < screen.IndexOf("广播频率"));
            Assert.True(screen.IndexOf("广播频率") < screen.IndexOf("/fm1.jpg"));
            Assert.Contains("https://www.newsmedia.example/melretro/Upload/tv/fm2.jpg", screen);
            Assert.DoesNotContain("live1", screen);
            Assert.Contains("web: https://www.newsportal.example/news/sys/first/DSOnline?Id=5 #webView", phone.Do("item samp 4"));
        }

        [Fact]
        public void TheLocalServicesTabGroupsItsEntriesAndOpensOne()
        {
            // The edit blanks S2 of entry 6 for this test only.
            using var edit = new ServerEdit(d => d["bdb"].First(o => (int)o["Id"] == 6)["S2"] = "");
            using var phone = ArticleTests.Started();
            string screen = phone.Do("tab 本地宝");
            Assert.Contains("page: AppShell > BDB1", screen);
            string[] order = { "便民服务", "市民卡", "社保查询", "交通出行", "公交查询", "火车时刻", "生活缴费", "水费缴纳", "电费缴纳" };
            // Checks each neighbouring pair in order. order[i] is passed as the message, so a
            // failure names the entry found out of place.
            for (int i = 1; i < order.Length; i++)
            {
                Assert.True(screen.IndexOf(order[i - 1]) < screen.IndexOf(order[i]), order[i]);
            }
            Assert.Contains("https://www.newsportal.example/portal/Upload/bdb/smk.png", screen);
            // An entry without an icon gets the app's own.
            Assert.Contains("BRATEVEX.png", screen);

            screen = phone.Do("item samp 4");
            Assert.Contains("page: AppShell > BDBDetail", screen);
            Assert.Contains("火车时刻 #topLab", screen);
            Assert.Contains("web: https://www.newsportal.example/portal/Sys/First/BDBPages?Id=5 #webView", screen);
            // The page the web view loads is fetched directly to check its content.
            string page = new HttpClient().GetStringAsync("https://www.newsportal.example/portal/Sys/First/BDBPages?Id=5").Result;
            Assert.Contains("营口站、营口东站列车时刻", page);
            Assert.Contains("page: AppShell > BDB1", phone.Do("tap icon:f104"));
        }

        [Fact]
        public void TheDigitalNewspaperShowsTodaysEdition()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open DBView");
            Assert.Contains("web: http://www.newspaper.example/ykrb/html/2026-12/10/node_1.htm #webView", screen);
            string page = new HttpClient().GetStringAsync("http://www.newspaper.example/ykrb/html/2026-12/10/node_1.htm").Result;
            Assert.Contains("营口日报 2026-12-10", page);
            Assert.Contains("营口港12月首周集装箱吞吐量同比增长8.6%", page);
        }

        [Fact]
        public void TheVideoChannelShowsTheWeatherAndItsVideosAndOpensOne()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open Videos 18 视频");
            Assert.Contains("Videos \"视频\"", screen);
            // The header carries the weather text and image, and the list holds 4 videos in the
            // asserted order.
            Assert.Contains("营口 / -3℃ #LabTop", screen);
            Assert.Contains("image: W00 #ImgTop", screen);
            Assert.Contains("list: 4 items #samp", screen);
            Assert.True(screen.IndexOf("航拍冬日辽河入海口") < screen.IndexOf("望儿山冬日雪景"));
            Assert.Contains("https://news.example/app/Upload/news16.jpg", screen);

            // Item 1 opens the article page for that video.
            screen = phone.Do("item samp 1");
            Assert.Contains("page: AppShell > NewsPage", screen);
            Assert.Contains("营口融媒 #Titl", screen);
            Assert.Contains("二十多位冰雕师傅连夜赶工", screen);
        }

        [Fact]
        public void TheBroadcastPagePlaysItsVideoUnderTheGivenTitle()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open Broadcast 3 新闻直播");
            Assert.Contains("Broadcast \"新闻直播\"", screen);
            // The given title becomes the page title, and the video must report Playing.
            Assert.Contains("cf82983783a0addf942bb3e109c0054c.mp4 (Playing)", screen);
        }
    }
}
