/*
 * Shows a page whose heading is the given title and whose web view loads the given address, with
 * Android zoom controls on; tapping the back control leaves the page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Views;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BDBDetail : ContentPage
    {
        public BDBDetail(string title, string url)
        {
            InitializeComponent();
            topLab.Text = title;
            webView.Source = url;
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.SetEnableZoomControls(webView, true);
        }


        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            // PopAsync is not awaited, so the handler returns before the page is removed.
            Navigation.PopAsync();
        }
    }
}
