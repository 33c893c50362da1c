/*
 * Plays the live stream by loading App.VideoUrl into the web view, and offers a share bar that is
 * hidden on each appearance and opened or closed by taps. The two WeChat buttons build an
 * InnerJsonShare payload with a downloaded cover thumbnail and send it over MessagingCenter for a
 * subscriber to handle. Qzone and Weibo sharing open a built share URL in PageShare, and QQ
 * sharing goes through RestService.ShareUri.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Services;
using SelmeLio.ViewModels;
using SelmeLio.Models;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page1 : ContentPage
    {
        /// <summary>
        /// Holds the bool from the Registered reply as text ("True"/"False").
        /// </summary>
        private string wxre = "";
        public Page1()
        {
            InitializeComponent();
            webView.Source = App.VideoUrl;
        }

        protected override void OnAppearing()
        {
             ShareBar.IsVisible = false;
            // The subscription is made before the Register request below so that a reply sent back
            // during that Send is not missed.
            MessagingCenter.Subscribe<object, bool>(this, PubSubMessage.Registered, (sender, args) =>
            {
                wxre = args.ToString();
            });
            MessagingCenter.Send(new object(), PubSubMessage.Register);
        }

        private void wx_Clicked(object sender, EventArgs e)
        {
            InnerJsonShare innerJsonShare = new InnerJsonShare();
            innerJsonShare.Url = App.VideoUrl;
            innerJsonShare.Title = App.AppDisName + "直播";
            innerJsonShare.Description = App.Appendix;
            // The cover path is appended to the fixed news prefix, and the downloaded bytes are
            // copied into a list for the payload.
            innerJsonShare.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example/news" + App.CoverUrl).ToList();
            ShareBar.IsVisible = false;
            // Only the message key differs from pyq_Clicked: friend chat here, timeline there.
            MessagingCenter.Send(innerJsonShare, PubSubMessage.ShareToFriend);
        }

        private void pyq_Clicked(object sender, EventArgs e)
        {
            InnerJsonShare innerJsonShare = new InnerJsonShare();
            innerJsonShare.Url = App.VideoUrl;
            innerJsonShare.Title = App.AppDisName + "直播";
            innerJsonShare.Description = App.Appendix;
            innerJsonShare.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example/news" + App.CoverUrl).ToList();
            ShareBar.IsVisible = false;
            MessagingCenter.Send(innerJsonShare, PubSubMessage.ShareToTimeline);
        }

        private void qq_Clicked(object sender, EventArgs e)
        {
            sharenews();
        }

        private void qqkj_Clicked(object sender, EventArgs e)
        {
            string title = App.AppDisName + "直播";//标题
            string url = App.VideoUrl;//文章链接
            string picUrl = "https://www.newsportal.example/news" + App.CoverUrl;//图片路径
            // The title, link and cover are joined into the Qzone query unencoded, and the page is
            // opened inside the app.
            string shareUrl = "https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?" + "summary=" + title + "&url=" + url + "&pics=" + picUrl;
            Navigation.PushAsync(new PageShare(shareUrl));
        }
        private void wb_Clicked(object sender, EventArgs e)
        {
            string title = App.AppDisName + "直播";//标题
            string url = App.VideoUrl;//文章链接

            string picUrl = "https://www.newsportal.example/news" + App.CoverUrl;//图片路径

            // The video link fills both url and sourceUrl.
            string shareUrl = "https://service.weibo.com/share/share.php?title=" + title + "&url=" + url + "&content=utf-8" + "&sourceUrl=" + url + "&pic=" + picUrl;
            Navigation.PushAsync(new PageShare(shareUrl));
        }

        private void sharenews()
        {
            RestService rst = new RestService();
            rst.ShareUri(App.VideoUrl);
        }

        private void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = true;
        }

        private void TapGestureRecognizerQX_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = false;
        }
    }
}
