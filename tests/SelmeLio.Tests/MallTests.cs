/*
 * Checks the points mall: the goods list, redeeming an item, the order records, the MarketJB web
 * page, TabbedPage1 and the hybrid web view. Started with a user Id runs the app as that user, and
 * the server-side data read through ServerFixture confirms the points and orders by that Id.
 * Screen text is matched for rendered content, while web pages are fetched directly with
 * HttpClient to check what the server serves.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Device;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

using static SelmeLio.Tests.ServerFixture;

namespace SelmeLio.Tests
{
    [Collection("app")]
    public class MallTests
    {
        [Fact]
        public void TheMallListsTheGoodsOnSaleAndRefreshesWithoutRepeatingThem()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open MarketGoods");
            Assert.Contains("list: 3 items #samp", screen);
            Assert.Contains("[image: https://www.newsportal.example/app/Upload/goods/ticket_s.jpg]", screen);
            Assert.Contains("辽河老街冰雪嘉年华门票（两张）", screen);
            Assert.Contains("剩余：5", screen);
            // 台历 is not on sale, so it stays out of the list.
            Assert.DoesNotContain("台历", screen);

            // A refresh keeps the count at 3, so the reloaded page replaces the rows instead of
            // appending them.
            Assert.Contains("list: 3 items #samp", phone.Do("refresh samp"));
            Assert.Contains("[image: BRATEVEX.png] #img4", phone.Do("item samp 2"));
        }

        [Fact]
        public void RedeemingTakesThePointsAndTheStockOrSaysWhyNot()
        {
            using var phone = ArticleTests.Started(2, "13804171234", "13804171234");
            phone.Do("open MarketGoods");
            string screen = phone.Do("item samp 0");
            // The detail page's button shows the item's cost of 30 points.
            Assert.Contains("(使用积分30) #SC", screen);
            Assert.Contains("image: https://www.newsportal.example/portal/Upload/goods/cup1.jpg", screen);
            Assert.Contains("alert: 订购成功 / 请到 营口新闻传媒中心一楼服务台领取商品！", phone.Do("tap SC"));
            Assert.Contains("> MarketGoods", phone.Do("answer 确定"));

            phone.Do("item samp 0");
            // The second redemption is refused. Afterwards the server holds 5 points for user 2,
            // below the 30 needed, and has an order for goods 1.
            Assert.Contains("积分不足", phone.Do("tap SC"));
            var data = ServerFixture.ServerData();
            Assert.Equal(5, (int)data["users"].First(u => (int)u["Id"] == 2)["I3"]);
            Assert.Contains(data["orders"], o => (int)o["UserId"] == 2 && (int)o["GoodsId"] == 1);
        }

        [Fact]
        public void TheRecordsShowTheUsersOrdersWithTheirStamps()
        {
            using var phone = ArticleTests.Started(1, "海边的小王", "13812345678");
            phone.Do("open MarketGoods");
            string screen = phone.Do("tap 兑换记录");
            Assert.Contains("GoodsOrdersList", screen);
            Assert.Contains("购买：2份", screen);
            // Pending orders come before collected ones.
            Assert.True(screen.IndexOf("待领取") < screen.IndexOf("已领取"));
            Assert.Equal("#FF005AFF", phone.Run(() => LabelOf(PageTree.VisiblePage(), "已领取").TextColor.ToHex()));
        }

        [Fact]
        public void MarketJBShowsTheGoodsPage()
        {
            using var phone = ArticleTests.Started(2, "13804171234", "13804171234");
            string screen = phone.Do("open MarketJB 2 门票");
            Assert.Contains("MarketJB \"门票\"", screen);
            // The web view URL is pulled from the screen with a regex and fetched directly, to
            // check that the served page shows the 80 points needed.
            string url = Regex.Match(screen, @"web: (\S+MKDetailPages\?Id=2&UserId=2)").Groups[1].Value;
            Assert.Contains("所需积分 80", new HttpClient().GetStringAsync(url).Result);
        }

        [Fact]
        public void TabbedPage1ShowsTheWeatherAndItsTabs()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open TabbedPage1");
            Assert.Contains("晴 #LabTop1", screen);
            Assert.Contains("-3℃ #LabTop2", screen);
            // The bracket marks the selected tab among the two shown.
            Assert.Contains("tabs: [0 tab 1] 1 tab 1", screen);
        }

        [Fact]
        public void TheHybridWebViewsCallIsAnsweredWithHello()
        {
            using var phone = ArticleTests.Started();
            phone.Do("open HybridWebViewPage");
            // The web view's call with a name is answered by a native alert that greets that name.
            Assert.Contains("alert: Alert / Hello 小王 [OK]", phone.Do("web hybridWebView 小王"));
        }
    }
}
