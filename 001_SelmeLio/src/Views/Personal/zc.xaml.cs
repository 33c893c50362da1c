/*
 * Login page code-behind that checks the password length, then sends the phone and password as
 * escaped query parameters in a GET request and reads a JSON list reply. If the first entry has a
 * nonzero Id, it sets I8 to 1, stores the entry in App.SysSetting, calls restService.SetSysTxt and
 * pops the page. Otherwise it shows a failure alert. Other taps push NewUserReg or Retrieve pages
 * seeded with the typed phone (an empty string when nothing is typed), or pop back.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class zc : ContentPage
    {
        private RestService restService = new RestService();

        public zc()
        {
            InitializeComponent();
        }

        private void dlb_Clicked(object sender, EventArgs e)
        {
            running();
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void zcb_Clicked(object sender, EventArgs e)
        {
            string phone = phoneEntry.Text == null ? "" : phoneEntry.Text;
            Navigation.PushAsync(new NewUserReg(phone));
        }

        private void phoneEntry_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the phone field moves to the password field. Completing the
            // password field then starts the same login path as the button.
            pwdEntry.Focus();
        }

        private void pwdEntry_Completed(object sender, EventArgs e)
        {
            running();
        }

        private void running()
        {
            // A request is only sent once chk accepts the password length.
            if (chk())
            {
                LoginAsync();
            }
        }

        private async Task LoginAsync()
        {
            string phone = phoneEntry.Text == null ? "" : phoneEntry.Text;
            string pwd = pwdEntry.Text == null ? "" : pwdEntry.Text;
            // Escaping stops characters such as '&' or '=' in the phone or password from splitting
            // or adding query parameters.
            string url = "https://news.example/app/Sys/First/RunLogin?usn=" + Uri.EscapeDataString(phone) + "&pwd=" + Uri.EscapeDataString(pwd);
            List<OutJson> result = null;
            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<List<OutJson>>(await response.Content.ReadAsStringAsync());
                    // A null or empty list throws here, and the catch turns that into the same
                    // failure alert. An Id of 0 also falls through to that alert.
                    if (result[0].Id != 0)
                    {
                        // I8 is set before the entry is stored, so App.SysSetting and the
                        // following SetSysTxt call see it.
                        result[0].I8 = 1;
                        App.SysSetting = result[0];
                        restService.SetSysTxt();
                        await Navigation.PopAsync();
                        return;
                    }
                }
                await DisplayAlert("", "登录失败！", "确定");
            }
            catch
            {
                await DisplayAlert("", "登录失败！", "确定");
            }
        }

        private bool chk()
        {
            bool ok = false;
            string pwd = pwdEntry.Text == null ? "" : pwdEntry.Text;
            // Both bounds are inclusive, so 6 and 20 characters pass while 5 or 21 fail. Null text
            // counts as empty and fails.
            if (pwd.Length < 6 || pwd.Length > 20)
            {
                DisplayAlert("", "密码是6-20位字符！", "确定");
            }
            else
            {
                ok = true;
            }
            return ok;
        }

        private void TapGestureRecognizerZH_Tapped(object sender, EventArgs e)
        {
            string phone = phoneEntry.Text == null ? "" : phoneEntry.Text;
            Navigation.PushAsync(new Retrieve(phone, 1));
        }

        private void TapGestureRecognizerGS_Tapped(object sender, EventArgs e)
        {
            DisplayAlert("", "请联系电话400-000000！", "确定");
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            string phone = phoneEntry.Text == null ? "" : phoneEntry.Text;
            // This opens the same Retrieve page as the ZH tap, differing only in the second
            // argument, 2 instead of 1.
            Navigation.PushAsync(new Retrieve(phone, 2));
        }
    }
}
