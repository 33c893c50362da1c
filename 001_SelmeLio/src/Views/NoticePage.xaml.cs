/*
 * Shows a policy page in a web view, with the URL query and page title chosen by Func, and returns
 * to the previous page when the back control is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticePage : ContentPage
    {
        public NoticePage(int Func)
        {
            InitializeComponent();

            webView.Source = "https://www.newsportal.example/portal/Sys/First/AppPolicy?Func=" + Func + "&AppId=1";
            // Only Func 1 gives the user agreement title; any other value gives the privacy policy
            // title.
            this.Title = Func == 1 ? "用户协议" : "隐私政策";
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
