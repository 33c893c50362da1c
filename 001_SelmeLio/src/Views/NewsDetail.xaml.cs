/*
 * Shows one news item in a web view and lets the user favourite, like, comment on, listen to and
 * share it. The constructor loads the article page by an encrypted id and starts runAsync, which
 * fetches the item's record, stores it in newsOne and sets the audio source, comment count and the
 * colour and ClassId of the favourite, like and comment labels. Those ClassId values ("1" on, "0"
 * off) are the state that performAsync reads to build its Ot flag, and flips after the server
 * accepts a change. The share handlers return early while newsOne is still null, so they work only
 * after runAsync has stored a record.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetail : ContentPage
    {
       
        /// <summary>
        /// Shared by runAsync, sharenews and runningAsync.
        /// </summary>
        RestService restService = new RestService();
        /// <summary>
        /// First record returned by runAsync; it stays null when the request fails or returns no
        /// rows, and the share handlers check for that.
        /// </summary>
        OutJson newsOne;
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        public ObservableCollection<OutJson> Top3 { get; private set; }
        public ObservableCollection<OutJson> TopComments { get; private set; }
        /// <summary>
        /// Item id given to the constructor; it goes into every request URL and share link built
        /// here.
        /// </summary>
        public int _id { get; set; }
        /// <summary>
        /// Text of the last bool delivered on the Registered message, so "True" or "False".
        /// </summary>
        string wxre = "";
        string nuwwords = "";
        /// <summary>
        /// Flipped by runningAsync after each successful ReadNews call; while true, that call
        /// switches the icon to Pause and cancels speech.
        /// </summary>
        bool tt = true;
        public NewsDetail(int  Id, string TN)
        {

			InitializeComponent();
            TopComments = new ObservableCollection<OutJson>();
            _id = Id;
            // The id is encrypted with DesEncrypt before it goes into the pw query value; the user
            // id is appended unencrypted.
            string encryptedId = RestService.DesEncrypt("CHANGEME",Id.ToString());
            
            webView.Source = "https://portal.example/newsapp/Sys/First/NewsPages1?pw="+ encryptedId + "&UserId="+App.SysSetting.Id.ToString();
            // Android-specific settings for the zoom controls; other platforms ignore them.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.SetEnableZoomControls(webView, true);
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.SetDisplayZoomControls(webView,true);
            // A user Id of 0 hides lyBar; OnAppearing repeats this check each time the page is
            // shown.
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;
            }
            // Both collections exist before runAsync starts, so bindings and the Top3.Add in
            // performAsync never meet null.
            TopTJNewss = new ObservableCollection<OutJson>();
            Top3 = new ObservableCollection<OutJson>();
            // Not awaited: the constructor returns while the request runs, and runAsync catches
            // its own exceptions.
            runAsync();
            
        }
        /// <summary>
        /// Only a right swipe navigates, popping the page on the main thread; the other directions
        /// show an alert naming the direction.
        /// </summary>
        private void OnSwiped(object sender, SwipedEventArgs e)
        {
            switch (e.Direction)
            {
                case SwipeDirection.Left:
                    DisplayAlert("", "Left！", "确定");

                    break;
                case SwipeDirection.Right:
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();

                    });
                    break;

                case SwipeDirection.Up:
                    DisplayAlert("", "Up！", "确定");

                    break;

                case SwipeDirection.Down:
                    DisplayAlert("", "Down！", "确定");

                    break;
            }
        }
        async Task runAsync()
        {
            // a1 acts as the busy indicator: opaque while loading, transparent afterwards.
            a1.Opacity = 1;
            try
            {
                
                                        // Act carries the item id, Func the user id and AppId the
                                        // value of App.Func; the count and the date range are
                                        // fixed values.
                                        string urlA = "https://portal.example/newsapp/Sys/First/OuterRequest?Nums=29&Dep=0&AppId=" + App.Func.ToString() +"&Act="+_id.ToString()+"&Func="+App.SysSetting.Id.ToString()+"&StartDate=2000-1-1&EndDate=2000-1-1";
                                var sa = await restService.GetOutJsonAsync(urlA);
                // A null or empty result leaves every label at its XAML default and newsOne null.
                if (sa != null && sa.Count > 0)
                {
                    newsOne = sa[0];
                    // If S10 is null, IndexOf throws; this catch then skips the comment count, but
                    // the label states below are still set.
                    try
                    {
                        // An S10 containing ".mp3" is treated as a relative audio path on the
                        // server; any other value hides the audio button topLab2.
                        if (newsOne.S10.IndexOf(".mp3") != -1)
                        {
                            mediaElementSound.Source = "https://portal.example/newsapp" + newsOne.S10;
                        }
                        else
                        {
                            topLab2.IsVisible = false;
                        }
                        // D5 is truncated to an int and given the comment suffix, e.g. 12.0
                        // becomes "12评".
                        pl.Text = ((int)newsOne.D5).ToString() + "评";
                    }
                    catch { }
                    // A nonzero D3 marks the item as already favourited; ClassId "1" is what
                    // performAsync reads before sending a change.
                    if (sa[0].D3 != 0)
                    {
                        SC.TextColor = Color.Red;
                        SC.ClassId = "1";
                      
                    }
                    else 
                    {
                        SC.TextColor = Color.FromHex("#998282FF");
                        SC.ClassId = "0";
                    }
                    // D4 does the same for the like label DZ.
                    if (sa[0].D4 != 0)
                    {
                        DZ.TextColor = Color.Red;
                        DZ.ClassId = "1";
                        
                    }
                    else
                    {
                        DZ.TextColor = Color.FromHex("#998282FF");
                        DZ.ClassId = "0";
                    }
                    // The comment label only changes colour; it keeps no ClassId because
                    // performAsync never toggles comments.
                    if (sa[0].D5 > 0)
                    {
                        comm.TextColor = Color.Red;
                    }
                    else
                    {
                        comm.TextColor = Color.FromHex("#998282FF");
                    }
                }
            }
            catch
            {
            }
            // Reached after success or any caught exception, so the back button shows only once
            // loading has finished.
            a1.Opacity = 0;
            backbtn.IsVisible = true;
        }
        private void OnMediaOpened(object sender, EventArgs e) =>
            Console.WriteLine("Media opened.");

        /// <summary>
        /// On failure or end the icon resets to play, so the next tap in playsound starts playback
        /// again.
        /// </summary>
        private void OnMediaFailed(object sender, EventArgs e)
        {
            topLab2.Source= "PlaySound.svg";
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            topLab2.Source = "PlaySound.svg";
        }

        private void OnSeekCompleted(object sender, EventArgs e) { }
        /// <summary>
        /// The button's ClassId holds an item Id as a string, compared with each Id in TopTJNewss;
        /// SingleOrDefault returns null when none matches and throws when more than one does.
        /// </summary>
        void ImageButton_Clicked(object sender, EventArgs e)
        {
            var clickedImage = sender as ImageButton;
            string Id = clickedImage.ClassId;
            var selItems = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == Id);
            Navigation.PushAsync(new NewsPage(selItems.Id, selItems.S7));
        }
        /// <summary>
        /// I15 picks the target: 0 opens NewsPage, 1 with Id 1 opens ZHLevel1, and any other
        /// combination opens Ads with the whole item.
        /// </summary>
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson item = e.Item as OutJson;
            if (item.I15 == 0)
            {
                Navigation.PushAsync(new NewsPage(item.Id,item.S7));
            }
            else if(item.I15 == 1 && item.Id == 1)
            {
                Navigation.PushAsync(new ZHLevel1());
            }
            else
            {
                Navigation.PushAsync(new Ads(item));
            }
        }
        /// <summary>
        /// Runs each time the page is shown: the share bar starts hidden, and a 40-unit bottom
        /// margin leaves room for the action bar when a user Id is set.
        /// </summary>
        protected override void OnAppearing()
        {
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;
            }
            ShareBar.IsVisible = false;
            if (App.SysSetting.Id == 0)
            {
                webView.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                webView.Margin = new Thickness(0, 0, 0, 40);
            }
            // Subscribing before the Send below lets this page receive the Registered reply that
            // the Register request may produce.
            MessagingCenter.Subscribe<object, bool>(this, PubSubMessage.Registered, (sender, args) =>
            {
                wxre = args.ToString();
            });
            MessagingCenter.Send<object>(new object(), PubSubMessage.Register);
        }
        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
        }
        void TapGestureRecognizerQX_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = false;
        }
        void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();

            });
        }
        /// <summary>
        /// Sends the entry text as a comment (func 5); the call is not awaited.
        /// </summary>
        void Entry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            performAsync(entry.Text, 5);
        }
        void TapGestureRecognizerComm_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new NewsPageComm(_id));
        }
        /// <summary>
        /// func 2 toggles the favourite, 4 the like and 5 posts txt as a comment. Ot tells the
        /// server the current state: tapping favourite while SC.ClassId is "1" sends
        /// Func=2&amp;Ot=1, and on success the label turns off.
        /// </summary>
        async Task performAsync(string txt, int func)
        {
            a1.Opacity = 1;
            int bt = 1;
            int ot = 0;
            if (func == 2 && SC.ClassId == "1")
            {
                ot = 1;
            }
            else if (func == 4 && DZ.ClassId == "1")
            {
                ot = 1;
            }
            if (bt != 0)
            {

                // Txt is escaped with EscapeDataString and a null text is sent as empty.
                string url1 = "https://portal.example/newsapp/NewsPolitics/NewsMsgs/FuncApp?Id=" + _id.ToString() + "&UserId="+App.SysSetting.Id.ToString()+"&Txt=" + Uri.EscapeDataString(txt ?? "") + "&Func="+func.ToString()+"&Ot="+ot.ToString();
                try
                {
                    var client = new HttpClient();

                    var response = await client.GetAsync(url1);
                    // The busy indicator is cleared as soon as the response arrives, before the
                    // body is parsed.
                    a1.Opacity = 0;
                    // A non-success status shows nothing; control falls through to the final a1
                    // reset.
                    if (response.IsSuccessStatusCode)
                    {
                        
                        InnerJson rs = JsonConvert.DeserializeObject<InnerJson>(await response.Content.ReadAsStringAsync());
                        // An Id of 0 in the reply means the server accepted the change; any other
                        // value shows the failure alert.
                        if (rs.Id == 0)
                        {
                            // Labels are toggled only after the server accepts, so their ClassId
                            // follows the server's state for the next Ot.
                            if (func == 2)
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
                            else if (func == 4)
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
                            else if (func == 5)
                            {
                                comm.TextColor = Color.Red;
                                // A local entry with Id 0 and the current user's S1 is added to
                                // Top3; the message says the comment needs review before it is
                                // shown.
                                OutJson oj = new OutJson();
                                oj.Id = 0;
                                oj.S1 = App.SysSetting.S1;
                                oj.S2 = txt;
                                oj.S4 = "刚刚";
                                Top3.Add(oj);
                                wordmsg.Text = "评论成功,需审核后可见";
                            }
                            
                            // Toast a11 starts transparent, fades in over one second, holds about
                            // one second (the second FadeTo keeps opacity 1) and fades out over
                            // one second; nc is cleared first.
                            a11.Opacity = 0;
                            a11.IsVisible = true;
                            nc.Text = "";
                            await a11.FadeTo(1, 1000, Easing.Linear);
                            await a11.FadeTo(1, 1000, Easing.Linear);
                            await a11.FadeTo(0, 1000, Easing.Linear);
                        }
                        else
                        {
                            await DisplayAlert("", "操作失败！", "确定");
                        
                        }
                    }
                }
                catch { }
            }
            // Also runs after a network or parse exception, which the empty catch swallows.
            a1.Opacity = 0;
        }
        void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
            performAsync("", 2);
        }

        void TapGestureRecognizerDZ_Tapped(object sender, EventArgs e)
        {
            performAsync("", 4);
        }


		#region Private Methods
		async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
            // playsound changes the icon and the media element, so it is dispatched to the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                playsound();
            });
		}
        void playsound()
        {
            try
            {
                // Stopped, Paused and Closed all start playback with the pause icon; Playing
                // pauses it; any other state, such as opening or buffering, is ignored.
                if (mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Stopped || mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Paused || mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Closed)
                {
                    topLab2.Source = "Pause.svg";
                    mediaElementSound.Play();
                }
                else if (mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Playing)
                {
                    topLab2.Source = "PlaySound.svg";
                    mediaElementSound.Pause();
                }
            }
            catch { }
        }
        void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = true;
        }

        void sharenews()
        {
            // This link carries the real user id, unlike the platform share links below, which
            // send UserId=0 or none.
            string urlA1 = "https://portal.example/newsapp/Sys/First/NewsPages?Id=" + _id.ToString() +"&UserId="+App.SysSetting.Id.ToString();
            restService.ShareUri(urlA1);
        }
		async void runningAsync()
		{
            // ReadNews reports whether speech could start for nuwwords; on false, speech is
            // cancelled and an alert shown.
            if (restService.ReadNews(nuwwords) == true)
            {
                topLab2.Source = tt == true ? "Pause.svg" : "PlaySound.svg";
                if (tt == true)
                {
                    restService.CancelSpeech();
                }
                tt = !tt;
            }
            else
            {
                restService.CancelSpeech();
                await DisplayAlert("", "加载语音失败！", "确定");
            }
        }
		#endregion
		#region WeChat
		/// <summary>
		/// Each button sends a PubSubMessage with a new empty object as the sender and no payload.
		/// </summary>
		void RegisterBtn_Clicked(object sender, EventArgs e)
		=> MessagingCenter.Send<object>(new object(), PubSubMessage.Register);
		void ShareToFriendBtn_Clicked(object sender, EventArgs e)
        => MessagingCenter.Send<object>(new object(), PubSubMessage.ShareToFriend);
        void ShareToFavouriteBtn_Clicked(object sender, EventArgs e)
        => MessagingCenter.Send<object>(new object(), PubSubMessage.ShareToFavourite);
        void ShareToTimelineBtn_Clicked(object sender, EventArgs e)
        => MessagingCenter.Send<object>(new object(), PubSubMessage.ShareToTimeline);
        #endregion
        void TapGestureRecognizerClose_Tapped(object sender, EventArgs e)
        {
            // Hides the xyp panel and its close label and clears the xy source.
            xyp.IsVisible = false;
            xy.Source = "";
            closelb.IsVisible = false;
        }
        /// <summary>
        /// Builds an InnerJsonShare with title S1, description S11 and a thumbnail loaded from S4,
        /// then sends it on ShareToFriend.
        /// </summary>
        void wx_Clicked(object sender, EventArgs e)
        {
            if (newsOne == null)
            {
                return;
            }
            InnerJsonShare ms = new InnerJsonShare();
            string aaa = RestService.DesEncrypt("CHANGEME", _id.ToString());
            ms.Url = "https://portal.example/newsapp/Sys/First/NewsPages?Id=" + _id.ToString();
            ms.Title = newsOne.S1;
            ms.Description = newsOne.S11;
            // An empty S4 means the item has no image, so the default logo is used for the
            // thumbnail.
            if (newsOne.S4.Length != 0)
            {
                
                // Url_To_Byte returns the image bytes, copied into a list for ThumbData.
                ms.ThumbData = RestService.Url_To_Byte("https://portal.example/newsapp/" + newsOne.S4).ToList();
            }
            else
            {
                
                ms.ThumbData = RestService.Url_To_Byte("https://portal.example/newsapp/images/Logo0.png").ToList();
            }
            ShareBar.IsVisible = false;
            MessagingCenter.Send<InnerJsonShare>(ms, PubSubMessage.ShareToFriend);
        }
        /// <summary>
        /// Same payload as wx_Clicked, but sent on ShareToTimeline.
        /// </summary>
        void pyq_Clicked(object sender, EventArgs e)
        {
            if (newsOne == null)
            {
                return;
            }
            InnerJsonShare ms = new InnerJsonShare();
            string aaa = RestService.DesEncrypt("CHANGEME", _id.ToString());
            ms.Url = "https://portal.example/newsapp/Sys/First/NewsPages?Id=" + _id.ToString();
            ms.Title = newsOne.S1;
            ms.Description = newsOne.S11;
            if (newsOne.S4.Length != 0)
            {
                ms.ThumbData = RestService.Url_To_Byte("https://portal.example/newsapp/" + newsOne.S4).ToList();
            }
            else
            {
                ms.ThumbData = RestService.Url_To_Byte("https://portal.example/newsapp/images/Logo0.png").ToList();
            }
            ShareBar.IsVisible = false;
            MessagingCenter.Send<InnerJsonShare>(ms, PubSubMessage.ShareToTimeline);
        }
        void qq_Clicked(object sender, EventArgs e)
        {
            sharenews();
        }
        /// <summary>
        /// Builds an external share-page URL from the title, the article link and the image path,
        /// each escaped with EscapeDataString, and opens it in PageShare.
        /// </summary>
        void qqkj_Clicked(object sender, EventArgs e)
        {
            if (newsOne == null)
            {
                return;
            }
            string title = newsOne.S1;
            string url = "https://portal.example/newsapp/Sys/First/NewsPages?Id=" + _id.ToString()+ "&UserId=0";
            string imageUrl = "https://portal.example/newsapp/" + newsOne.S4;
            string shareUrl = "https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?summary=" + Uri.EscapeDataString(title) + "&url=" + Uri.EscapeDataString(url) + "&pics=" + Uri.EscapeDataString(imageUrl);
            Navigation.PushAsync(new PageShare(shareUrl));
        }
        /// <summary>
        /// Same pattern as qqkj_Clicked; the article link is passed both as url and as sourceUrl.
        /// </summary>
        void wb_Clicked(object sender, EventArgs e)
        {
                if (newsOne == null)
                {
                    return;
                }
                string title = newsOne.S1;
                string url = "https://portal.example/newsapp/Sys/First/NewsPages?Id=" + _id.ToString() + "&UserId=0";
                string imageUrl = "https://portal.example/newsapp/" + newsOne.S4;
                string shareUrl = "https://service.weibo.com/share/share.php?title=" + Uri.EscapeDataString(title) + "&url=" + Uri.EscapeDataString(url) + "&content=utf-8&sourceUrl=" + Uri.EscapeDataString(url) + "&pic=" + Uri.EscapeDataString(imageUrl);
                Navigation.PushAsync(new PageShare(shareUrl));
        }

        void samp2_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }
    }
}
