/*
 * Lets the user set a new password for the account whose id is passed to the page. Pressing Enter
 * in the entry and clicking the confirm button both run the same check: both fields must be 2 to
 * 20 characters long and equal, or an alert is shown and nothing is sent. A value that passes is
 * URL-escaped and sent with the id through RestService; a result Id of 1 returns to the navigation
 * root, and any other result shows its Appendix text.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using Xamarin.Essentials;

using SelmeLio.Models;
using SelmeLio.Services;
using SelmeLio;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPwd : ContentPage
    {
        /// <summary>
        /// Set once by the constructor and read only when building the request query.
        /// </summary>
        private int _id = 0;
        RestService restService = new RestService();

        public SetPwd(int Id)
        {
            _id = Id;
            InitializeComponent();
            // The label can only be set after InitializeComponent has created it.
            phn.Text = "登陆密码用于掌上资讯登录";
        }

        /// <summary>
        /// 回车,提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void phoneEntry_Completed(object sender, EventArgs e)
        {
            running();
        }

        /// <summary>
        /// 确认提交按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void qr_Clicked(object sender, EventArgs e)
        {
            running();
        }

        /// <summary>
        /// 确认提交
        /// </summary>
        private void running()
        {
            // A null Text becomes an empty string so the Length checks in chk cannot throw, and an
            // untouched field fails the length check.
            string ph = phoneEntry.Text == null ? "" : phoneEntry.Text;
            string pht = phoneEntry1.Text == null ? "" : phoneEntry1.Text;
            if (chk(ph, pht))
            {
                //调用密码修改接口
                popBackAsync(ph);
            }
        }

        /// <summary>
        /// 密码合法性验证
        /// </summary>
        /// <param name="ph"></param>
        /// <param name="pht"></param>
        /// <returns></returns>
        private bool chk(string ph, string pht)
        {
            bool chked = false;
            //密码长度校验
            if (ph.Length < 2 || ph.Length > 20)
            {
                DisplayAlert("", "密码是2-20位字符！", "确定");
                return chked;
            }
            else if (pht.Length < 2 || pht.Length > 20)
            {
                DisplayAlert("", "确认密码是2-20位字符！", "确定");
                return chked;
            }
            else if (ph != pht)
            {
                DisplayAlert("", "二次密码不匹配！", "确定");
                return chked;
            }
            else
            {
                chked = true;
                return chked;
            }
        }

        /// <summary>
        /// 界面返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemClicked(object sender, EventArgs e)
        {
            Navigation.PopToRootAsync();
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async Task popBackAsync(string ph)
        {
            // Escaping keeps characters such as & or = in the password from splitting the query,
            // so "a&b" is sent as "a%26b".
            string url = "https://news.example/app/Sys/First/RenewClientPwd?Id=" + _id.ToString() + "&Pwd=" + Uri.EscapeDataString(ph);
            InnerJson result = await restService.GetYZMAsync(url);
            // An Id of 1 means the service accepted the change.
            if (result.Id == 1)
            {
                await Navigation.PopToRootAsync();
            }
            else
            {
                await DisplayAlert("", result.Appendix, "确定");
            }
        }
    }
}
