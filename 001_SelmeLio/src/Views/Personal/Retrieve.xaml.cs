/*
 * Reads a phone number typed into this page, asks a remote endpoint for a verification code and,
 * on success, opens YZMPage. Pressing the button and completing the entry both run the same path:
 * a length check, then the request. A reply whose Id is 0 is shown as an alert with its Appendix
 * text instead of navigating.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
using SelmeLio.Views;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Retrieve : ContentPage
    {
        RestService restService =new RestService();
        private int _ways;
        /// <summary>
        /// phoneNums must not be null, because its Length is used to put the cursor after the
        /// prefilled number. When ways is 2 the title changes, and ways is otherwise only passed on
        /// to YZMPage.
        /// </summary>
        public Retrieve(string phoneNums,int ways)
        {
            InitializeComponent();
            if (ways == 2)
            {
                topl.Text = "短信登陆";
            }
            _ways = ways;
            phoneEntry.Text = phoneNums;
            phoneEntry.CursorPosition = phoneNums.Length;
            phoneEntry.Focus();

            
        }
        void xyb_Clicked(System.Object sender, System.EventArgs e)
        {
            running();
        }
        void phoneEntry_Completed(System.Object sender, System.EventArgs e)
        {
            running();
        }
        private bool chk(string pht)
        {
            bool a = false;
            // Only the length is checked, so any 11 characters pass.
            if (pht.Length == 11)
            {
                a = true;
            }
            else
            {
                DisplayAlert("", "请填写11位手机号码！", "确定");
            }

            return a;
        }
        private void running()
        {
            string pht = phoneEntry.Text == null ? "" : phoneEntry.Text;
            if (chk(pht))
            {
                RequestYZMAsync(pht);
            }
        }
        private async Task RequestYZMAsync(string pht)
        {

            // The checkbox state goes into the tg query parameter as 1 or 0.
            int isac = chkright.IsChecked == true ? 1 : 0;
            // The URL uses the trimmed entry text, while the length check ran on the untrimmed
            // text.
            String surl = "https://news.example/news/Sys/First/YZMRequest?Phone=" + phoneEntry.Text.Trim() + "&tg=" + isac + "&Classic=0";

            InnerJson innerJson = await restService.GetYZMAsync(surl);
            if (innerJson.Id == 0)
            {
                await DisplayAlert("", innerJson.Appendix, "确定");
            }
            else
            {

                await Navigation.PushAsync(new YZMPage(pht,innerJson.Id,innerJson.Name,_ways));
            }

        }

        void TapGestureRecognizerBack_Tapped(System.Object sender, System.EventArgs e)
        {
           
            Navigation.PopAsync();
        }
    }
}
