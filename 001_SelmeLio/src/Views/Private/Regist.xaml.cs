/*
 * A page that signs a user in either by password or by an SMS code. Field stat selects the mode:
 * true means SMS mode, and OnItemClicked flips it and swaps the labels. In SMS mode,
 * RequestYZMAsync asks the server for a code and stores the expected value, the id and the loginb
 * flag. OnButtonClicked then checks the typed code against the stored one, and popBackAsync posts
 * the outer request and saves the returned Id and S1. In password mode, RunLoginAsync sends the
 * phone number and password to the login endpoint instead.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SelmeLio.Services;
using SelmeLio.Models;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Regist : ContentPage
    {
        private RestService restService = new RestService();
        /// <summary>
        /// Id returned by the code request; popBackAsync sends it as the Act parameter.
        /// </summary>
        int _id = 0;
        /// <summary>
        /// Expected SMS code from the server; while empty, every SMS-mode submission is rejected,
        /// so a code must be requested first.
        /// </summary>
        string pwdstr = "";
        bool stat = true;
        /// <summary>
        /// False when the code response says the number is already registered; popBackAsync sends
        /// it as Dep, 1 for true and 0 for false.
        /// </summary>
        bool loginb = true;
        public Regist()
        {
            InitializeComponent();
        }

        void OnItemClicked(object sender, EventArgs e)
        {
            // Branches on the mode before this click: SMS mode switches to the password layout and
            // hides f1 and tg, the other branch restores them.
            if (stat)
            {
                ti.Text = "转到短信登录注册";
                t1.Text = "登录";
                pwd.Placeholder = "输入密码";
                f1.IsVisible = false;
                tg.IsVisible = false;
                bt.Text = "登录";
            }
            else
            {
                ti.Text = "转到密码登录";
                t1.Text = "短信登录注册";
                pwd.Placeholder= "输入密码/验证码";
                f1.IsVisible = true;
                tg.IsVisible=true;
                bt.Text = "登录 / 注册";
            }
            stat = !stat;
        }

        void ButtonYH_Clicked(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(1));
        }

        void ButtonZC_Clicked(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(2));
        }
        void ButtonYZM_Clicked(Object sender, EventArgs e)
        {
            if (usn.Text == null)
            {
                DisplayAlert("提示", "请填写手机号码！", "确定");
                return;
            }
            // The length is checked after trimming, so " 13800000000 " with spaces passes as 11
            // digits.
            if (usn.Text.Trim().Length != 11)
            {
                DisplayAlert("提示", "手机号码为11位！", "确定");
                return;
            }
            // Not awaited, so request failures and alerts happen after this handler returns.
            RequestYZMAsync();
        }

        void OnButtonClicked(object sender, EventArgs e)
        {
            string strVal = "请填写密码";
            if (stat)
                strVal = "请填写验证码！";
            if (usn.Text == null)
            {
                DisplayAlert("提示", "请填写手机号码！", "确定");
                return;
            }
            if (pwd.Text == null)
            {
                DisplayAlert("提示", strVal, "确定");
                return;
            }
            if (!chk.IsChecked)
            {
                DisplayAlert("提示", "同意平台的协议和政策才能登录/注册！", "确定");
                return;
            }
            // Password mode is checked by the server rather than locally.
            if (!stat)
            {
                RunLoginAsync();
                return;
            }
            // SMS mode compares the trimmed input locally with the code kept from RequestYZMAsync.
            if (pwdstr != "" && pwd.Text.Trim()==pwdstr)
            {
                restService.SetSysTxt();
                DisplayAlert("提示", "验证成功！", "确定");
                popBackAsync();
            }
            else
                DisplayAlert("提示", "验证码错误！", "确定");
        }
        private async Task RunLoginAsync()
        {
            string url = "https://www.newsportal.example/app/Sys/First/RunLogin?usn=" + Uri.EscapeDataString(usn.Text) + "&pwd=" + Uri.EscapeDataString(pwd.Text);
            List<OutJson> o1s = await restService.GetOutJsonAsync(url);
            // Only the first result is read; an Id of 0 counts as a failed login.
            if (o1s[0].Id != 0)
            {
                App.SysSetting.Id = o1s[0].Id;
                App.SysSetting.S1 = o1s[0].S1;
                restService.SetSysTxt();
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("提示", "登录失败！", "确定");
            }
        }

        private async Task RequestYZMAsync()
        {
            string url = "https://www.newsportal.example/app/Sys/First/YZMRequest?Phone=" + Uri.EscapeDataString(usn.Text.Trim());
            InnerJson iJson = await restService.GetYZMAsync(url);
            if(iJson.Id==0)
            {
                await DisplayAlert("提示", iJson.Appendix, "确定");
            }
            else
            {
                _id = iJson.Id;
                pwdstr=iJson.Name;
                // IndexOf returns -1 when the marker text is absent, which makes loginb true.
                loginb = iJson.Appendix.IndexOf("已注册") ==-1;
                await DisplayAlert("提示", "验证码已发送！", "确定");
            }
        }
        private async Task popBackAsync()
        {
            // Defaults tg to "0" because Uri.EscapeDataString throws on null.
            if (tg.Text == null)
                tg.Text = "0";
            string url = "https://www.newsportal.example/app/Sys/First/OuterRequest?Nums=12&Dep=" + (loginb?"1":"0") + "&AppId=" + App.Func.ToString()+"&Act=" + _id.ToString()
                + "&Func=" + Uri.EscapeDataString(tg.Text)+"&StartDate=2000-1-1&EndDate=2000-1-1";
            List<OutJson> o1s = await restService.GetOutJsonAsync(url);
            if (o1s[0].Id != 0)
            {
                App.SysSetting.S1 = o1s[0].S1;
                App.SysSetting.Id = o1s[0].Id;
                restService.SetSysTxt();
                await Navigation.PopAsync();
            }
        }
    }
}
