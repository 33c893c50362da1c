/*
 * Drives the simulated phone through text commands (open, tap, type, enter, item, swipe, back,
 * network) and checks the screen text each Do call returns. Some checks read a view's ClassId or
 * fetch a shown web address from the news server. Each test builds its own phone from a settings
 * file through Started and disposes it with using. The "app" collection gives every test the one
 * ServerFixture server, one test at a time, so changes a test makes to the server's data stay for
 * later tests.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Device;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace SelmeLio.Tests
{
    [Collection("app")]
    public class ArticleTests
    {
        // A later run of the phone, logged in as a user of the server's seed data (Id 0: logged out), already past the launch ad.
        internal static Phone Started(int userId = 0, string nickname = null, string phoneNumber = null)
        {
            // The settings go to a fresh folder as SysSetting.txt; Id, S1 and S2 take the user id,
            // nickname and phone number given, and S1 and S2 stay null for the logged-out phone.
            var settings = new JObject { ["SysSetting"] = new JObject { ["I8"] = 1, ["Id"] = userId, ["S1"] = nickname, ["S2"] = phoneNumber } };
            var phone = new Phone(ServerFixture.WriteSettings(settings));
            phone.Start();
            phone.Do("tap bt");
            return phone;
        }

        static string ClassIdOf(Phone phone, string name)
        {
            // Reads the ClassId of the view with that name on the page now visible; the tests
            // expect "1" on SC and DZ for an article already favourited and liked, and "0" for one
            // that is not.
            return phone.Run(() => PageTree.VisiblePage().FindByName<View>(name).ClassId);
        }

        [Fact]
        public void ReadingAnArticleLoadsItsPageAndTheUsersBar()
        {
            using (var phone = Started(1, "海边的小王", "13812345678"))
            {
                string screen = phone.Do("open NewsDetail 3 要闻");
                Assert.Contains("2评 #pl", screen);
                Assert.Equal("1", ClassIdOf(phone, "SC"));
                Assert.Equal("1", ClassIdOf(phone, "DZ"));

                // Takes the first address after "web: " that contains NewsPages1 and fetches it
                // from the server over HTTP, so the title check runs on the served page rather
                // than on the phone's screen.
                string url = Regex.Match(screen, @"web: (\S+NewsPages1\S+)").Groups[1].Value;
                string page = new HttpClient().GetStringAsync(url).Result;
                Assert.Contains("辽河老街冰雪嘉年华本周六开幕", page);

                // Swiping right leaves the detail page, so its name is gone from the screen.
                Assert.DoesNotContain("NewsDetail", phone.Do("swipe right"));
            }
            // Logged out (Id 0), the page address carries a pw= query and lyBar does not appear on
            // the screen.
            using (var phone = Started())
            {
                string screen = phone.Do("open NewsDetail 3 要闻");
                Assert.Contains("NewsPages1?pw=", screen);
                Assert.DoesNotContain("#lyBar", screen);
            }
        }

        [Fact]
        public void FavouriteLikeAndCommentAreStoredByTheServer()
        {
            using var phone = Started(4, "13940761111", "13940761111");
            phone.Do("open NewsDetail 1 要闻");
            Assert.Equal("0", ClassIdOf(phone, "SC"));
            Assert.Contains("收藏成功", phone.Do("tap SC"));
            Assert.Contains("点赞成功", phone.Do("tap DZ"));

            phone.Do("back");
            phone.Do("open NewsDetail 1 要闻");
            Assert.Equal("1", ClassIdOf(phone, "SC"));
            Assert.Equal("1", ClassIdOf(phone, "DZ"));
            // Tapping SC and DZ a second time undoes both, and the last reopen checks that the
            // server cleared the favourite.
            Assert.Contains("取消收藏", phone.Do("tap SC"));
            phone.Do("tap DZ");

            phone.Do("type nc 港口的冬天真美");
            Assert.Contains("评论成功,需审核后可见", phone.Do("enter nc"));
            // Not approved yet: the comments page does not list it.
            string comments = phone.Do("tap comm");
            // The article still lists its two approved comments, since the new one waits for
            // approval.
            Assert.Contains("list: 2 items", comments);
            Assert.DoesNotContain("港口的冬天真美", comments);

            phone.Do("back");
            phone.Do("back");
            phone.Do("open NewsDetail 1 要闻");
            Assert.Equal("0", ClassIdOf(phone, "SC"));
        }

        [Fact]
        public void TheCommentsPageListsApprovedCommentsNewestFirstWithPhonesMasked()
        {
            using var phone = Started();
            string screen = phone.Do("open NewsPageComm 1");
            Assert.Contains("list: 2 items", screen);
            // Phone numbers keep their first three and last four digits, so 13804171234 shows as
            // 138****1234; finding it before the nickname puts that comment first.
            int masked = screen.IndexOf("138****1234");
            Assert.True(masked > 0);
            Assert.True(masked < screen.IndexOf("海边的小王"));
            Assert.DoesNotContain("13804171234", screen);
        }

        [Fact]
        public void SharingSendsWeChatRequestsTheShareSheetAndTheSharePage()
        {
            using var phone = Started(1, "海边的小王", "13812345678");
            phone.Do("open NewsDetail 1 要闻");
            phone.Do("tap icon:f1e0");
            Assert.Contains("wechat: 微信好友: 营口港12月首周集装箱吞吐量同比增长8.6%", phone.Do("tap wx"));
            phone.Do("tap icon:f1e0");
            Assert.Contains("wechat: 微信朋友圈: 营口港12月首周集装箱吞吐量同比增长8.6%", phone.Do("tap pyq"));
            phone.Do("tap icon:f1e0");
            Assert.Contains("share sheet:", phone.Do("tap qq"));
            phone.Do("tap icon:f1e0");
            string screen = phone.Do("tap qqkj");
            Assert.Contains("PageShare", screen);
            // Parses the query of the first address after "web: " on PageShare and reads its url
            // value.
            var qzone = HttpUtility.ParseQueryString(new Uri(Regex.Match(screen, @"web: (\S+)").Groups[1].Value).Query);
            Assert.EndsWith("NewsPages?Id=1&UserId=0", qzone["url"]);

            // An article whose details did not load: sharing it does not fail.
            phone.Do("back");
            // With the network off, article 2's details do not load, and sharing it must still put
            // no "! error" on the screen.
            phone.Do("network off");
            phone.Do("open NewsDetail 2 要闻");
            phone.Do("tap icon:f1e0");
            Assert.DoesNotContain("! error", phone.Do("tap wx"));
        }

        [Fact]
        public void TheNativeArticleShowsItsBodyMediaRelatedItemsAndComments()
        {
            using var phone = Started(1, "海边的小王", "13812345678");
            string screen = phone.Do("open NewsPage 15 要闻");
            Assert.Contains("视频｜航拍冬日辽河入海口", screen);
            Assert.Contains("入冬以来，辽河入海口出现大片流冰，蔚为壮观。", screen);
            Assert.Contains("收藏成功", phone.Do("tap SC"));
            Assert.Contains("取消收藏", phone.Do("tap SC"));
            // Tapping the picture brings up the element marked xy, and closelb takes it away
            // again.
            Assert.Contains("#xy", phone.Do("tap news15.jpg"));
            Assert.DoesNotContain("#xy", phone.Do("tap closelb"));
            // The f2d2 icon opens NewsPage1 with the article's video playing in xm.
            screen = phone.Do("tap icon:f2d2");
            Assert.Contains("NewsPage1", screen);
            Assert.Contains("news15.mp4 (Playing) #xm", screen);
            phone.Do("back");
            phone.Do("back");

            phone.Do("open NewsPage 14 要闻");
            // Each tap on topLab2 switches the article's audio between Playing and Paused.
            Assert.Contains("news14.mp3 (Playing) #mediaElementSound", phone.Do("tap topLab2"));
            Assert.Contains("news14.mp3 (Paused) #mediaElementSound", phone.Do("tap topLab2"));
            phone.Do("back");

            screen = phone.Do("open NewsPage 1 要闻");
            Assert.Contains("138****1234", screen);
            Assert.DoesNotContain("13804171234", screen);
            // Rows of samp2 lead to different kinds of page: row 0 to another article, row 2 to
            // ZHLevel1 and row 3 to an ad page, with back returning to the article between them.
            Assert.Contains("辽河老街冰雪嘉年华本周六开幕", phone.Do("item samp2 0"));
            phone.Do("back");
            Assert.Contains("ZHLevel1", phone.Do("item samp2 2"));
            phone.Do("back");
            Assert.Contains("AdsPages?Id=102", phone.Do("item samp2 3"));
        }

        [Fact]
        public void LinkPagesShowTheirAddressAndTitle()
        {
            using var phone = Started();
            // WLs takes a title and an address and shows both on the screen.
            string screen = phone.Do("open WLs 办事指南 https://www.newsportal.example/newsapp/Sys/First/BDBPages?Id=1");
            Assert.Contains("办事指南", screen);
            Assert.Contains("web: https://www.newsportal.example/newsapp/Sys/First/BDBPages?Id=1", screen);
            phone.Do("back");
            // ActionsPage takes its item as JSON, and for an item with I3 of 1 its address carries
            // ActionPages?Id=1.
            screen = phone.Do("open ActionsPage {\"I3\":1,\"S1\":\"冰雪节\",\"S4\":\"a.png\",\"S6\":\"\",\"S7\":\"活动\"}");
            Assert.Contains("ActionPages?Id=1", screen);
            phone.Do("back");
            screen = phone.Do("open PageShare https://portal.example/newsapp/Sys/First/NewsPages?Id=3");
            Assert.Contains("NewsPages?Id=3", screen);
        }

        [Fact]
        public void SmartGovernmentLeadsFromCategoriesToAnItemPage()
        {
            using var phone = Started();
            // Each item tap goes one level down: entry 0 gives ZHLevel2 with three entries, its
            // entry 0 gives ZHLevel3 with the guide, and that page's item 0 opens
            // ZHDetailPages?Id=101.
            Assert.Contains("list: 2 items", phone.Do("open ZHLevel1"));
            string screen = phone.Do("item samp 0");
            Assert.Contains("ZHLevel2 \"政务服务\"", screen);
            Assert.Contains("list: 3 items", screen);
            screen = phone.Do("item samp 0");
            Assert.Contains("ZHLevel3 \"户籍办理\"", screen);
            Assert.Contains("居民身份证首次申领、换领办理指南", screen);
            Assert.Contains("356", screen);
            screen = phone.Do("item samp 0");
            Assert.Contains("ZHDetailPages?Id=101", screen);
        }
    }
}
