/*
 * Collects a phone number and an optional referral value, then asks the server to send a
 * verification code. The submit button and the phone entry's Completed event both go through
 * running(). running() checks the phone length and the agreement checkbox, then calls
 * RequestYZMAsync. RequestYZMAsync builds the query URL, awaits RestService, and either shows the
 * server's message or opens YZMPage with the returned Id and Name.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;

using System.Net.Http;
using System.Net.Http.Headers;

using SelmeLio.Services;
using Xamarin.Essentials;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewUserReg : ContentPage
    {
        /// <summary>
        /// One RestService instance per page, used by RequestYZMAsync for the code request.
        /// </summary>
        RestService restService = new RestService();
        /// <summary>
        /// phoneNums must not be null, because its Length sets the cursor position; placing the
        /// cursor at the end lets further typing append.
        /// </summary>
        public NewUserReg(string phoneNums)
        {
            InitializeComponent();

            phoneEntry.Text = phoneNums;
            phoneEntry.CursorPosition = phoneNums.Length;
            phoneEntry.Focus();
        }

        private void xyb_Clicked(object sender, EventArgs e)
        {
            running();
        }
        private void phoneEntry_Completed(object sender, EventArgs e)
        {
            running();
        }
        private void phoneEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (phoneEntry.Text != null)
            {
                string phones = phoneEntry.Text;
            }
        }

        /// <summary>
        /// Null entry text becomes "" so chk can read Length. The length check runs before the
        /// agreement check, so a request is sent only when both pass.
        /// </summary>
        private void running()
        {
            string ph = phoneEntry.Text == null ? "" : phoneEntry.Text;
            string tgName = tgEntry.Text == null ? "" : tgEntry.Text;

            if (!chk(ph))
            {
                DisplayAlert("", "请填写11位手机号码！", "确定");
            }
            else
            {
                if (!chkright.IsChecked)
                {
                    DisplayAlert("提示", "同意平台的协议和政策才能登录/注册！", "确定");
                    return;
                }
                RequestYZMAsync(ph, tgName);
            }
        }



        private async Task RequestYZMAsync(string pht, string tg)
        {
            // Both query values are escaped so characters such as & cannot split the query string;
            // for example "a&b" becomes "a%26b".
            string url = "https://www.portal.example/app/Sys/First/YZMRequest?Phone=" + Uri.EscapeDataString(phoneEntry.Text.Trim()) + "&tg=" + Uri.EscapeDataString(tg)+"&Classic=1";
            var item = await restService.GetYZMAsync(url);

            // An Id of 0 means no code was issued, and Appendix holds the text shown to the user.
            if (item.Id == 0)
            {
                await DisplayAlert("", item.Appendix, "确定");
            }
            else
            {
                await Navigation.PushAsync(new YZMPage(pht, item.Id, item.Name,1));
            }
        }
        /// <summary>
        /// Only the length is tested, so any 11 characters pass, while "1380013800" (10 characters)
        /// fails.
        /// </summary>
        private bool chk(string pht)
        {
            bool r = false;
            if (pht.Length != 11)
            {
                DisplayAlert("", "请填写11位手机号码！", "确定");
            }
            else
            {
                r = true;
            }
            return r;
        }
        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }


        private void TapGestureRecognizerZH_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(1));
        }
        private void TapGestureRecognizerGS_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(2));
        }

        private async Task runningAsync(int i)
        {
            bool answer = await DisplayAlert("服务协议和隐私政策", "请您务必审慎阅读，充分理解“服务协议”和“隐私政策”各条款，包括但不限于：为了向您提供即时通讯、内容分享等服务，您可在“设置”中查看、变更、删除个人信息并管理您的授权、您可阅读《服务协议》和《隐私条款》了解详细信息。如您同意，请点击“同意”开始接受我们的服务。", "暂不使用", "同意");

            if (!answer)
            {
                await Navigation.PushAsync(new Notice(i));
            }

        }

    }


}
