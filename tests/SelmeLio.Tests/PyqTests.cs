/*
 * Exercises the activity tab: the circle tiles, the post feed with paging and refresh, a single
 * circle, reading, liking, commenting on and sharing a post, the comments page, and publishing
 * with photos. Rows reads the OutJson items bound to a named list, and Named finds that list by a
 * depth-first search of the logical tree. Paging is checked by comparing Id lists across scroll
 * and refresh: no duplicates, the first page kept as a prefix, and the refresh returning to the
 * first page. Some tests start two phones, one anonymous and one logged in, to compare what each
 * sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Device;
using SelmeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

using static SelmeLio.Tests.ServerFixture;

namespace SelmeLio.Tests
{
    [Collection("app")]
    public class PyqTests
    {
        // The rows that a list of the visible page shows (the list may sit in a view with names of its own).
        static List<OutJson> Rows(Phone phone, string list)
        {
            // OfType<OutJson> drops bound items of other types. If no list has the name, Named
            // returns null and the ItemsSource access throws.
            return phone.Run(() => Named<ItemsView>(PageTree.VisiblePage(), list).ItemsSource.Cast<object>().OfType<OutJson>().ToList());
        }

        /// <summary>
        /// Depth-first search over LogicalChildren that returns the first element of type T whose
        /// StyleId equals the name, or null when none matches.
        /// </summary>
        static T Named<T>(Element element, string name) where T : Element
        {
            if (element is T found && element.StyleId == name)
            {
                return found;
            }
            return element.LogicalChildren.Select(e => Named<T>(e, name)).FirstOrDefault(e => e != null);
        }

        [Fact]
        public void TheTabShowsTheCirclesAndTheFeedNewestFirstAndPagesAtTheEnd()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("tab 活动秀");
            // Circles appear in order 冬日营口, 美食探店, 随手拍, with their images.
            Assert.Contains("活动圈 +", screen);
            Assert.True(screen.IndexOf("冬日营口") < screen.IndexOf("美食探店"));
            Assert.True(screen.IndexOf("美食探店") < screen.IndexOf("随手拍"));
            Assert.Contains("news.example/app/Upload/circle1.png", screen);
            Assert.True(screen.IndexOf("辽河边的雾凇太美了") < screen.IndexOf("西市区新开的海鲜面馆"));
            // Author phone numbers are shown masked, never in full.
            Assert.Contains("138****1234", screen);
            Assert.DoesNotContain("13804171234", screen);
            Assert.Contains("user1.png", screen);

            var first = Rows(phone, "samp2");
            // No first-page row has a nonzero D6.
            Assert.DoesNotContain(first, o => o.D6 != 0);
            phone.Do("scroll samp2");
            var more = Rows(phone, "samp2");
            Assert.True(more.Count > first.Count);
            // After the scroll the rows are unique by Id, and the first page stays as the
            // unchanged prefix.
            Assert.Equal(more.Count, more.Select(o => o.Id).Distinct().Count());
            Assert.Equal(first.Select(o => o.Id), more.Take(first.Count).Select(o => o.Id));
        }

        [Fact]
        public void TappingACircleTileOpensThatCircle()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 活动秀");
            // The tile around the avatar and the name.
            phone.Run(() =>
            {
                // ItemViews[1] is the second tile. Its single tap recogniser is fired directly on
                // the tile and not on a label inside it.
                var tile = (View)PageTree.VisiblePage().FindByName<CollectionView>("MenuSc").ItemViews[1];
                tile.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(tile);
            });
            phone.RunUntilIdle();
            Assert.Contains("美食探店 #mz", phone.Screen);
        }

        [Fact]
        public void ACircleListsItsPostsRefreshesAndOpensAPost()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 活动秀");
            // The circle page lists only that circle's posts, newest first. Without a login it
            // shows no #ShareF button.
            string screen = phone.Do("tap 冬日营口");
            Assert.Contains("冬日营口 #mz", screen);
            Assert.Contains("望儿山半价了", screen);
            Assert.DoesNotContain("西市区新开的海鲜面馆", screen);
            Assert.True(screen.IndexOf("辽河边的雾凇太美了") < screen.IndexOf("望儿山半价了"));
            Assert.DoesNotContain("#ShareF", screen);

            var first = Rows(phone, "samp2");
            Assert.DoesNotContain(first, o => o.D6 != 0);
            phone.Do("scroll sv1");
            var more = Rows(phone, "samp2");
            Assert.True(more.Count > first.Count);
            Assert.Equal(more.Count, more.Select(o => o.Id).Distinct().Count());
            phone.Do("refresh sampRF");
            // The refresh resets the list to exactly the first page's Ids.
            Assert.Equal(first.Select(o => o.Id), Rows(phone, "samp2").Select(o => o.Id));

            screen = phone.Do("tap 望儿山半价了");
            Assert.Contains("ZBNewsPages?Id=1004", screen);
            Assert.Contains("冬日营口 #Titl", screen);
        }

        [Fact]
        public void ReadingAPostLikesCommentsAndShares()
        {
            using (var phone = ArticleTests.Started(1, "海边的小王", "13812345678"))
            {
                phone.Do("tab 活动秀");
                string screen = phone.Do("tap 冰雪嘉年华的冰雕");
                Assert.Contains("ZBNewsPages?Id=1003", screen);
                // The post's web page is fetched directly, to check that its text is served.
                string page = new HttpClient().GetStringAsync(Regex.Match(screen, @"web: (\S+ZBNewsPages\S+)").Groups[1].Value).Result;
                Assert.Contains("冰雪嘉年华的冰雕已经开始做了", page);

                // DZ toggles: the first tap likes, the second undoes the like.
                Assert.Contains("点赞成功", phone.Do("tap DZ"));
                Assert.Contains("取消点赞", phone.Do("tap DZ"));
                phone.Do("type nc 周六带孩子去");
                Assert.Contains("评论成功", phone.Do("enter nc"));

                phone.Do("tap icon:f1e0");
                Assert.Contains("wechat: 微信好友: ", phone.Do("tap wx"));
                // QZone and Weibo get the post's whole link as one parameter.
                phone.Do("tap icon:f1e0");
                var qzone = HttpUtility.ParseQueryString(new Uri(Regex.Match(phone.Do("tap qqkj"), @"web: (\S+)").Groups[1].Value).Query);
                Assert.Contains("ZBNewsPages?Id=1003&UserId=0&cn=", qzone["url"]);
                phone.Do("back");
                phone.Do("tap icon:f1e0");
                var weibo = HttpUtility.ParseQueryString(new Uri(Regex.Match(phone.Do("tap wb"), @"web: (\S+)").Groups[1].Value).Query);
                Assert.Contains("ZBNewsPages?Id=1003&UserId=0&cn=", weibo["sourceUrl"]);
                phone.Do("back");

                // A post opened without network still opens its comments.
                phone.Do("back");
                // The post is opened with the network off, then the network is restored before the
                // comments are opened.
                phone.Do("network off");
                phone.Do("tap 冰雪嘉年华的冰雕");
                phone.Do("network on");
                Assert.Contains("评 #pl", phone.Do("tap comm"));
            }
            using (var phone = ArticleTests.Started())
            {
                phone.Do("tab 活动秀");
                // An anonymous phone shows no #lyBar on the post.
                Assert.DoesNotContain("#lyBar", phone.Do("tap 冰雪嘉年华的冰雕"));
            }
        }

        [Fact]
        public void TheCommentsPageListsApprovedCommentsAndTakesANewOne()
        {
            using var phone = ArticleTests.Started(4, "13940761111", "13940761111");
            phone.Do("tab 活动秀");
            phone.Do("tap 冰雪嘉年华的冰雕");
            string screen = phone.Do("tap comm");
            // Only the 2 approved comments are listed, matching the 2评 count. Phone numbers are
            // masked.
            Assert.Contains("list: 2 items", screen);
            Assert.Contains("2评 #pl", screen);
            Assert.True(screen.IndexOf("冰雕师傅辛苦了") < screen.IndexOf("周六一定去看"));
            Assert.Contains("138****1234", screen);
            Assert.DoesNotContain("13804171234", screen);

            phone.Do("type nc 冰雕真好看");
            // The new comment is queued for review instead of being listed.
            Assert.Contains("评论成功，等待审核！", phone.Do("enter nc"));
        }

        [Fact]
        public void PublishingAPostWithPhotosPutsItAtTheTopOfTheCircle()
        {
            using (var phone = ArticleTests.Started())
            {
                // Without a login the tab has no #ShareF button.
                Assert.DoesNotContain("#ShareF", phone.Do("tab 活动秀"));
            }
            using (var phone = ArticleTests.Started(3, "山里人家", "13700001111"))
            {
                phone.Do("tab 活动秀");
                phone.Do("tap 随手拍");
                string screen = phone.Do("tap icon:f040");
                Assert.Contains("话题", screen);

                phone.Do("type nr 好");
                // The one-character text 好 is refused, and the alert must be answered before
                // continuing.
                Assert.Contains("请填写内容！", phone.Do("tap 发布"));
                phone.Do("answer 确定");

                phone.Do("type nr 鲅鱼圈的海边日出");
                phone.Do("tap 选取图片");
                phone.Do("answer 相机拍照");
                // One photo is taken with the camera and one is picked from files, giving two
                // entries in sampUn.
                phone.Do("file " + Photo("sunrise.png"));
                phone.Do("tap 选取图片");
                phone.Do("answer 图片选择");
                phone.Do("file " + Photo("beach.png"));
                Assert.Equal(2, phone.Run(() => PageTree.VisiblePage().FindByName<CollectionView>("sampUn").ItemsSource.Cast<object>().Count()));

                Assert.Contains("更新成功！", phone.Do("tap 发布"));
                screen = phone.Do("answer 确定");
                Assert.Contains("随手拍 #mz", screen);
                var posts = Rows(phone, "samp2");
                // The new post is first in the circle, with the logged-in user's name as S9.
                Assert.Equal("鲅鱼圈的海边日出", posts[0].S1);
                Assert.Equal("山里人家", posts[0].S9);
            }
        }

        [Fact]
        public void ACancelledCameraShotAddsNoPhoto()
        {
            using var phone = ArticleTests.Started(3, "山里人家", "13700001111");
            phone.Do("tab 活动秀");
            phone.Do("tap icon:f040");
            phone.Do("type nr 取消了拍照也能发布");
            phone.Do("tap 选取图片");
            phone.Do("answer 相机拍照");
            // Going back out of the camera adds no photo, and publishing the text alone still
            // succeeds.
            Assert.Contains("list: 0 items #sampUn", phone.Do("back"));
            Assert.Contains("更新成功！", phone.Do("tap 发布"));
        }

        [Fact]
        public void AChannelListPagesRefreshesAndOpensAnArticle()
        {
            using var phone = ArticleTests.Started();
            // Opens the Branchs page with id 0 and title 全部.
            string screen = phone.Do("open Branchs 0 全部");
            Assert.Contains("Branchs \"全部\"", screen);
            var first = Rows(phone, "samp2");
            var top = Rows(phone, "samp").Select(o => o.Id).ToList();
            phone.Do("scroll sv1");
            var more = Rows(phone, "samp2");
            Assert.True(more.Count > first.Count);
            Assert.Equal(more.Count, more.Select(o => o.Id).Distinct().Count());
            // The header keeps the first page's top articles.
            Assert.Equal(top, Rows(phone, "samp").Select(o => o.Id));
            phone.Do("refresh sampRF");
            // The refresh resets the list to the first page's Ids.
            Assert.Equal(first.Select(o => o.Id), Rows(phone, "samp2").Select(o => o.Id));

            // A row opens NewsPage.
            Assert.Contains("page: AppShell > NewsPage", phone.Do("item samp2 0"));
        }
    }
}
