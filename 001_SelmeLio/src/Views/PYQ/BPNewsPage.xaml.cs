/*
 * Shows one news article in a WebView and loads its metadata from the portal: audio file, comment
 * count, and favorite and like state. From this page the user can favorite, like, comment, play
 * audio and share. The constructor builds the WebView URL and starts runAsync without awaiting it.
 * runAsync replaces newsOne, which the comment-count and share handlers read later. performAsync
 * sends favorite, like and comment actions and flips the SC and DZ labels, whose ClassId of "1" or
 * "0" holds the on/off state between calls. Sharing either publishes a MessagingCenter message or
 * opens PageShare with a Qzone or Weibo share URL.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Core;
using FFImageLoading;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace SelmeLio.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BPNewsPage : ContentPage
    {
        /// <summary>
        /// Starts as an empty OutJson so handlers that run before runAsync finishes read blank
        /// fields; runAsync replaces it with the first returned item.
        /// </summary>
        OutJson newsOne = new OutJson();
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        public ObservableCollection<OutJson> Top3 { get; private set; }
        int _id { get; set; }
        /// <summary>
        /// Truncated with (int) wherever it goes into a URL, so 2.7 becomes 2.
        /// </summary>
        decimal _d5 { get; set; }
        public ObservableCollection<OutJson> TopComments { get; private set; }
        RestService restService = new RestService();
        string wxre = "";
        string nuwwords = "";
        /// <summary>
        /// Flipped by runningAsync on each successful ReadNews call; decides which icon is shown
        /// and whether speech is cancelled.
        /// </summary>
        bool tt = true;
        /// <summary>
        /// When false, runAsync hides and disables the share and comment bars after loading.
        /// </summary>
        bool _b6 = true;
        public BPNewsPage(int Id, string TN, decimal D5, bool B6)
        {
            InitializeComponent();
            TopComments = new ObservableCollection<OutJson>();
            _id = Id; _d5 = D5; _b6 = B6;
            Titl.Text = TN;
            // The user id is embedded in the page URL; an id of 0 also hides the comment bar just
            // below.
            webView.Source = "https://www.newsportal.example/portal/Sys/First/ZBNewsPages?Id=" + Id + "&UserId=" + App.SysSetting.Id + "&cn=" + (int)_d5;
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;
            }
            TopTJNewss = new ObservableCollection<OutJson>();
            Top3 = new ObservableCollection<OutJson>();
            // Not awaited, so the constructor returns at once; runAsync catches its own exceptions
            // and shows an alert instead.
            runAsync();
        }

        private async Task runAsync()
        {
            a1.Opacity = 1;
            try
            {
                // Func is derived from _d5 plus 3, so _d5 = 2 requests Func=5; the start and end
                // dates are fixed placeholders in the query.
                var uri = $"https://www.newsportal.example/portal/Sys/First/GetNewsResult?Oid={App.SysSetting.Id}&NewsId={_id}&Func={(int)_d5 + 3}&StartDate=2000-1-1&EndDate=2000-1-1";
                List<OutJson> newsList = await restService.GetOutJsonAsync(uri);
                // A null or empty result leaves newsOne as the empty default and leaves the SC, DZ
                // and comm colours unchanged.
                if (newsList != null && newsList.Count != 0)
                {
                    newsOne = newsList[0];
                    // Inner try so a failure while setting up audio or the comment label does not
                    // skip the favorite and like state below.
                    try
                    {
                        // Only a path containing ".mp3" becomes the player source; otherwise the
                        // play icon topLab2 is hidden.
                        if (newsOne.S10 != null && newsOne.S10.IndexOf(".mp3") != -1)
                        {
                            this.mediaElementSound.Source = "https://www.newsportal.example/portal" + newsOne.S10;
                        }
                        else
                        {
                            this.topLab2.IsVisible = false;
                        }
                        // Comment count D5 is truncated to an integer before the suffix is
                        // appended.
                        pl.Text = (int)(newsOne.D5) + "评";
                    }
                    catch { }
                    // A nonzero D3 marks the article as favorited. ClassId "1" records this so
                    // performAsync can send Ot=1 and toggle it back.
                    if (newsList[0].D3 != 0)
                    {
                        SC.TextColor = Color.Red;
                        SC.ClassId = "1";
                    }
                    else
                    {
                        SC.TextColor = Color.FromHex("#998282FF");
                        SC.ClassId = "0";
                    }
                    // D4 plays the same role for the like state on DZ.
                    if (newsList[0].D4 != 0)
                    {
                        DZ.TextColor = Color.Red;
                        DZ.ClassId = "1";
                    }
                    else
                    {
                        DZ.TextColor = Color.FromHex("#998282FF");
                        DZ.ClassId = "0";
                    }
                    if (newsList[0].D5 > 0)
                    {
                        comm.TextColor = Color.Red;
                    }
                    else
                    {
                        comm.TextColor = Color.FromHex("#998282FF");
                    }
                }
                // Runs whether or not the list loaded, so the bars are hidden even after a failed
                // load.
                if (_b6 == false)
                {
                    this.shareTop.IsVisible = false;
                    this.ShareBar.IsEnabled = false;
                    lyBar.IsVisible = false;
                    lyBar.IsEnabled = false;
                }
            }
            catch
            {
                await DisplayAlert("", "加载失败！", "确定");
            }
            // a1 is a loading indicator shown through opacity. The back button appears only after
            // loading ends, on success or failure.
            a1.Opacity = 0;
            backbtn.IsVisible = true;
        }


        private void OnMediaOpened(object sender, EventArgs e)
        {
            Console.WriteLine("Media opened.");
        }

        private void OnMediaFailed(object sender, EventArgs e)
        {
            // Restores the play icon so the next tap in playsound starts playback again.
            topLab2.Source = "PlaySound.svg";
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            topLab2.Source = "PlaySound.svg";
        }

        private void OnSeekCompleted(object sender, EventArgs e)
        {
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            string Id = (sender as ImageButton).ClassId;
            // Matches by comparing each item's Id as a string with the button's ClassId;
            // SingleOrDefault throws if more than one item matches.
            OutJson newsOne = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == Id);
            Navigation.PushAsync(new NewsPage(newsOne.Id, newsOne.S7));
        }

        //点击顶部热门文章 进入指定文章
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            // I15 of 0 opens the article. I15 of 1 with Id 1 opens ZHLevel1. Every other item
            // opens Ads with the item itself.
            var oc = e.Item as OutJson;
            if (oc.I15 == 0) Navigation.PushAsync(new NewsPage(oc.Id, oc.S7));
            else if (oc.I15 == 1 && oc.Id == 1) Navigation.PushAsync(new ZHLevel1());
            else Navigation.PushAsync(new Ads(oc));
        }
        protected override void OnAppearing()
        {
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;
            }
            ShareBar.IsVisible = false;
            // Subscribes on every appearance, then sends Register; a subscriber that answers with
            // Registered sets wxre to "True" or "False".
            MessagingCenter.Subscribe<object, bool>(this, PubSubMessage.Registered, (sender, args) =>
            {
                this.wxre = args.ToString();
            });
            MessagingCenter.Send(new object(), PubSubMessage.Register);
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
        }

        private void TapGestureRecognizerQX_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = false;
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            // Pops the page on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }

        private void Entry_Completed(object sender, EventArgs e)
        {
            string texts = (sender as Entry).Text;
            // Func 11 posts the entered text as a comment; the task is not awaited.
            performAsync(texts, 11);
        }

        private void TapGestureRecognizerComm_Tapped(object sender, EventArgs e)
        {
            // Passes the comment count from newsOne, which is "0" if runAsync has not yet filled
            // it.
            var strCn = ((int)newsOne.D5).ToString();
            Navigation.PushAsync(new CommNewsPage(_id, strCn, (int)_d5));
        }

        /// <summary>
        /// Sends one action to FuncApp: 23 favorite, 24 like, 11 comment. For example, tapping
        /// favorite while SC.ClassId is "1" sends Func=23&amp;Ot=1; on success SC turns grey and
        /// its ClassId becomes "0".
        /// </summary>
        private async Task performAsync(string txt, int func)
        {
            a1.Opacity = 1;
            int bt = 1;
            int o = 0;
            // Ot=1 tells the server the current state is on, so the request undoes it; comments
            // always send Ot=0.
            if (func == 23 && SC.ClassId == "1") o = 1;
            else if (func == 24 && DZ.ClassId == "1") o = 1;
            if (bt != 0)
            {
                // Txt is escaped, and a null text is sent as empty.
                var uri = $"https://www.newsportal.example/portal/NewsPolitics/NewsMsgs/FuncApp?Id={_id}&UserId={App.SysSetting.Id}&Txt={Uri.EscapeDataString(txt ?? "")}&Func={func}&Ot={o}";
                try
                {
                    // A new HttpClient is created for each action.
                    HttpClient httpClient = new HttpClient();
                    HttpResponseMessage response = await httpClient.GetAsync(uri);
                    a1.Opacity = 0;
                    // A non-success HTTP status shows no alert; the indicator is simply hidden.
                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();
                        InnerJson result = JsonConvert.DeserializeObject<InnerJson>(json);
                        // A result Id of 0 means the action succeeded; any other value shows the
                        // failure alert.
                        if (result.Id == 0)
                        {
                            if (func == 23)
                            {
                                if (SC.ClassId == "1")
                                {
                                    SC.TextColor = Color.FromHex("#998282FF");
                                    SC.ClassId = "0";
                                    wordmsg.Text = "取消收藏";
                                }
                                else
                                {
                                    SC.TextColor = Color.Red;
                                    SC.ClassId = "1";
                                    wordmsg.Text = "收藏成功";
                                }
                            }
                            else if (func == 24)
                            {
                                if (DZ.ClassId == "1")
                                {
                                    DZ.TextColor = Color.FromHex("#998282FF");
                                    DZ.ClassId = "0";
                                    wordmsg.Text = "取消点赞";
                                }
                                else
                                {
                                    DZ.TextColor = Color.Red;
                                    DZ.ClassId = "1";
                                    wordmsg.Text = "点赞成功";
                                }
                            }
                            else if (func == 11)
                            {
                                comm.TextColor = Color.Red;
                                // Adds the new comment locally to Top3 with Id 0, the user's S1
                                // and a "just now" time label, without reloading from the server.
                                OutJson oth = new OutJson();
                                oth.Id = 0;
                                oth.S1 = App.SysSetting.S1;
                                oth.S2 = txt;
                                oth.S4 = "刚刚";
                                Top3.Add(oth);
                                wordmsg.Text = "评论成功";
                            }

                            // Toast: fades in over one second, is held for another second by the
                            // repeated FadeTo(1), then fades out; it stays IsVisible with opacity
                            // 0.
                            a11.Opacity = 0;
                            a11.IsVisible = true;
                            await a11.FadeTo(1, 1000);
                            await a11.FadeTo(1, 1000);
                            await a11.FadeTo(0, 1000);
                        }
                        else
                        {
                            await DisplayAlert("", "操作失败！", "确定");
                        }

                    }
                }
                catch
                {
                    await DisplayAlert("", "操作失败！", "确定");
                }
            }
            a1.Opacity = 0;
        }

        private void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
            performAsync("", 23);
        }

        private void TapGestureRecognizerDZ_Tapped(object sender, EventArgs e)
        {
            performAsync("", 24);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                playsound();
            });
        }

        private void playsound()
        {
            try
            {
                // Paused, Stopped or Closed starts playback, and Playing pauses it; any other
                // state, such as opening or buffering, does nothing. Exceptions are swallowed.
                if (mediaElementSound.CurrentState == MediaElementState.Paused || mediaElementSound.CurrentState == MediaElementState.Stopped || mediaElementSound.CurrentState == MediaElementState.Closed)
                {
                    topLab2.Source = "Pause.svg";
                    mediaElementSound.Play();
                }
                else if (mediaElementSound.CurrentState == MediaElementState.Playing)
                {
                    topLab2.Source = "PlaySound.svg";
                    mediaElementSound.Pause();
                }
            }
            catch
            {

            }
        }

        private void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = true;
        }

        private void sharenews()
        {
            // Unlike the other share handlers, this link carries the current user's id rather than
            // UserId=0.
            string url = "https://www.newsportal.example/portal/Sys/First/ZBNewsPages?Id=" + _id + "&UserId=" + App.SysSetting.Id + "&cn=" + (int)_d5;
            restService.ShareUri(url);
        }

        private void runningAsync()
        {
            // When ReadNews returns true, the icon follows tt, speech is cancelled if tt was true,
            // and tt is flipped. When it returns false, speech is cancelled and an alert is shown.
            var bo = restService.ReadNews(nuwwords);
            if (bo == true)
            {
                topLab2.Source = tt ? "Pause.svg" : "PlaySound.svg";
                if (tt == true)
                {
                    restService.CancelSpeech();
                }
                tt = !tt;
            }
            else
            {
                restService.CancelSpeech();
                DisplayAlert("", "加载语音失败！", "确定");
            }
        }
        private void RegisterBtn_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(new object(), PubSubMessage.Register);
        }

        private void TapGestureRecognizerClose_Tapped(object sender, EventArgs e)
        {
            // Hides the xyp panel and its close label, and clears the image source.
            xyp.IsVisible = false;
            xy.Source = "";
            closelb.IsVisible = false;
        }
        private void wx_Clicked(object sender, EventArgs e)
        {
            // Builds the share request from the public link with UserId=0, newsOne's title S1 and
            // description S7, and the icon bytes downloaded by Url_To_Byte. It then hides the
            // share bar and publishes ShareToFriend.
            var currWXReq = new InnerJsonShare();

            var iconPath = "/portal/Images/icon.png";
            currWXReq.Url = "https://www.newsportal.example/portal/Sys/First/ZBNewsPages?Id=" + _id + "&UserId=0&cn=" + (int)_d5;
            currWXReq.Title = newsOne.S1;
            currWXReq.Description = newsOne.S7;
            currWXReq.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example" + iconPath).ToList();
            ShareBar.IsVisible = false;
            MessagingCenter.Send<InnerJsonShare>(currWXReq, PubSubMessage.ShareToFriend);
        }

        private void pyq_Clicked(object sender, EventArgs e)
        {
            // Same request as wx_Clicked, but published as ShareToTimeline.
            var currWXReq = new InnerJsonShare();

            var iconPath = "/portal/Images/icon.png";
            currWXReq.Url = "https://www.newsportal.example/portal/Sys/First/ZBNewsPages?Id=" + _id + "&UserId=0&cn=" + (int)_d5;
            currWXReq.Title = newsOne.S1;
            currWXReq.Description = newsOne.S7;
            currWXReq.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example" + iconPath).ToList();
            ShareBar.IsVisible = false;
            MessagingCenter.Send<InnerJsonShare>(currWXReq, PubSubMessage.ShareToTimeline);
        }

        private void qq_Clicked(object sender, EventArgs e)
        {
            sharenews();
        }
        private void qqkj_Clicked(object sender, EventArgs e)
        {
            var iconPath = "/portal/Images/icon.png";
            var title = newsOne.S1;
            var url = "https://www.newsportal.example/portal/Sys/First/ZBNewsPages?Id=" + _id + "&UserId=0&cn=" + (int)_d5;
            var iconUrl = "https://www.newsportal.example" + iconPath;

            // Every query value is escaped; a null title becomes empty. The URL opens inside
            // PageShare rather than an external browser.
            var shareUrl = "https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?summary=" + Uri.EscapeDataString(title ?? "") + "&url=" + Uri.EscapeDataString(url) + "&pics=" + Uri.EscapeDataString(iconUrl);
            Navigation.PushAsync(new PageShare(shareUrl));
        }

        private void wb_Clicked(object sender, EventArgs e)
        {
            var iconPath = "/portal/Images/icon.png";
            var title = newsOne.S1;
            var url = "https://www.newsportal.example/portal/Sys/First/ZBNewsPages?Id=" + _id + "&UserId=0&cn=" + (int)_d5;
            var iconUrl = "https://www.newsportal.example" + iconPath;
            // The article URL is escaped and passed both as url and as sourceUrl; the icon URL is
            // passed as pic.
            var shareUrl = "https://service.weibo.com/share/share.php?title=" + Uri.EscapeDataString(title ?? "") + "&url=" + Uri.EscapeDataString(url) + "&content=utf-8&sourceUrl=" + Uri.EscapeDataString(url) + "&pic=" + Uri.EscapeDataString(iconUrl);
            Navigation.PushAsync(new PageShare(shareUrl));

        }

        private void samp2_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private void nc_Focused(object sender, FocusEventArgs e)
        {
        }

        private void nc_Unfocused(object sender, FocusEventArgs e)
        {
        }
    }
}
