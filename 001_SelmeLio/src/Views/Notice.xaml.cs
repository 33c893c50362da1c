/*
 * Shows a policy page in a web view chosen by the Func number, and returns to the previous page on
 * a back tap.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notice : ContentPage
    {
        
        public Notice(int Func)
        {
            InitializeComponent();
            // Func goes into the query string, so the server picks the document.
            webView.Source = $"https://www.newsmedia.example/melretro/Sys/First/AppPolicy?Func={Func.ToString()}&AppId=1";
            // Only 1 gives the user-agreement title; any other value gets the privacy-policy
            // title.
            this.Title = Func == 1 ? "用户协议" : "隐私政策";
        }
        void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            // Assumes the page was pushed onto a navigation stack.
            this.Navigation.PopAsync();
        }
    }
}
