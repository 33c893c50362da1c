/*
 * Handles the actions a reader can take on one news article. performAsync sends a GET request that
 * either toggles one of two per-user flags (shown by the SC and DZ images) or posts a comment, and
 * on success it updates the page and shows the a11 toast. The sound button plays or pauses
 * mediaElementSound, and runningAsync starts or stops speech through restService. The share
 * handlers open ShareBar and then either publish an InnerJsonShare through MessagingCenter or push
 * a PageShare with a built URL. The handlers share the page's _id, newsOne, dis and tt fields.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using SelmeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

using Xamarin.CommunityToolkit;
using SelmeLio.Services;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace SelmeLio.Views
{
    public partial class NewsPage : ContentPage
    {
        /// <summary>
        /// func selects the action: 2 toggles the SC flag, 4 toggles the DZ flag, 5 posts txt as a
        /// comment. While the request runs, a1 is made opaque as a busy indicator.
        /// </summary>
        private async Task performAsync(String txt, int func)
        {
            a1.Opacity = 1;
            int ll = 1;
            // v carries the flag's current state: 1 when the image's ClassId is "1". It is sent as
            // Ot so the server knows whether to set or clear the flag. For func 5 it stays 0.
            int v = 0;
            if (func == 2)
            {
                if (SC.ClassId == "1")  //已收藏
                {
                    v = 1;

                }


            }
            else if (func == 4)
            {
                if (DZ.ClassId == "1")  //已点赞
                {
                    v = 1;
                }
            }
            if (ll == 1)
            {

                // txt is escaped, and null becomes empty. Example: _id 12, user 3, func 2 with SC
                // set gives ...Id=12&UserId=3&Txt=&Func=2&Ot=1.
                String url = "https://www.newsportal.example/app/NewsPolitics/NewsMsgs/FuncApp?Id=" + _id.ToString() + "&UserId=" + App.SysSetting.Id.ToString() + "&Txt=" + Uri.EscapeDataString(txt ?? "") + "&Func=" + func.ToString() + "&Ot=" + v.ToString();

                try
                {
                    var client = new HttpClient();
                    var response = await client.GetAsync(url);
                    // a1 is hidden as soon as any response arrives. A non-success status ends here
                    // with no message shown.
                    a1.Opacity = 0;
                    if (response.IsSuccessStatusCode)
                    {
                        var result = JsonConvert.DeserializeObject<InnerJson>(await response.Content.ReadAsStringAsync());
                        // A reply Id of 0 means success, and any other value shows the failure
                        // alert. The flag flips locally only on success, so the image stays in
                        // step with the server.
                        if (result.Id == 0)
                        {
                            if (func == 2)
                            {
                                // ClassId is both the stored state and the source of v. It is read
                                // again here after the await, and the icon, ClassId and toast text
                                // are swapped to the opposite state.
                                if (SC.ClassId == "1")
                                {
                                    SC.Source = "StarNews.svg";
                                    SC.ClassId = "0";
                                    wordmsg.Text = "取消收藏";
                                }
                                else
                                {
                                    SC.Source = "StarNews1.svg";
                                    SC.ClassId = "1";
                                    wordmsg.Text = "收藏成功";
                                }
                            }
                            else if (func == 4)
                            {
                                if (DZ.ClassId == "1")
                                {
                                    DZ.Source = "GoodNews.svg";
                                    DZ.ClassId = "0";
                                    wordmsg.Text = "取消点赞";
                                }
                                else
                                {
                                    DZ.Source = "GoodNews1.svg";
                                    DZ.ClassId = "1";
                                    wordmsg.Text = "点赞成功";
                                }
                            }
                            else if (func == 5)
                            {
                                // The comment is appended to Top3 with Id 0, the author from S1 in
                                // the settings, and a fixed just-now label in S4. This makes it
                                // appear without reloading the list.
                                comm.Source = "AnswerNews1.svg";
                                OutJson oup = new OutJson();
                                oup.Id = 0;
                                oup.S1 = App.SysSetting.S1;
                                oup.S2 = txt;
                                oup.S4 = "刚刚";
                                Top3.Add(oup);
                                wordmsg.Text = "评论成功";
                            }

                            // The toast starts transparent and is made visible. It fades in over
                            // one second, and the second FadeTo to the same opacity holds it for
                            // another second before it fades out. IsVisible stays true afterwards,
                            // with opacity 0.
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

                }
            }
            // a1 is cleared here too, so an exception swallowed by the catch above still hides the
            // busy indicator.
            a1.Opacity = 0;
        }

        private void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
            performAsync("", 2);
        }

        private void TapGestureRecognizerDZ_Tapped(object sender, EventArgs e)
        {
            performAsync("", 4);
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            // playsound changes topLab2 and drives mediaElementSound, so it is queued onto the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                playsound();


            });



        }
        private void playsound()
        {
            try
            {
                // Closed, Stopped and Paused all lead to Play, with the pause icon shown. Playing
                // leads to Pause, with the play icon shown. Any other state is left unchanged.
                if (mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Closed || mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Stopped || mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Paused)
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
            catch
            {

            }
        }
        private void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            // dis is false while ShareBar is open. The wx and pyq handlers set it back to true
            // when they close the bar.
            dis = false;
            ShareBar.IsVisible = true;
        }
        private void sharenews()
        {
            // Unlike the other share links, this one carries the signed-in user's Id rather than
            // 0. It is handed to restService.ShareUri.
            String url = "https://www.newsportal.example/app/Sys/First/NewsPages?Id=" + _id.ToString() + "&UserId=" + App.SysSetting.Id.ToString();

            restService.ShareUri(url);
        }
        private void runningAsync()
        {

            // On success, tt is read before it flips. When true, it sets the Pause icon and
            // cancels speech; when false, it sets the PlaySound icon. On failure, any speech is
            // cancelled and an alert is shown.
            if (restService.ReadNews(nuwwords))
            {

                topLab2.Source = tt ? "Pause.svg" : "PlaySound.svg";
                if (tt)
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
            // Each of these buttons publishes a PubSubMessage with a plain object as the sender
            // and no payload. The work is done by whoever subscribes to that key.
            MessagingCenter.Send(new object(), PubSubMessage.Register);
        }

        private void ShareToFriendBtn_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(new object(), PubSubMessage.ShareToFriend);
        }

        private void ShareToFavouriteBtn_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(new object(), PubSubMessage.ShareToFavourite);
        }

        private void ShareToTimelineBtn_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(new object(), PubSubMessage.ShareToTimeline);
        }

        private void TapGestureRecognizerClose_Tapped(object sender, EventArgs e)
        {
            // Closes the xyp overlay and its close label, and clears xy's image source.
            xyp.IsVisible = false;
            xy.Source = "";
            closelb.IsVisible = false;
        }

        private void wx_Clicked(object sender, EventArgs e)
        {
            // A null newsOne means the article has not loaded, so nothing is shared.
            if (newsOne == null)
            {
                return;
            }
            InnerJsonShare share = new InnerJsonShare();
            share.Url = "https://www.newsportal.example/app/Sys/First/NewsPages?Id=" + _id.ToString() + "&UserId=0";
            share.Title = newsOne.S1;
            share.Description = "兴趣转发";
            // The thumbnail is fetched only when S4, a path relative to the site base, is
            // non-empty. The bytes from Url_To_Byte are copied into a list for ThumbData.
            if (newsOne.S4.Length != 0)
            {
                share.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example/app/" + newsOne.S4).ToList();
            }




            // ShareBar is hidden and dis restored before the message goes out, with the share
            // object as its payload.
            ShareBar.IsVisible = false;
            dis = true;


            MessagingCenter.Send(share, PubSubMessage.ShareToFriend);
        }

        private void pyq_Clicked(object sender, EventArgs e)
        {
            if (newsOne == null)
            {
                return;
            }
            // Builds the same payload as wx_Clicked but publishes it under ShareToTimeline.
            InnerJsonShare share = new InnerJsonShare();
            share.Url = "https://www.newsportal.example/app/Sys/First/NewsPages?Id=" + _id.ToString() + "&UserId=0";
            share.Title = newsOne.S1;
            share.Description = "兴趣转发";
            if (newsOne.S4.Length != 0)
            {
                share.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example/app/" + newsOne.S4).ToList();
            }


            ShareBar.IsVisible = false;
            dis = true;

            MessagingCenter.Send(share, PubSubMessage.ShareToTimeline);
        }

        private void qq_Clicked(object sender, EventArgs e)
        {
            // Uses sharenews, so this path shares the link that carries the user's Id.
            sharenews();
        }

        private void qqkj_Clicked(object sender, EventArgs e)
        {//https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey
            if (newsOne == null)
            {
                return;
            }
            // The title, the article link with UserId=0, and the image URL are each escaped as
            // query values. S4 is not checked for empty here, so pics may be just the site base.
            string title = newsOne.S1;
            string url = "https://www.newsportal.example/app/Sys/First/NewsPages?Id=" + _id.ToString() + "&UserId=0";
            string pics = "https://www.newsportal.example/app/" + newsOne.S4;
            var shareUrl = "https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?summary=" + Uri.EscapeDataString(title) + "&url=" + Uri.EscapeDataString(url) + "&pics=" + Uri.EscapeDataString(pics);
            Navigation.PushAsync(new PageShare(shareUrl));
        }

        private void wb_Clicked(object sender, EventArgs e)
        {
            if (newsOne == null)
            {
                return;
            }
            string title = newsOne.S1;
            string url = "https://www.newsportal.example/app/Sys/First/NewsPages?Id=" + _id.ToString() + "&UserId=0";
            string pics = "https://www.newsportal.example/app/" + newsOne.S4;
            // content is fixed to utf-8, and the article link is sent twice, as url and as
            // sourceUrl. The built address is opened in a PageShare.
            var shareUrl = "https://service.weibo.com/share/share.php?title=" + Uri.EscapeDataString(title) + "&url=" + Uri.EscapeDataString(url) + "&content=utf-8&sourceUrl=" + Uri.EscapeDataString(url) + "&pic=" + Uri.EscapeDataString(pics);
            Navigation.PushAsync(new PageShare(shareUrl));
        }

        /// <summary>
        /// Tapping an item in samp2 has no effect.
        /// </summary>
        private void samp2_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }
    }
}
