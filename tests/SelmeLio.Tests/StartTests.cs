/*
 * Starts the app through a Phone on a prepared data folder, sends it commands and checks the
 * screen text each command returns, along with the settings JSON the app saves in that folder. An
 * empty folder from NewFolder gives a first run. WriteSettings fills a folder from JSON built with
 * Later and Channel. ReadSettings and Chosen read the saved result back, and AssertTabBar is the
 * shared end check for each start path.
 */
using System.Linq;
using Device;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace SelmeLio.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection("app")]
    public class StartTests
    {
        static readonly string[] Tabs = { "首页", "直播", "本地宝", "活动秀", "我的" };

        /// <summary>
        /// Builds settings for a run after the first: SysSetting.I8 = 1 is the value the first-run
        /// test sees saved after consent. Keys already in the given object stay, so Later(new
        /// JObject { ["I1"] = 0 }) yields { SysSetting: { I1: 0, I8: 1 } }. That object is changed
        /// in place.
        /// </summary>
        static JObject Later(JObject sysSetting = null)
        {
            sysSetting ??= new JObject();
            sysSetting["I8"] = 1;
            return new JObject { ["SysSetting"] = sysSetting };
        }

        /// <summary>
        /// The main screen is recognised by AppShell as the page plus all five tab labels, checked
        /// by presence only.
        /// </summary>
        static void AssertTabBar(string screen)
        {
            Assert.Contains("page: AppShell", screen);
            foreach (string tab in Tabs)
            {
                Assert.Contains(tab, screen);
            }
        }

        [Fact]
        public void FirstRunShowsTheGuideThenTheConsentThenTheTabBar()
        {
            string data = ServerFixture.NewFolder();
            using var phone = new Phone(data);
            string screen = phone.Start();
            Assert.Contains("newsapp/Upload/guide1.jpg", screen);
            Assert.Contains("newsapp/Upload/guide3.jpg", screen);
            // The skip button bt stays hidden on the guide until item 2 of samp is selected.
            Assert.Contains("#bt (hidden)", screen);

            screen = phone.Do("item samp 2");
            Assert.DoesNotContain("#bt (hidden)", screen);
            Assert.Contains("[跳过] #bt", screen);

            screen = phone.Do("tap bt");
            Assert.Contains("AlertNotice", screen);
            Assert.Contains("掌上新营口", screen);

            screen = phone.Do("tap 《隐私政策》");
            Assert.Contains("AppPolicy?Func=2", screen);
            phone.Do("back");

            screen = phone.Do("tap 同意并继续");
            AssertTabBar(screen);
            // Agreeing saves SysSetting.I8 = 1, the value Later copies for the later-run tests.
            Assert.Equal(1, (int)ServerFixture.ReadSettings(data)["SysSetting"]["I8"]);
        }

        [Fact]
        public void LaterRunCountsTheLaunchAdDownThenShowsTheTabBar()
        {
            using var phone = new Phone(ServerFixture.WriteSettings(Later()));
            string screen = phone.Start();
            Assert.Contains("portal/Upload/launch1.jpg", screen);
            // The regex accepts any countdown from 1 to 5, so the check holds whenever the screen
            // was taken. Waiting 6 seconds then outlasts even a count of 5.
            Assert.Matches("跳过 [1-5] 秒", screen);

            screen = phone.Do("wait 6");
            AssertTabBar(screen);
        }

        [Fact]
        public void SkippingTheLaunchAdMakesTheMainScreenOnce()
        {
            using var phone = new Phone(ServerFixture.WriteSettings(Later()));
            phone.Start();
            AssertTabBar(phone.Do("tap bt"));
            Page shell = phone.Run(() => Application.Current.MainPage);

            phone.Do("wait 6");
            // Assert.Same compares references. If the countdown's end built a second main page,
            // MainPage would be another object even with an identical screen.
            Assert.Same(shell, phone.Run(() => Application.Current.MainPage));
        }

        static double SmallLabelSize(Phone phone)
        {
            return phone.Run(() =>
            {
                var style = (Style)Application.Current.Resources["SmallLabelStyle"];
                return (double)style.Setters.Single(s => s.Property.PropertyName == "FontSize").Value;
            });
        }

        [Fact]
        public void TheSavedFontFaceAndSizeChooseTheTheme()
        {
            // Each combination of SysSetting.I1 and I2 runs on its own phone and folder, so the
            // first theme can't carry over. I1 = 0 with I2 = 2 expects size 18; I1 = 5 with I2 = 0
            // expects 16.
            using (var phone = new Phone(ServerFixture.WriteSettings(Later(new JObject { ["I1"] = 0, ["I2"] = 2 }))))
            {
                phone.Start();
                Assert.Equal(18, SmallLabelSize(phone));
            }
            using (var phone = new Phone(ServerFixture.WriteSettings(Later(new JObject { ["I1"] = 5, ["I2"] = 0 }))))
            {
                phone.Start();
                Assert.Equal(16, SmallLabelSize(phone));
            }
        }

        [Fact]
        public void TheServerSkinReachesTheStatusBarAndTheTabBar()
        {
            using var phone = new Phone(ServerFixture.WriteSettings(Later()));
            string screen = phone.Start();
            // One server colour reaches three places: the status bar in ARGB with alpha FF, the
            // tab foreground resource, and the saved SysSColors.S2.
            Assert.Contains("status bar: #FFD81E06, light icons", screen);
            Assert.Equal(Color.FromHex("#D81E06"), phone.Run(() => (Color)Application.Current.Resources["TabBarForegroundColor"]));
            Assert.Equal(Color.FromHex("#868686"), phone.Run(() => (Color)Application.Current.Resources["TabBarUnselectedColor"]));
            Assert.Equal("#D81E06", (string)ServerFixture.ReadSettings(phone.DataDir)["SysSColors"]["S2"]);
        }

        /// <summary>
        /// LabNew3 holds the parent id. "0" marks a top channel, so 21 and 22, with parent "2", are
        /// sub-channels.
        /// </summary>
        static JObject Channel(int id, string name, string parent = "0")
        {
            return new JObject { ["Id"] = id, ["Name"] = name, ["LabNew3"] = parent };
        }

        static int[] Chosen(string data)
        {
            return ServerFixture.ReadSettings(data)["FuncChk"].Select(c => (int)c["Id"]).ToArray();
        }

        [Fact]
        public void ANewServerChannelResetsTheChosenChannelsToAllTopChannels()
        {
            // The stored list lacks the server's channel 18 (视频).
            JObject settings = Later();
            settings["FuncList"] = new JArray(Channel(1, "要闻"), Channel(2, "本地"), Channel(16, "民生"), Channel(17, "文旅"), Channel(21, "鲅鱼圈", "2"), Channel(22, "站前区", "2"));
            settings["FuncChk"] = new JArray(Channel(16, "民生"), Channel(1, "要闻"));
            string data = ServerFixture.WriteSettings(settings);
            using (var phone = new Phone(data))
            {
                phone.Start();
            }
            // Expected: every top channel in server order, with sub-channels 21 and 22 left out.
            // The stored order of 16 before 1 is not kept.
            Assert.Equal(new[] { 1, 2, 16, 17, 18, 47, 53, 75 }, Chosen(data));
        }

        [Fact]
        public void KnownServerChannelsKeepTheChosenOrderLoseDroppedAndGainAdded()
        {
            // The stored list has every server channel plus 9, which the server dropped; 2, 17, 18, 47, 53 and 75 were never chosen.
            JObject settings = Later();
            settings["FuncList"] = new JArray(Channel(1, "要闻"), Channel(2, "本地"), Channel(16, "民生"), Channel(17, "文旅"), Channel(18, "视频"), Channel(9, "旧栏目"), Channel(47, "爆料"), Channel(53, "直播"), Channel(75, "数字报"), Channel(21, "鲅鱼圈", "2"), Channel(22, "站前区", "2"));
            settings["FuncChk"] = new JArray(Channel(16, "民生"), Channel(9, "旧栏目"), Channel(1, "要闻"));
            string data = ServerFixture.WriteSettings(settings);
            using (var phone = new Phone(data))
            {
                phone.Start();
            }
            // Trace: the choice 16, 9, 1 keeps 16 then 1 and drops 9, which the server no longer
            // lists. It then appends the unchosen server channels 2, 17, 18, 47, 53, 75 in server
            // order.
            Assert.Equal(new[] { 16, 1, 2, 17, 18, 47, 53, 75 }, Chosen(data));
            // A second start on the same folder must leave the list unchanged.
            using (var phone = new Phone(data))
            {
                phone.Start();
            }
            Assert.Equal(new[] { 16, 1, 2, 17, 18, 47, 53, 75 }, Chosen(data));
        }

        [Fact]
        public void WithoutNetworkTheRetryContinuesTheStartOnceTheNetworkIsBack()
        {
            using var phone = new Phone(ServerFixture.NewFolder(), offline: true);
            string screen = phone.Start();
            Assert.Contains("NoInternet", screen);
            // Retry while still offline must stay on NoInternet. After network on, retry resumes
            // the first-run start at the guide page.
            Assert.Contains("NoInternet", phone.Do("tap retry"));

            phone.Do("network on");
            screen = phone.Do("tap retry");
            Assert.Contains("FirstPage", screen);
            Assert.Contains("newsapp/Upload/guide1.jpg", screen);
        }

        [Fact]
        public void WithoutNetworkTheGuideAndTheLaunchAdSaySoAndGoOn()
        {
            // The phone starts online. The network then goes off before the guide (FirstPage) and
            // the launch ad (FirstPage1) are opened directly.
            using var phone = new Phone(ServerFixture.NewFolder());
            phone.Start();
            phone.Do("network off");
            Assert.Contains("加载失败！", phone.Do("open FirstPage"));
            // Dismissing the failure alert moves on in each case: from the guide to the consent
            // notice, and from the launch ad to the main screen.
            Assert.Contains("AlertNotice", phone.Do("answer 确定"));
            Assert.Contains("加载失败！", phone.Do("open FirstPage1"));
            AssertTabBar(phone.Do("answer 确定"));
        }
    }
}
