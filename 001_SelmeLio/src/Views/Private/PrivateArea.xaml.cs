/*
 * A personal-area page that shows the installed version and adapts its header to the login state
 * held in the shared App.SysSetting. Each time the page appears, it lays out the header for a
 * logged-in or logged-out user and starts a background request for counts. That request may store
 * I5 in the settings, save it through SetSysTxt, and refresh labels. Logging out clears Id, sets
 * I5 and I8, and saves them the same way. Most taps and buttons push other pages, several only
 * when Id is nonzero.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Private;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateArea : ContentPage
    {
        /// <summary>
        /// Shared by the version check and the count request, so settings changed there are saved
        /// through the same SetSysTxt call.
        /// </summary>
        RestService restService = new RestService();
        string _version = "0";

        public PrivateArea()
        {
            InitializeComponent();
            // Kept in _version so ChkVerAsync can compare the installed version with the one the
            // server returns.
            _version = AppInfo.VersionString;
            ver1.Text = _version;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Regist());
        }

        private void TapGestureRecognizerUser_Tapped(object sender, EventArgs e)
        {
            // An Id of zero means nobody is logged in, and then the tap does nothing.
            if (App.SysSetting.Id != 0)
            {
                Navigation.PushAsync(new AppUserInfo());
            }
        }

        private void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Advices());
        }

        private void TapGestureRecognizer2_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BranchPage(59, "我要爆料"));
        }

        private void TapGestureRecognizerVer_Tapped(object sender, EventArgs e)
        {
            // The task is not awaited, so the handler returns at once and the alert appears when
            // the request finishes.
            ChkVerAsync();
        }

        private async Task ChkVerAsync()
        {
            string chkverurl = "https://www.newsportal.example/app/Sys/First/ChkVer?AppId=" + "1";
            InnerJson innerJson = await restService.GetYZMAsync(chkverurl);
            // Name is treated as the server's version only when Id is 1; any other Id shows the
            // Appendix text as the alert instead.
            if (innerJson.Id == 1)
            {
                // Both sides are trimmed so stray whitespace can't make equal versions differ;
                // otherwise it is exact string equality, so "1.2" and "1.2.0" count as different.
                if (_version.Trim() == innerJson.Name.Trim())
                {
                    await DisplayAlert("", "当前已是最新版！", "确定");
                }
                else
                {
                    await DisplayAlert("", "当前不是最新版，请升级为" + innerJson.Name.Trim() + "！", "确定");
                }
            }
            else
            {
                await DisplayAlert("", innerJson.Appendix, "确定");
            }
        }

        private void TapGestureRecognizer3_Tapped(object sender, EventArgs e)
        {
            AskAsync();
        }

        private async Task AskAsync()
        {
            // A two-button DisplayAlert returns true for the first button, so the first choice
            // opens Notice(1) and the second opens Notice(2).
            var answer = await DisplayAlert("", "您想看《用户政策》还是《隐私协议》？", "用户政策", "隐私协议");
            if (answer == true)
            {
                await Navigation.PushAsync(new Notice(1));
            }
            else
            {
                await Navigation.PushAsync(new Notice(2));
            }
        }

        private void TapGestureRecognizerSetting_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ClientSetting());
        }

        private void TapGestureRecognizer4_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AboutPage());
        }

        private void TapGestureRecognizer5_Tapped(object sender, EventArgs e)
        {
            if (App.SysSetting.Id == 0)
            {
                DisplayAlert("提示", "您还未登录！", "确定");
                return;
            }
            // Puts the header into the same logged-out layout as OnAppearing's Id == 0 branch,
            // except that the avatar source is left unchanged here.
            UseName.Text = "注册/登录";
            JBNums.Text = "积分：0 / 0";
            zxs.IsVisible = false;
            zx.IsVisible = false;
            fuser.HeightRequest = 255;

            // With Id at zero, every login check on this page treats the user as logged out;
            // SetSysTxt below saves these values.
            App.SysSetting.Id = 0;
            App.SysSetting.I5 = 0;
            App.SysSetting.I8 = 1;

            RestService restService = new RestService();
            restService.SetSysTxt();

            DisplayAlert("", "退出成功！", "确定");
        }


        protected override void OnAppearing()
        {
            // Not awaited: the request runs while the header below is laid out, and its label
            // updates arrive later.
            GetZNumsAsync();
            if (App.SysSetting.Id == 0)
            {
                tx.Source = "user1.png";
                UseName.Text = "注册/登录";
                JBNums.Text = "积分：0 / 0";
                zxs.IsVisible = false;
                zx.IsVisible = false;
                fuser.HeightRequest = 255;
                return;
            }
            // A null or empty S6 falls back to the bundled image; otherwise S6 is appended to the
            // server base as a relative path.
            tx.Source = App.SysSetting.S6 == "" || App.SysSetting.S6 == null ? "user1.png" : "https://www.newsportal.example/app/" + App.SysSetting.S6;
            UseName.Text = App.SysSetting.S1;
            JBNums.Text = "积分：" + App.SysSetting.I3.ToString() + " / " + App.SysSetting.I4.ToString();
            zxs.IsVisible = true;
            zx.IsVisible = true;
            // 290 instead of 255 leaves room for the zxs and zx rows that are visible only when
            // logged in.
            fuser.HeightRequest = 290;
        }

        /// <summary>
        /// A non-success status leaves every label untouched; an exception from the request or from
        /// parsing the JSON is caught and swallowed.
        /// </summary>
        async Task GetZNumsAsync()
        {
            // Act carries the current user Id, which is 0 when logged out; the date range is
            // fixed.
            string outrequestgeturl = "https://www.newsportal.example/app/Sys/First/OuterRequest?Nums=27&Dep=0&AppId=" + App.Func.ToString() + "&Act=" + App.SysSetting.Id.ToString() + "&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";
            List<OutJson> blogs = new List<OutJson>();
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(outrequestgeturl);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string jsonString = await httpResponseMessage.Content.ReadAsStringAsync();
                    blogs = JsonConvert.DeserializeObject<List<OutJson>>(jsonString);
                    // Only a reply with exactly one element is used; an empty or longer list
                    // changes nothing.
                    if (blogs.Count == 1)
                    {
                        // The count is stored and saved only for a logged-in user.
                        if (App.SysSetting.Id != 0)
                        {
                            App.SysSetting.I5 = blogs[0].I5;
                            restService.SetSysTxt();
                        }
                        // The I3 and I4 flags of zero gate the two total labels separately; the
                        // updates are posted to the main thread because the continuation may run
                        // elsewhere.
                        if (blogs[0].I3 == 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                z1.Text ="总注册： " + blogs[0].I1.ToString();
                            });
                        }
                        if (blogs[0].I4 == 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                z2.Text = "总阅读： " + blogs[0].I2.ToString();
                            });
                        }
                        // Both sides of the slash show App.SysSetting.I5: the value just stored
                        // when logged in, or the earlier I5 otherwise.
                        JBNums.Text = "积分：" + App.SysSetting.I5.ToString() + " / " + App.SysSetting.I5.ToString();
                    }
                }
            }
            catch
            {

            }

        }

        private void Button1_Clicked(object sender, EventArgs e)
        {
            // Button1 to Button3 share this login guard and differ only in the number they pass to
            // Func1.
            if (App.SysSetting.Id == 0)
            {
                DisplayAlert("", "您还未登录！", "确定");
                return;
            }
            Navigation.PushAsync(new Func1(2));
        }

        private void Button2_Clicked(object sender, EventArgs e)
        {
            if (App.SysSetting.Id == 0)
            {
                DisplayAlert("", "您还未登录！", "确定");
                return;
            }
            Navigation.PushAsync(new Func1(1));
        }

        private void Button3_Clicked(object sender, EventArgs e)
        {
            if (App.SysSetting.Id == 0)
            {
                DisplayAlert("", "您还未登录！", "确定");
                return;
            }
            Navigation.PushAsync(new Func1(5));
        }

        private void Button4_Clicked(object sender, EventArgs e)
        {
            // The reverse of the other guards: this opens zc only while logged out and does
            // nothing for a logged-in user.
            if (App.SysSetting.Id == 0)
            {
                Navigation.PushAsync(new zc());
            }
        }

        private void TapGestureRecognizerZH_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(1));
        }

        private void TapGestureRecognizerGS_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(2));
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Same behaviour as tapping the user area.
            if (App.SysSetting.Id != 0)
            {
                Navigation.PushAsync(new AppUserInfo());
            }
        }
    }
}
