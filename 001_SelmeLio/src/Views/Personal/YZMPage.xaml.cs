/*
 * Checks a code typed on a phone-verification page against the expected code passed in by the
 * caller, then fetches settings for the given id. The constructor stores the id, expected code and
 * mode, and shows the masked phone number. Pressing Enter in the entry and tapping the confirm
 * button run the same length and equality checks before calling popBackAsync. That request's first
 * result replaces App.SysSetting, and then mode 1 opens SetPwd while any other mode returns to the
 * root page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YZMPage : ContentPage
    {
        int _id;
        string _yzm = "";
        /// <summary>
        /// A value of 1 leads to password setup after verification; any other value pops to the
        /// root page.
        /// </summary>
        int _ways;
public YZMPage(string phoneNums,int Id,string yzm,int ways)
		{
            _id = Id;
            _yzm = yzm;
            _ways = ways;
            InitializeComponent ();
            phn.Text = "验证码已发送至手机：+86 "+phoneNums;
        }
        private void phoneEntry_Completed(object sender, EventArgs e)
        {
            // A null entry becomes empty so that chk's Length check gets a string.
            string yzm = phoneEntry.Text == null ? "" : phoneEntry.Text;
            if (!chk(yzm))
            {
                DisplayAlert("", "请填写6位手机验证码！", "确定");
                return;
            }
            if (yzm != _yzm)
            {
                DisplayAlert("", "手机验证码不正确！", "确定");
                return;
            }
            popBackAsync();
        }
        RestService restService = new RestService();
        async Task popBackAsync()
        {
            // Act carries the stored id; the other query values are fixed.
            string reqUrl = "https://www.news-portal.example/app/Sys/First/OuterRequest?Nums=12&Dep=0&AppId=" + App.Func.ToString() + "&Act=" + _id.ToString() + "&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";
            List<OutJson> oJsonList = await restService.GetOutJsonAsync(reqUrl);
            // An Id of 0 in the first result leaves settings unchanged and keeps this page open.
            if(oJsonList[0].Id!=0)
            {
                App.SysSetting = oJsonList[0];
                restService.SetSysTxt();
                if (_ways == 1)
                {
                    await Navigation.PushAsync(new SetPwd(oJsonList[0].Id));
                }
                else
                {
                    await Navigation.PopToRootAsync();
                }

            }
    }
    private void qr_Clicked(object sender, EventArgs e)
        {
            string yzm = phoneEntry.Text == null ? "" : phoneEntry.Text;
            if (!chk(yzm))
            {
                DisplayAlert("", "请填写6位手机验证码！", "确定");
                return;
            }
            if (yzm != _yzm)
            {
                DisplayAlert("", "手机验证码不正确！", "确定");
                return;
            }
            popBackAsync();
        }

        bool chk(string pht)
        {
            bool yn = false;
            // Only the length is checked here, so "12ab34" passes and then goes to the equality
            // check.
            if (pht.Length==6)
            {
                yn = true;
            }
            return yn;
        }

        void TapGestureRecognizerBack_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
   
}
}
