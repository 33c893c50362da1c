/*
 * Shows one tapped item in a web view and lets the user share it. The constructor copies the item
 * into newsOne, derives a thumbnail address in S4 and picks the page address. Share handlers build
 * links from newsOne.I3. Some hand the link to a subscriber through MessagingCenter. Others open a
 * web share address in PageShare or pass the link to RestService. The three tap handlers only move
 * back or show and hide ShareBar.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionsPage : ContentPage
    {

        RestService restService = new RestService();
        /// <summary>
        /// Holds the last Registered reply as text, "True" or "False".
        /// </summary>
        string wxre = "";
        /// <summary>
        /// Working copy of the tapped item, so the S4 rewrite below leaves the caller's object
        /// untouched.
        /// </summary>
        OutJson newsOne = new OutJson();

        public ActionsPage(OutJson tappedItem)
        {
            InitializeComponent();
            Tools.PCopy(tappedItem, newsOne);  //浅复制防止修改
            Titl.Text = tappedItem.S1;
            if (newsOne.S4.Length != 0)  //获取一张新闻图片
            {
                // Inserts "_1" before the last dot, e.g. "img/a.jpg" becomes "img/a_1.jpg".
                newsOne.S4 = newsOne.S4.Substring(0, newsOne.S4.LastIndexOf('.')) + "_1" + newsOne.S4.Substring(newsOne.S4.LastIndexOf('.'));
            }
            else
            {
                newsOne.S4 = "https://www.news.example/newsapp/Images/Logo0.png";
            }

            // A non-empty S6 is loaded as-is; otherwise the page is built from I3 and the current
            // user Id.
            if (tappedItem.S6 != "")
            {
                this.webView.Source = tappedItem.S6;
            }
            else
            {
                this.webView.Source = "https://www.news.example/newsapp/Sys/First/ActionPages?Id=" + tappedItem.I3.ToString()
                    + "&Uid=" + App.SysSetting.Id.ToString();
            }

        }

        protected override void OnAppearing()
        {

            this.ShareBar.IsVisible = false;
            // The subscription is made before Register is sent so that the reply is not missed.
            MessagingCenter.Subscribe<object, bool>(this, PubSubMessage.Registered, (sender, args) =>
            {
                wxre = args.ToString();
            });
            MessagingCenter.Send(new object(), PubSubMessage.Register);

        }

        void wx_Clicked(System.Object sender, System.EventArgs e)
        {
            InnerJsonShare shareInfo = new InnerJsonShare();
            shareInfo.Url = "https://www.news.example/newsapp/Sys/First/ActionPages?Id=" + newsOne.I3.ToString();
            shareInfo.Title = newsOne.S1;
            shareInfo.Description = newsOne.S7;
            // The thumbnail is sent as the bytes RestService.Url_To_Byte returns for the S4
            // address.
            shareInfo.ThumbData = RestService.Url_To_Byte(newsOne.S4).ToList<byte>();
            ShareBar.IsVisible = false;
            // The share request is passed to a MessagingCenter subscriber.
            MessagingCenter.Send(shareInfo, PubSubMessage.ShareToFriend);
        }

        void pyq_Clicked(System.Object sender, System.EventArgs e)
        {
            InnerJsonShare shareInfo = new InnerJsonShare();
            shareInfo.Url = "https://www.news.example/newsapp/Sys/First/ActionPages?Id=" + newsOne.I3.ToString();
            shareInfo.Title = newsOne.S1;
            shareInfo.Description = newsOne.S7;
            shareInfo.ThumbData = RestService.Url_To_Byte(newsOne.S4).ToList<byte>();
            ShareBar.IsVisible = false;
            // Any exception raised during the send is caught and ignored, and the share bar stays
            // hidden.
            try
            {
                MessagingCenter.Send(shareInfo, PubSubMessage.ShareToTimeline);
            }
            catch 
            {
                ;
            }
        }

        private void sharenews()
        {
            string tempUrl = "https://www.news.example/newsapp/Sys/First/ActionPages?Id=" + newsOne.I3.ToString();
            restService.ShareUri(tempUrl);

        }
        void qq_Clicked(System.Object sender, System.EventArgs e)
        {
            sharenews();
        }

        void qqkj_Clicked(System.Object sender, System.EventArgs e)
        {
            string title = newsOne.S1;
            string url = "https://www.news.example/newsapp/Sys/First/ActionPages?Id=" + newsOne.I3.ToString();
            string pic = newsOne.S4;

            string recommendString = "https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?summary={0}&url={1}&pics={2}";
            // Each value is URL-escaped before it goes into the query, and a null title becomes an
            // empty string.
            string url1 = string.Format(recommendString, Uri.EscapeDataString(title ?? ""), Uri.EscapeDataString(url), Uri.EscapeDataString(pic));
            Navigation.PushAsync(new PageShare(url1));

        }

        void wb_Clicked(System.Object sender, System.EventArgs e)
        {
            string title = newsOne.S1;
            string url = "https://www.news.example/newsapp/Sys/First/ActionPages?Id=" + newsOne.I3.ToString();
            string pic = newsOne.S4;
            string recommendString =
                "https://service.weibo.com/share/share.php?title={0}&url={1}&content=utf-8&sourceUrl={2}&pic={3}";
            // The same item link fills both the url and sourceUrl parameters.
            string url2 = string.Format(recommendString, Uri.EscapeDataString(title ?? ""), Uri.EscapeDataString(url), Uri.EscapeDataString(url), Uri.EscapeDataString(pic));
            Navigation.PushAsync(new PageShare(url2));
        }

        void TapGestureRecognizerBack_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void TapGestureRecognizerShare_Tapped(System.Object sender, System.EventArgs e)
        {
            // Opens the share bar, which OnAppearing, the Cancel tap and each messaging share
            // handler close again.
            this.ShareBar.IsVisible = true;
        }

        void TapGestureRecognizerQX_Tapped(System.Object sender, System.EventArgs e)
        {
            this.ShareBar.IsVisible = false;
        }
    }
}
