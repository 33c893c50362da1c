/*
 * Exercises login, registration, SMS codes, profile editing, personal lists, feedback, settings
 * and logout through Phone commands. Each test checks both the returned screen text and the
 * records the steps leave behind. Most tests start from ArticleTests.Started, either logged out or
 * already logged in as a given user id, name and phone number. Server-side effects are read
 * through ServerData and ServerUser, and phone-side ones through ReadSettings on the phone's
 * DataDir. NewsServerHost.LastSmsCode supplies the code the server sent, which EnterCode types in.
 * Tests that create accounts use a random phone number.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Device;
using NewsServer;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

using static SelmeLio.Tests.ServerFixture;

namespace SelmeLio.Tests
{
    [Collection("app")]
    public class UserTests
    {
        static JObject ServerUser(string phoneNumber)
        {
            // Finds the server user record whose S2 equals the phone number; FirstOrDefault gives
            // null when none matches.
            return ServerFixture.ServerData()["users"].Cast<JObject>().FirstOrDefault(u => (string)u["S2"] == phoneNumber);
        }

        // A new user of its own (the seed users are shown by other tests), registered through the server's calls: its Id.
        static int NewUser(string phoneNumber, string password)
        {
            // Makes three calls in order. The first requests an SMS code for the number. The
            // second calls OuterRequest with Act set to the Id from that reply; its first row
            // holds the new user's Id. The third sets that user's password. Each .Result or
            // .Wait() blocks until the reply arrives, so the calls never overlap.
            var http = new HttpClient();
            var sms = JObject.Parse(http.GetStringAsync("https://www.portal.example/app/Sys/First/YZMRequest?Phone=" + phoneNumber + "&tg=&Classic=1").Result);
            var user = JArray.Parse(http.GetStringAsync("https://www.news-portal.example/app/Sys/First/OuterRequest?Nums=12&Dep=0&AppId=1&Act=" + (int)sms["Id"] + "&Func=0&StartDate=2000-1-1&EndDate=2000-1-1").Result)[0];
            int id = (int)user["Id"];
            http.GetStringAsync("https://news.example/app/Sys/First/RenewClientPwd?Id=" + id + "&Pwd=" + password).Wait();
            return id;
        }

        // 我的 → zc, phone and password → 登录; the screen after it.
        static string LogIn(Phone phone, string phoneNumber, string password)
        {
            // These taps reach the login form from the 我的 tab. Tapping dlb submits, and the screen
            // after it is returned for the caller to check, whether the login worked or failed.
            phone.Do("tab 我的");
            phone.Do("tap UseName");
            phone.Do("type phoneEntry " + phoneNumber);
            phone.Do("type pwdEntry " + password);
            return phone.Do("tap dlb");
        }

        // The SMS code step: the code that the server texted, typed into YZMPage.
        static string EnterCode(Phone phone, string phoneNumber)
        {
            string code = NewsServerHost.LastSmsCode(phoneNumber);
            // The server's code must be exactly six digits before it is typed. On YZMPage the code
            // field is the one named phoneEntry.
            Assert.Matches(@"^\d{6}$", code);
            phone.Do("type phoneEntry " + code);
            return phone.Do("tap qr");
        }

        [Fact]
        public void MyTabShowsLoginWhenLoggedOutAndTheUserWhenLoggedIn()
        {
            using (var phone = ArticleTests.Started())
            {
                string screen = phone.Do("tab 我的");
                // Logged out, the tab offers 注册/登录 and shows both totals. Each of the three list
                // icons answers with the not-logged-in alert, which is dismissed before the next
                // tap.
                Assert.Contains("注册/登录 #UseName", screen);
                Assert.DoesNotContain("退出登录", screen);
                Assert.Matches(@"总注册： \d+ #z1", screen);
                Assert.Matches(@"总阅读： \d+ #z2", screen);
                Assert.Contains("您还未登录！", phone.Do("tap psc.png"));
                phone.Do("answer 确定");
                Assert.Contains("您还未登录！", phone.Do("tap pls.png"));
                phone.Do("answer 确定");
                Assert.Contains("您还未登录！", phone.Do("tap pdy.png"));
            }
            // Started with a user, the same tab shows that user's name, points, avatar image and
            // logout entry.
            using (var phone = ArticleTests.Started(1, "海边的小王", "13812345678"))
            {
                string screen = phone.Do("tab 我的");
                Assert.Contains("海边的小王 #UseName", screen);
                Assert.Contains("积分：120 / 120 #JBNums", screen);
                Assert.Contains("image: user1.png] #tx", screen);
                Assert.Contains("退出登录", screen);
            }
        }

        [Fact]
        public void LoggingInWithPhoneAndPassword()
        {
            using var phone = ArticleTests.Started();
            // The first two attempts fail with 登录失败 and leave the form open: a wrong password,
            // then the right one with the network off. The third attempt, online, goes through to
            // PrivateArea.
            Assert.Contains("登录失败！", LogIn(phone, "13812345678", "654321"));
            phone.Do("answer 确定");
            phone.Do("type pwdEntry 123456");
            phone.Do("network off");
            Assert.Contains("登录失败！", phone.Do("tap dlb"));
            phone.Do("answer 确定");
            phone.Do("network on");
            string screen = phone.Do("tap dlb");
            Assert.Contains("page: AppShell > PrivateArea", screen);
            Assert.Contains("海边的小王 #UseName", screen);
            Assert.Contains("退出登录", screen);

            // A successful login saves the user's Id and S1 into SysSetting and keeps I8.
            JObject saved = ServerFixture.ReadSettings(phone.DataDir);
            Assert.Equal(1, (int)saved["SysSetting"]["Id"]);
            Assert.Equal("海边的小王", (string)saved["SysSetting"]["S1"]);
            Assert.Equal(1, (int)saved["SysSetting"]["I8"]);
        }

        [Fact]
        public void RegisteringANewUserWithAnSmsCodeAndAPassword()
        {
            // "139" plus a number from Next(10000000, 99999999) (upper bound excluded) is always
            // an 11-digit phone number.
            string number = "139" + new Random().Next(10000000, 99999999);
            using (var phone = ArticleTests.Started())
            {
                phone.Do("tab 我的");
                phone.Do("tap UseName");
                phone.Do("tap zcb");
                phone.Do("type phoneEntry " + number);
                phone.Do("check chkright");
                string screen = phone.Do("tap xyb");
                Assert.Contains("page: AppShell > YZMPage", screen);
                Assert.Contains("验证码已发送至手机：+86 " + number, screen);

                string code = NewsServerHost.LastSmsCode(number);
                // Types a code that can't be the real one: "111111" when the real code is
                // "000000", otherwise "000000". A real code of 482915, for example, gives
                // "000000".
                phone.Do("type phoneEntry " + (code == "000000" ? "111111" : "000000"));
                Assert.Contains("手机验证码不正确！", phone.Do("tap qr"));
                phone.Do("answer 确定");

                screen = EnterCode(phone, number);
                Assert.Contains("page: AppShell > SetPwd", screen);
                // Right after the code is accepted, before any password is set, the account
                // already has a non-zero Id saved on the phone.
                Assert.NotEqual(0, (int)ServerFixture.ReadSettings(phone.DataDir)["SysSetting"]["Id"]);
                phone.Do("type phoneEntry newpass1");
                phone.Do("type phoneEntry1 newpass1");
                phone.Do("tap qr");
                // Answering the success alert lands on PrivateArea, where the new account shows
                // its number as the name.
                screen = phone.Do("answer 确定");
                Assert.Contains("page: AppShell > PrivateArea", screen);
                Assert.Contains(number + " #UseName", screen);
            }
            // After the first phone is gone, the server must hold the new password in S3, and a
            // fresh phone must log in with it.
            Assert.Equal("newpass1", (string)ServerUser(number)["S3"]);
            using (var phone = ArticleTests.Started())
            {
                Assert.Contains(number + " #UseName", LogIn(phone, number, "newpass1"));
            }
        }

        [Fact]
        public void SmsLoginAndPasswordReset()
        {
            using (var phone = ArticleTests.Started())
            {
                phone.Do("tab 我的");
                phone.Do("tap UseName");
                // Tapping 短信登录 retitles the form to 短信登陆 in #topl. Tapping dlb then sends a code
                // for the number and opens YZMPage.
                Assert.Contains("短信登陆 #topl", phone.Do("tap 短信登录"));
                phone.Do("type phoneEntry 13700001111");
                Assert.Contains("page: AppShell > YZMPage", phone.Do("tap dlb"));
                string screen = EnterCode(phone, "13700001111");
                Assert.Contains("page: AppShell > PrivateArea", screen);
                Assert.Contains("山里人家 #UseName", screen);
            }
            using (var phone = ArticleTests.Started())
            {
                phone.Do("tab 我的");
                phone.Do("tap UseName");
                Assert.Contains("找回密码 #topl", phone.Do("tap 找回密码"));
                // In password-reset mode the 主播账号 label must carry a style. LabelOf looks it up on
                // the visible page inside phone.Run.
                Assert.NotNull(phone.Run(() => LabelOf(PageTree.VisiblePage(), "主播账号").Style));
                phone.Do("type phoneEntry 13940761111");
                phone.Do("tap dlb");
                Assert.Contains("page: AppShell > SetPwd", EnterCode(phone, "13940761111"));
                phone.Do("type phoneEntry reset99");
                phone.Do("type phoneEntry1 reset99");
                phone.Do("tap qr");
                phone.Do("answer 确定");
            }
            using (var phone = ArticleTests.Started())
            {
                // A third phone shows the reset reached the server: a different password fails and
                // reset99 logs in.
                Assert.Contains("登录失败！", LogIn(phone, "13940761111", "654321"));
                phone.Do("answer 确定");
                phone.Do("type pwdEntry reset99");
                Assert.Contains("13940761111 #UseName", phone.Do("tap dlb"));
            }
        }

        [Fact]
        public void EditingTheProfileWithAnAvatar()
        {
            string number = "137" + new Random().Next(10000000, 99999999);
            int id = NewUser(number, "secret12");
            // The phone starts with the number as both name and phone, so the profile page must
            // show it.
            using var phone = ArticleTests.Started(id, number, number);
            phone.Do("tab 我的");
            string screen = phone.Do("tap tx");
            Assert.Contains("page: AppShell > AppUserInfo", screen);
            Assert.Contains(number, screen);
            phone.Do("network off");
            // An offline update fails with 更新失败 and leaves the form open for the retry online.
            Assert.Contains("更新失败！", phone.Do("tap 更新"));
            phone.Do("answer 确定");
            phone.Do("network on");

            phone.Do("type 请输入昵称 渤海湾的风");
            phone.Do("tap 头像");
            phone.Do("file " + Photo("me.png"));
            phone.Do("tap 更新");
            screen = phone.Do("answer 确定");
            Assert.Contains("page: AppShell > PrivateArea", screen);
            Assert.Contains("渤海湾的风 #UseName", screen);
            // The avatar path must match Upload/user/<id>_<digits>.<ext>. For id 57, a name like
            // Upload/user/57_123.png passes.
            Assert.Matches(@"image: \S*Upload/user/" + id + @"_\d+\.\w+\] #tx", screen);

            JObject user = ServerUser(number);
            Assert.Equal("渤海湾的风", (string)user["S1"]);
            Assert.StartsWith("Upload/user/" + id + "_", (string)user["S10"]);
            // The uploaded file must exist under the server's folder at the S10 path. The new
            // nickname must reach both the server record and the phone's saved S1.
            Assert.True(File.Exists(Path.Combine(ServerFixture.ServerDir, (string)user["S10"])));
            Assert.Equal("渤海湾的风", (string)ServerFixture.ReadSettings(phone.DataDir)["SysSetting"]["S1"]);

            phone.Do("network off");
            Assert.Contains("加载失败！", phone.Do("tap tx"));
        }

        [Fact]
        public void FavouritesHistoryAndCommentsListOpenAndClear()
        {
            using var phone = ArticleTests.Started(1, "海边的小王", "13812345678");
            phone.Do("tab 我的");
            string screen = phone.Do("tap psc.png");
            Assert.Contains("收藏 #topLab", screen);
            // The item count is read from the list line on screen. Clearing one item through the
            // 清除 context menu can then be checked as count - 1: 5 items before means 4 after.
            int count = int.Parse(Regex.Match(screen, @"list: (\d+) items #samp2").Groups[1].Value);
            Assert.True(count > 0);
            Assert.Contains("辽河老街冰雪嘉年华本周六开幕", screen);
            phone.Do("scroll samp2");

            Assert.Contains("page: AppShell > NewsDetail", phone.Do("item samp2 0"));
            phone.Do("back");
            screen = phone.Do("menu samp2 0 清除");
            Assert.Contains("list: " + (count - 1) + " items #samp2", screen);
            phone.Do("back");

            Assert.Contains("历史 #topLab", phone.Do("tap pls.png"));
            phone.Do("back");
            Assert.Contains("评价 #topLab", phone.Do("tap pdy.png"));
        }

        [Fact]
        public void SendingFeedbackWithImages()
        {
            using var phone = ArticleTests.Started(1, "海边的小王", "13812345678");
            phone.Do("tab 我的");
            phone.Do("tap 建议反馈");
            phone.Do("type nc 12345");
            phone.Do("type nr 反馈内容");
            // A contact of 12345 has five digits and fails the seven-or-more-digit rule.
            Assert.Contains("请填写联系方式,格式7位以上数字！", phone.Do("tap 发布"));
            phone.Do("answer 确定");
            phone.Do("type nc 13812345678");
            phone.Do("type nr 希望增加夜间模式");
            phone.Do("tap 选取图片");
            phone.Do("answer 图片选择");
            // Choosing 图片选择 in the prompt and then supplying a file adds one image to sampUn.
            Assert.Contains("list: 1 items #sampUn", phone.Do("file " + Photo("a.png")));
            phone.Do("tap 发布");
            Assert.Contains("提交成功，感谢您的反馈！我们研究后一定改进！", phone.Screen);

            // The newest advice record on the server holds the valid contact, the text and exactly
            // one image.
            JObject advice = ServerFixture.ServerData()["advices"].Cast<JObject>().Last();
            Assert.Equal("13812345678", (string)advice["Contact"]);
            Assert.Equal("希望增加夜间模式", (string)advice["Txt"]);
            Assert.Single(advice["Images"]);
        }

        [Fact]
        public void AgreementPrivacyAboutAndHelpPages()
        {
            using var phone = ArticleTests.Started();
            phone.Do("tab 我的");
            // 用户隐私 asks which document to show. Each answer opens AppPolicy with its own Func
            // value, 1 or 2.
            Assert.Contains("您想看《用户政策》还是《隐私协议》？", phone.Do("tap 用户隐私"));
            Assert.Contains("AppPolicy?Func=1", phone.Do("answer 用户政策"));
            phone.Do("back");
            phone.Do("tap 用户隐私");
            Assert.Contains("AppPolicy?Func=2", phone.Do("answer 隐私协议"));
            phone.Do("back");
            string screen = phone.Do("tap 关于我们");
            Assert.Contains("掌上新营口 #topLab", screen);
            Assert.Contains("AboutUs", screen);
            phone.Do("back");
            Assert.Contains("AppPolicy?Func=1", phone.Do("open NoticePage 1"));
            phone.Do("back");
            Assert.Contains("AppFreQuestion", phone.Do("open AppFreQuestion"));
        }

        static string ThemeOf(Phone phone)
        {
            // Joins the type names of the merged resource dictionaries with commas, so a theme is
            // identified by its class name, such as MediumDTheme.
            return phone.Run(() => string.Join(",", Application.Current.Resources.MergedDictionaries.Select(d => d.GetType().Name)));
        }

        [Fact]
        public void FontSizeSettingAppliesAndIsKeptForTheNextStart()
        {
            string dataDir;
            using (var phone = ArticleTests.Started())
            {
                dataDir = phone.DataDir;
                phone.Do("tab 我的");
                phone.Do("tap 设置");
                // Picking index 2 in zhp and saving with dlb applies MediumDTheme at once and
                // saves I2 = 2. A new Phone on the same folder must load the same theme.
                phone.Do("pick zhp 2");
                Assert.Contains("更新成功！", phone.Do("tap dlb"));
                Assert.Contains("MediumDTheme", ThemeOf(phone));
                Assert.Equal(2, (int)ServerFixture.ReadSettings(dataDir)["SysSetting"]["I2"]);
            }
            using (var phone = new Phone(dataDir))
            {
                phone.Start();
                Assert.Contains("MediumDTheme", ThemeOf(phone));
            }
        }

        [Fact]
        public void VersionCheckComparesWithTheServer()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("tab 我的");
            // The text just before #ver1 is the shown version. It must equal the app version
            // reported by Xamarin.Essentials.
            string version = Regex.Match(screen, @"(\S+) #ver1").Groups[1].Value;
            Assert.Equal(Xamarin.Essentials.AppInfo.VersionString, version);
            Assert.Contains("当前已是最新版！", phone.Do("tap 版本检测"));
        }

        [Fact]
        public void LoggingOut()
        {
            using var phone = ArticleTests.Started(1, "海边的小王", "13812345678");
            phone.Do("tab 我的");
            Assert.Contains("退出成功！", phone.Do("tap 退出登录"));
            string screen = phone.Do("answer 确定");
            Assert.Contains("注册/登录 #UseName", screen);
            Assert.DoesNotContain("退出登录", screen);
            // Logging out saves SysSetting.Id as 0 and brings back the logged-out tab.
            Assert.Equal(0, (int)ServerFixture.ReadSettings(phone.DataDir)["SysSetting"]["Id"]);
        }

        [Fact]
        public void ScreensThatNoScreenOpens()
        {
            using var phone = ArticleTests.Started();
            string screen = phone.Do("open Regist");
            Assert.Contains("page: AppShell > Regist", screen);
            phone.Do("type usn 13812345678");
            phone.Do("check chk");
            Assert.Contains("请填写验证码！", phone.Do("tap bt"));
            phone.Do("answer 确定");
            // Each tap on ti switches Regist between its two input modes. The bt taps that follow
            // hit the missing-code, missing-password and wrong-code alerts in turn. Finally 123456
            // in pwd gets past Regist and saves user Id 1.
            Assert.Contains("[转到短信登录注册] #ti", phone.Do("tap ti"));
            Assert.Contains("请填写密码", phone.Do("tap bt"));
            phone.Do("answer 确定");
            phone.Do("tap ti");
            phone.Do("type pwd");
            Assert.Contains("验证码错误！", phone.Do("tap bt"));
            phone.Do("answer 确定");
            phone.Do("tap ti");
            phone.Do("type pwd 123456");
            Assert.DoesNotContain("page: AppShell > Regist", phone.Do("tap bt"));
            Assert.Equal(1, (int)ServerFixture.ReadSettings(phone.DataDir)["SysSetting"]["Id"]);

            screen = phone.Do("open LoginPage 登录");
            Assert.Contains("page: AppShell > LoginPage", screen);
            Assert.Contains("page: AppShell > zc", phone.Do("tap Login"));
            phone.Do("back");
            Assert.Contains("page: AppShell > MePage", phone.Do("open MePage"));
            phone.Do("back");
            Assert.Contains("page: AppShell > MeLoginPage", phone.Do("open MeLoginPage"));
        }
    }
}
