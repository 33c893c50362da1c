/*
 * View that loads App.NewspaperURL.S1 into its XAML-declared webView, with Android zoom controls
 * turned on and shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DBView : ContentView
    {
        public DBView()
        {
            InitializeComponent();
            

            // webView exists only once InitializeComponent has built the markup, so this must come
            // after it.
            webView.Source = App.NewspaperURL.S1;
            #region webview缩放
            //android支持缩放，显示缩放按钮
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.SetEnableZoomControls(webView, true);// support zoom 
            // These platform-specific settings take effect only on Android.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.SetDisplayZoomControls(webView, true);// show zoom control
            #endregion
        }
    }
}
