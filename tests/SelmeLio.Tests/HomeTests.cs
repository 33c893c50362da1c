/*
 * Drives the home tab through a simulated Phone, using text commands sent with Do that return the
 * rendered screen, and lambdas passed to Run that inspect live Xamarin.Forms objects. The helpers
 * locate the visible MainPage, its channel strip and whatever view currently fills the MainViewF
 * frame. MainView's private timers and its notice tick handler are reached through reflection, so
 * the tests can check or fire them without waiting real time. The tests cover switching channels
 * by tap and by swipe, the recommended feed with its ads and carousel, notice notifications,
 * channel lists, search, the channel editor with its saved order across a restart, and sub-channel
 * tiles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Device;
using SelmeLio.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

using static SelmeLio.Tests.ServerFixture;

namespace SelmeLio.Tests
{
    /// <summary>
    /// Under xUnit, test classes that share a collection name run one after another, so these tests
    /// never drive the app at the same time as the other "app" classes.
    /// </summary>
    [Collection("app")]
    public class HomeTests
    {
        /// <summary>
        /// The cast throws when another page is on top, so callers use this only while the home tab
        /// is showing.
        /// </summary>
        static MainPage Home(Phone phone)
        {
            return phone.Run(() => (MainPage)PageTree.VisiblePage());
        }

        // The strip's channels as "name colour" (the current one in the skin's S7, the others in S8).
        static string[] Strip(Phone phone)
        {
            // A colour that matches neither S7 nor S8 is concatenated as it is, so an unexpected
            // colour appears in the failed assertion's text.
            return phone.Run(() => Home(phone).Titles.Select(o => o.Name + " " + (o.LabNew3 == App.SysSColors.S7 ? "S7" : o.LabNew3 == App.SysSColors.S8 ? "S8" : o.LabNew3)).ToArray());
        }

        /// <summary>
        /// Returns the type name of the frame's content, or null when the frame is empty, so a test
        /// can check which channel view is mounted without casting it.
        /// </summary>
        static string Shown(Phone phone)
        {
            return phone.Run(() => Home(phone).FindByName<Frame>("MainViewF").Content?.GetType().Name);
        }

        static MainView Feed(Phone phone)
        {
            // Valid only while 推荐 is selected; with any other channel mounted, the cast throws.
            return phone.Run(() => (MainView)Home(phone).FindByName<Frame>("MainViewF").Content);
        }

        // One of MainView's timers (the 3 s carousel "timer", the 60 s "noticetimer").
        static System.Timers.Timer TimerOf(MainView view, string name)
        {
            // GetField returns null for a renamed field, and the GetValue call on that null then
            // throws.
            return (System.Timers.Timer)typeof(MainView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }

        [Fact]
        public void TheStripShowsTheUsersChannelsAndEachOpensItsViewAlsoBySwiping()
        {
            // The using declaration disposes the phone when the test ends.
            using var phone = ArticleTests.Started();
            string screen = phone.Do("tab 首页");
            Assert.Contains("晴 #LabTop1", screen);
            Assert.Contains("-3℃ #LabTop2", screen);
            // Nine channels in server order, with only the first one marked as current.
            Assert.Equal(new[] { "推荐 S7", "要闻 S8", "本地 S8", "民生 S8", "文旅 S8", "视频 S8", "爆料 S8", "直播 S8", "数字报 S8" }, Strip(phone));

            phone.Do("tap 要闻");
            Assert.Equal("BranchViews", Shown(phone));
            Assert.Equal(new[] { "推荐 S8", "要闻 S7", "本地 S8" }, Strip(phone).Take(3));
            // ScrolledTo is the item index the strip last scrolled to; 1 is the position of 要闻, so
            // a tap both swaps the view and centres the strip.
            Assert.Equal(1, phone.Run(() => Home(phone).FindByName<CollectionView>("MenuSc").ScrolledTo));
            // Channels map to different view types: 爆料 to BPView, 直播 to DSViews and 数字报 to DBView,
            // while 要闻 and 视频 use BranchViews.
            phone.Do("tap 爆料");
            Assert.Equal("BPView", Shown(phone));
            phone.Do("tap 直播");
            Assert.Equal("DSViews", Shown(phone));
            phone.Do("tap 数字报");
            Assert.Equal("DBView", Shown(phone));

            // 本地 opens Political with its first district preselected, which is shown bold while
            // the others stay normal. Tapping another district reloads the list with that
            // district's news.
            screen = phone.Do("tap 本地");
            Assert.Equal("Political", Shown(phone));
            Assert.Contains("鲅鱼圈区新建三处口袋公园投入使用", screen);
            Assert.Equal(FontAttributes.Bold, phone.Run(() => LabelOf(PageTree.VisiblePage(), "鲅鱼圈").FontAttributes));
            Assert.Equal(FontAttributes.None, phone.Run(() => LabelOf(PageTree.VisiblePage(), "站前区").FontAttributes));
            Assert.Contains("站前区开展冬季消防安全大检查", phone.Do("tap 站前区"));

            // Swiping left steps to the next channel in strip order: from 本地 at index 2 to 民生 at
            // index 3, then three more swipes reach 爆料 at index 6.
            phone.Do("swipe left");
            Assert.Equal("民生 S7", Strip(phone)[3]);
            Assert.Contains("公交12路、23路调整冬季运营时间", phone.Do("show"));
            phone.Do("swipe left");
            phone.Do("swipe left");
            phone.Do("swipe left");
            Assert.Equal("爆料 S7", Strip(phone)[6]);
            Assert.Equal("BPView", Shown(phone));
            // Swiping right steps back one, to 视频 at index 5, which mounts a BranchViews.
            phone.Do("swipe right");
            Assert.Equal("视频 S7", Strip(phone)[5]);
            Assert.Equal("BranchViews", Shown(phone));
        }

        [Fact]
        public void TheRecommendedFeedShowsPinnedNewsTheCarouselAndTheFeedWithAdsAndOpensItemsByType()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("tab 首页");
            MainView feed = Feed(phone);
            // The "samp" list holds the pinned news, here one item labelled 置顶.
            Assert.Contains("list: 1 items #samp", screen);
            Assert.Matches(@"营口港12月首周集装箱吞吐量同比增长8.6% \(tap\)\s+置顶", screen);
            Assert.Contains("carousel: 7 items", screen);
            Assert.Contains("[image: https://www.newsportal.example/melretro/Upload/pic1.jpg]", screen);
            // The feed: newest first, without the pinned one, the first ad after 3 items (its I5), the next after 5 more (I6).
            Assert.Contains("list: 11 items #samp2", screen);
            // Traced: rows 0–2 are news, row 3 is ad1, rows 4–8 are news, row 9 is ad2 and row 10
            // is news, which gives 9 news plus 2 ads for the 11 rows.
            Assert.Matches(@"\[0\] \(menu: 清除\)\s+\[image: \S+/news14.jpg\]", screen);
            Assert.Matches(@"\[3\] \(menu: 清除\)\s+\[image: https://www.newsportal.example/melretro/Upload/ad1.jpg\]", screen);
            Assert.Matches(@"\[4\] \(menu: 清除\)\s+\[image: \S+/news3.jpg\]", screen);
            Assert.Matches(@"\[9\] \(menu: 清除\)\s+\[image: https://www.newsportal.example/melretro/Upload/ad2.jpg\]", screen);
            // news1 is the pinned item, so it must not appear again among the feed rows.
            Assert.DoesNotMatch(@"\[\d\] \(menu: 清除\)\s+\[image: \S+/news1.jpg\]", screen);

            // The carousel turns every 3 s.
            int position = phone.Run(() => feed.FindByName<CarouselView>("samp1").Position);
            // Waiting 3 s lets the carousel timer fire once. Only inequality is checked, so the
            // starting position does not matter.
            phone.Do("wait 3");
            Assert.NotEqual(position, phone.Run(() => feed.FindByName<CarouselView>("samp1").Position));

            // Clearing row 0 removes it locally (11 → 10), the refresh reloads the first page
            // (back to 11), and scrolling sv1 appends the next page (18).
            Assert.Contains("list: 10 items #samp2", phone.Do("menu samp2 0 清除"));
            Assert.Contains("list: 11 items #samp2", phone.Do("refresh sampRF"));
            screen = phone.Do("scroll sv1");
            Assert.Contains("list: 18 items #samp2", screen);
            Assert.Contains("营口市区新增200个公共充电桩", screen);

            // Row 3 is the first ad, so it opens an ad web page for Id 101 instead of NewsDetail,
            // while news row 0 pushes NewsDetail.
            Assert.Contains("AdsPages?Id=101", phone.Do("item samp2 3"));
            phone.Do("back");
            Assert.Contains("page: AppShell > NewsDetail", phone.Do("item samp2 0"));
            phone.Do("back");

            // A tap on the carousel stops it; the shown picture opens by its I2.
            phone.Run(() => TimerOf(feed, "timer").Stop());
            // With the timer stopped, the position chosen by "item samp1" stays put for the tap on
            // its picture that follows.
            phone.Do("item samp1 0");
            // With no user logged in, pic1's target asks for a login and the alert must be
            // answered. pic3 pushes PYQ. pic6 swaps the home frame to a BranchViews list in place,
            // without pushing a page.
            Assert.Contains("该功能需要登录APP！", phone.Do("tap https://www.newsportal.example/melretro/Upload/pic1.jpg"));
            phone.Do("answer 确定");
            phone.Do("item samp1 2");
            Assert.Contains("page: AppShell > PYQ", phone.Do("tap https://www.newsportal.example/melretro/Upload/pic3.jpg"));
            phone.Do("back");
            phone.Do("item samp1 5");
            screen = phone.Do("tap https://www.newsportal.example/melretro/Upload/pic6.jpg");
            Assert.Equal("BranchViews", Shown(phone));
            Assert.Contains("鲅鱼圈区新建三处口袋公园投入使用", screen);

            // Back on 推荐: the same feed, not a second one with its own timers.
            phone.Do("tap 推荐");
            // Assert.Same compares references: switching back must reuse the existing MainView.
            Assert.Same(feed, Feed(phone));
        }

        [Fact]
        public void NewNoticesArePostedAsNotificationsThatOpenTheirArticle()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 首页");
            // Counting the notifications already posted keeps the assertions independent of
            // notifications raised before this test.
            int posted = NotificationManager.Posted.Count;
            var feed = Feed(phone);
            // The interval is read as 60 000 ms, and the loop below then calls the tick handler
            // directly instead of waiting a minute.
            Assert.Equal(60000, TimerOf(feed, "noticetimer").Interval);
            // Three polls, one after another, as the 60 s timer makes them: each posts one notice that is new.
            string screen = "";
            for (int i = 0; i < 3; i++)
            {
                // The private handler is invoked with a null sender and null arguments.
                // RunUntilIdle lets its asynchronous work finish before the screen is read, and
                // the screen text of all three polls is concatenated.
                phone.Run(() => typeof(MainView).GetMethod("NoticeTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(feed, new object[] { null, null }));
                phone.RunUntilIdle();
                screen += phone.Screen;
            }
            // The new notifications are numbered from the earlier count, so posted and posted + 1
            // are the two added here.
            Assert.Equal(posted + 2, NotificationManager.Posted.Count);
            Assert.Contains("营口港12月首周集装箱吞吐量同比增长8.6% | 内贸航线运力持续加密", screen);
            Assert.Contains("公交12路、23路调整冬季运营时间 | 12月8日起执行冬季时刻表", screen);

            // Opening a notification while 推荐 is shown pushes NewsDetail at once, with a
            // NewsPages1 link.
            screen = phone.Do("notification " + (posted + 1));
            Assert.Contains("page: AppShell > NewsDetail", screen);
            Assert.Contains("NewsPages1?pw=", screen);

            // With another channel shown, the feed is off the page: it keeps the notice's page and pushes it once 推荐 shows it again.
            phone.Do("back");
            phone.Do("tap 要闻");
            screen = phone.Do("notification " + posted);
            // No error is raised and the page stays on MainPage. NewsDetail appears only on the
            // tap on 推荐 that follows.
            Assert.DoesNotContain("! error", screen);
            Assert.Contains("page: AppShell > MainPage", screen);
            Assert.Contains("page: AppShell > NewsDetail", phone.Do("tap 推荐"));
        }

        [Fact]
        public void AChannelListsItsNewsNewestFirstWithRefreshPagingClearAndOpening()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 首页");
            string screen = phone.Do("tap 民生");
            Assert.Contains("list: 3 items #samp2", screen);
            // IndexOf compares positions in the screen text, to check newest-first order. The 营口港
            // article belongs to another channel and must be absent.
            Assert.True(screen.IndexOf("营口市区新增200个公共充电桩") > screen.IndexOf("公交12路、23路调整冬季运营时间"));
            Assert.True(screen.IndexOf("市医保局") < screen.IndexOf("营口市区新增200个公共充电桩"));
            Assert.DoesNotContain("营口港12月首周", screen);

            // After clearing, 2 rows remain. Scrolling finds no further page and adds nothing, and
            // the refresh brings back all 3.
            Assert.Contains("list: 2 items #samp2", phone.Do("menu samp2 0 清除"));
            Assert.Contains("list: 2 items #samp2", phone.Do("scroll samp2"));
            // The list fills while the refresh spinner still turns.
            var spinning = new List<bool>();
            phone.Run(() =>
            {
                var view = (BranchViews)Home(phone).FindByName<Frame>("MainViewF").Content;
                // The handler is subscribed before the refresh. Each change to TopTJNewss records
                // whether the spinner is still on, so no recorded false means the list filled
                // before IsRefreshing was reset.
                view.TopTJNewss.CollectionChanged += (s, e) => spinning.Add(view.FindByName<RefreshView>("sampRF").IsRefreshing);
            });
            Assert.Contains("list: 3 items #samp2", phone.Do("refresh sampRF"));
            Assert.DoesNotContain(false, spinning);

            // Row 1 opens NewsDetail through a NewsPages1 link.
            screen = phone.Do("item samp2 1");
            Assert.Contains("page: AppShell > NewsDetail", screen);
            Assert.Contains("NewsPages1?pw=", screen);
        }

        [Fact]
        public void SearchLooksInTheChannelShownAndOpensAResult()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 首页");
            // Every article has a full stop: more than a page of results, and the last one shown loads the next page.
            phone.Do("type nc 。");
            // The first page holds 10 results. The charging-post article comes only on the next
            // page, which the scroll loads.
            string screen = phone.Do("enter nc");
            Assert.Contains("list: 10 items #samp2", screen);
            Assert.DoesNotContain("营口市区新增200个公共充电桩", screen);
            Assert.Contains("营口市区新增200个公共充电桩", phone.Do("scroll samp2"));

            phone.Do("tap 要闻");
            // A swipe left from 要闻 lands on 本地, so the search covers that channel. Its results
            // replace the frame with SearchNews, and a single match means scrolling adds nothing.
            phone.Do("swipe left");
            phone.Do("type nc 冰雪");
            screen = phone.Do("enter nc");
            Assert.Equal("SearchNews", Shown(phone));
            Assert.Contains("list: 1 items #samp2", screen);
            Assert.Contains("辽河老街冰雪嘉年华本周六开幕", screen);
            Assert.Contains("list: 1 items #samp2", phone.Do("scroll samp2"));
            Assert.Contains("page: AppShell > NewsDetail", phone.Do("item samp2 0"));
            phone.Do("back");

            phone.Do("tap 视频");
            // The search icon on 视频 matches only that channel's items, so the 本地 article found
            // before is absent.
            screen = phone.Do("tap icon:f002");
            Assert.Contains("视频｜冰雪嘉年华冰雕制作现场", screen);
            Assert.DoesNotContain("辽河老街冰雪嘉年华本周六开幕", screen);

            phone.Do("tap 民生");
            // Entering empty text restores the channel's BranchViews instead of searching.
            phone.Do("type nc");
            phone.Do("enter nc");
            Assert.Equal("BranchViews", Shown(phone));
        }

        [Fact]
        public void TheChannelEditorMovesChannelsAndTheStripKeepsThemAfterARestart()
        {
            // The data directory outlives the first phone and carries the saved settings into the
            // second.
            string dataDir;
            using (var phone = ArticleTests.Started())
            {
                phone.Do("tab 首页");
                // The f067 icon opens the editor: sampUn lists the 8 channels other than 推荐 and
                // sampUn1 is empty. The f104 icon returns to the strip with no change.
                string screen = phone.Do("tap icon:f067");
                Assert.Contains("page: AppShell > FuncListCont", screen);
                Assert.Contains("list: 8 items #sampUn", screen);
                Assert.Contains("list: 0 items #sampUn1", screen);
                Assert.Contains("page: AppShell > MainPage", phone.Do("tap icon:f104"));
                Assert.Equal(new[] { "推荐 S7", "要闻 S8", "本地 S8", "民生 S8", "文旅 S8", "视频 S8", "爆料 S8", "直播 S8", "数字报 S8" }, Strip(phone));

                phone.Do("tap icon:f067");
                // A tap on 民生 moves it out of the selected set (7 and 1). Two taps on 爆料 move it
                // out and back in, which puts it at the end.
                phone.Do("tap 民生");
                phone.Do("tap 爆料");
                screen = phone.Do("tap 爆料");
                Assert.Contains("list: 7 items #sampUn", screen);
                Assert.Contains("list: 1 items #sampUn1", screen);
                screen = phone.Do("tap icon:f104");
                Assert.Contains("page: AppShell > MainPage", screen);
                Assert.Equal(new[] { "推荐 S7", "要闻 S8", "本地 S8", "文旅 S8", "视频 S8", "直播 S8", "数字报 S8", "爆料 S8" }, Strip(phone));
                dataDir = phone.DataDir;
                // The saved FuncChk list leaves out 推荐 and keeps the edited order.
                Assert.Equal(new[] { "要闻", "本地", "文旅", "视频", "直播", "数字报", "爆料" }, ServerFixture.ReadSettings(dataDir)["FuncChk"].Select(o => (string)o["Name"]));
            }
            // A new Phone over the same data directory restarts the app with the settings saved
            // above.
            using (var phone = new Phone(dataDir))
            {
                phone.Start();
                phone.Do("tap bt");
                phone.Do("tab 首页");
                // App adds back, after the saved set, the server's channels that the set lacks.
                Assert.Equal(new[] { "推荐 S7", "要闻 S8", "本地 S8", "文旅 S8", "视频 S8", "直播 S8", "数字报 S8", "爆料 S8", "民生 S8" }, Strip(phone));
            }
        }

        [Fact]
        public void SubChannelTilesOpenTheirListAndTheSearchPageShows()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 首页");
            // The SunBranch is placed straight into the frame, so no strip tap is involved.
            phone.Run(() => Home(phone).FindByName<Frame>("MainViewF").Content = new SunBranch(2, Home(phone)));
            string screen = phone.Do("show");
            Assert.Contains("list: 2 items #samp2", screen);
            Assert.Contains("https://www.news.example/media/Upload/ch21.jpg", screen);
            Assert.Contains("站前区", screen);
            // Tile 1 is 站前区. Tapping it mounts a BranchViews with that district's news.
            screen = phone.Do("item samp2 1");
            Assert.Equal("BranchViews", Shown(phone));
            Assert.Contains("站前区开展冬季消防安全大检查", screen);

            // SearchPage still shows the template greeting.
            Assert.Contains("Welcome to Xamarin.Forms!", phone.Do("open SearchPage"));
        }
    }
}
