/*
 * Shows one news record: it sets the header labels from the passed OutJson, loads the record's
 * page into a web view, and lists its approved comments. Users can like or unlike the record, post
 * comments, and share the record through several targets. The record's Id (_id) is the state
 * shared by all handlers and goes into every request URL. The constructor creates Top3, which
 * GetCommentsAsync and performAsync both add to. OnAppearing then binds Top3 to the samp3 list and
 * does a register handshake through MessagingCenter.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DSOnline : ContentPage
    {
        /// <summary>
        /// Copied from the record's Id in the constructor; every web view, API and share URL below
        /// is built from it.
        /// </summary>
        int _id;
        /// <summary>
        /// Comment rows shown in samp3, filled from the server by GetCommentsAsync and added to
        /// locally by performAsync after a posted comment.
        /// </summary>
        public ObservableCollection<OutJson> Top3 { get; private set; }
        RestService restService = new RestService();
        /// <summary>
        /// Holds the bool from the Registered message as text ("True" or "False").
        /// </summary>
        string wxre = "";
        OutJson _outJson = new OutJson();

        public DSOnline(OutJson outJson)
        {
            InitializeComponent();
            _outJson = outJson;
            _id = _outJson.Id;
            tal.Text = _outJson.S1;
            // S5 and S6 replace the label text only when they are not empty, so otherwise the text
            // from XAML stays.
            if (_outJson.S5 != "")
            {
                jj.Text = _outJson.S5;
            }
            if (_outJson.S6 != "")
            {
                jmd.Text = _outJson.S6;
            }
            webView.Source = "https://www.newsportal.example/news/sys/first/DSOnline?Id=" + _id.ToString();
            // When App.SysSetting.Id is 0 the bar lyBar is hidden; OnAppearing repeats this check
            // each time the page shows.
            if (App.SysSetting.Id == 0)
            {
                this.lyBar.IsVisible = false;
            }
            // Must exist before GetCommentsAsync runs, since that method adds to it.
            Top3 = new ObservableCollection<OutJson>();
            GetCommentsAsync();
        }
        void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            // Points the web view at the Id=0 page before leaving, so it no longer shows this
            // record.
            webView.Source = "https://www.newsportal.example/news/sys/first/DSOnline?Id=0";
            Navigation.PopAsync();
        }

        /// <summary>
        /// Fetches result records for this user and record, keeps those with I10 equal to 2, and
        /// fills the count label and Top3.
        /// </summary>
        async Task GetCommentsAsync()
        {
            string url = "https://www.newsportal.example/news/Sys/First/GetVideoResult?Oid=" + App.SysSetting.Id.ToString()  + "&NewsId=" + _id.ToString() + "&Func=0" + "&StartDate=2000-1-1&EndDate=2000-1-1";
            var records = await restService.GetOutJsonAsync(url);
            // With no matching records, neither the count label nor Top3 is changed.
            List<OutJson> comments = records.Where(o => o.I10 == 2).ToList();            
            if (comments.Count != 0)
            {
                qbpl.Text = "全部评论 " + comments.Count.ToString();
                foreach (var outJson in comments)
                {
                    long result = 0;
                    var isNumeric = long.TryParse(outJson.S1, out result);                    
                    // An 11-digit numeric S1 is masked in the middle, e.g. "13812345678" becomes
                    // "138****5678"; any other value is shown unchanged.
                    if (isNumeric && outJson.S1.Length == 11)
                    {
                        outJson.S1 = outJson.S1.Substring(0, 3) + "****" + outJson.S1.Substring(7, 4);
                    }
                    OutJson aoutJson = new OutJson();
                    // Each record goes through Tools.PCopy into a fresh OutJson, and that new
                    // object is what Top3 receives.
                    Tools.PCopy(outJson, aoutJson);
                    Top3.Add(aoutJson);
                }
            }
        }
        void TapGestureRecognizerComm_Tapped(object sender, EventArgs e)
        {
        }

        void TapGestureRecognizerDZ_Tapped(object sender, EventArgs e)
        {
            performAsync("", 21);
        }
        //点赞或取消点赞
        async Task performAsync(string txt, int func)
        {
            bool rtvalue = true;
            int Ot = 0;
            // DZ.ClassId holds the toggle state, "1" when liked. A like tap while it is "1" sends
            // Ot=1, and a success then reverts DZ to unliked.
            if (func == 21 && DZ.ClassId == "1")
            {
                Ot = 1;
            }
            if (rtvalue)
            {
                // txt is URL-escaped, and null is sent as an empty value.
                string url = "https://www.newsportal.example/news/NewsPolitics/NewsMsgs/VideoFuncApp?Id=" + _id.ToString() + "&UserId=" + App.SysSetting.Id.ToString() + "&Txt=" + Uri.EscapeDataString(txt ?? "") + "&Func=" + func.ToString() + "&Ot=" + Ot.ToString();
                InnerJson str = new InnerJson();
                try
                {
                    var client = new System.Net.Http.HttpClient();
                    var response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        //获取Json数据
                        string dataJson = await response.Content.ReadAsStringAsync();
                        str = JsonConvert.DeserializeObject<InnerJson>(dataJson);
                        // A response Id of 0 counts as success; any other Id falls through to the
                        // failure alert.
                        if (str.Id == 0)
                        {
                            if (func == 21)
                            {
                                if (DZ.ClassId == "1")
                                {
                                    DZ.TextColor = Color.FromHex("#998282FF");
                                    DZ.ClassId = "0";
                                    this.wordmsg.Text = "取消点赞";
                                }
                                else
                                {
                                    DZ.TextColor = Color.Red;
                                    DZ.ClassId = "1";
                                    this.wordmsg.Text = "点赞成功";
                                }
                            }
                            else if (func == 18)
                            {
                                comm.TextColor = Color.Red;
                                OutJson aoutJson = new OutJson();
                                aoutJson.Id = 0;
                                aoutJson.S1 = App.SysSetting.S1;
                                aoutJson.S2 = txt;
                                aoutJson.S4 = "刚刚{待审核}";
                                Top3.Add(aoutJson);
                                this.wordmsg.Text = "评论成功";
                            }
                            // Success message: a11 fades in over 1 s, holds for about 1 s (fading
                            // to the opacity it already has), then fades out over 1 s.
                            a11.Opacity = 0;
                            a11.IsVisible = true;
                            await a11.FadeTo(1, 1000);
                            await a11.FadeTo(1, 1000);
                            await a11.FadeTo(0, 1000);
                            return;
                        }
                        await DisplayAlert("", "操作失败！", "确定");
                    }
                }
                catch
                {
                    await DisplayAlert("", "操作失败！", "确定");
                }
            }
        }
        protected override void OnAppearing()
        {
            if (App.SysSetting.Id == 0)
            {
                this.lyBar.IsVisible = false;
            }
            // Binding here means items already added to Top3 show when the page appears.
            samp3.ItemsSource = Top3;
            // Subscribes before sending Register, so a Registered reply is already handled when it
            // arrives.
            MessagingCenter.Subscribe<object, bool>(this, PubSubMessage.Registered, (sender, args) =>
            {
                wxre = args.ToString();
            });
            MessagingCenter.Send(new object(), PubSubMessage.Register);
        }

        void Entry_Completed(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;
            string value = entry.Text;
            // The entry's text is posted as a comment with func 18.
            performAsync(value, 18);
        }

        void TapGestureRecognizerQX_Tapped(object sender, EventArgs e)
        {
            this.ShareBar.IsVisible = false;
        }

        void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            this.ShareBar.IsVisible = true;
        }

        void wx_Clicked(object sender, EventArgs e)
        {
            // Shares to friends. The payload has the record page URL, S1 as both title and
            // description, and logo image bytes as the thumbnail; the bar closes first, then
            // ShareToFriend is sent.
            InnerJsonShare innerJsonShare = new InnerJsonShare();
            innerJsonShare.Url = "https://www.newsportal.example/news/sys/first/DSOnline?Id="+_id.ToString();
            innerJsonShare.Title = _outJson.S1;
            innerJsonShare.Description = _outJson.S1;
            innerJsonShare.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example/news/images/logo31.png").ToList();
            this.ShareBar.IsVisible = false;
            MessagingCenter.Send(innerJsonShare, PubSubMessage.ShareToFriend);

        }

        void pyq_Clicked(object sender, EventArgs e)
        {
            InnerJsonShare innerJsonShare = new InnerJsonShare();
            // Builds the same payload as wx_Clicked but sends ShareToTimeline.
            string v = RestService.DesEncrypt("YOUR_KEY", _id.ToString());
            innerJsonShare.Url = "https://www.newsportal.example/news/sys/first/DSOnline?Id=" + _id.ToString();
            innerJsonShare.Title = _outJson.S1;
            innerJsonShare.Description = _outJson.S1;
            innerJsonShare.ThumbData = RestService.Url_To_Byte("https://www.newsportal.example/news/images/logo31.png").ToList();
            this.ShareBar.IsVisible = false;
            MessagingCenter.Send(innerJsonShare, PubSubMessage.ShareToTimeline);
        }

        void qq_Clicked(object sender, EventArgs e)
        {
            // Passes only the record page URL to restService.ShareUri.
            string shareUri = "https://www.newsportal.example/news/sys/first/DSOnline?Id=" + _id.ToString();
            restService.ShareUri(shareUri);
        }

        void qqkj_Clicked(object sender, EventArgs e)
        {
            string titleStr = _outJson.S1;
            string uriStr = "https://www.newsportal.example/news/sys/first/DSOnline?Id=" + _id.ToString();
            string imgUriStr = "https://www.newsportal.example/news/images/logo31.png";
            // Opens a share page in PageShare, with the title, page URL and logo URL each escaped
            // as query values.
            string mystr = "https://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?summary=" + Uri.EscapeDataString(titleStr) + "&url=" + Uri.EscapeDataString(uriStr) + "&pics=" + Uri.EscapeDataString(imgUriStr);
            Navigation.PushAsync(new PageShare(mystr));
        }

        void wb_Clicked(object sender, EventArgs e)
        {
            string titleStr = _outJson.S1;
            string uriStr = "https://www.newsportal.example/news/Sys/First/DSOnline?Id="+_id.ToString();
            string imgUriStr = "https://www.newsportal.example/news/images/logo31.png";
            // Like qqkj_Clicked, but the page URL is sent both as url and sourceUrl, together with
            // a content=utf-8 flag.
            string mystr = "https://service.weibo.com/share/share.php?title=" + Uri.EscapeDataString(titleStr) + "&url=" + Uri.EscapeDataString(uriStr) + "&content=utf-8&sourceUrl=" + Uri.EscapeDataString(uriStr) + "&pic=" + Uri.EscapeDataString(imgUriStr);
            Navigation.PushAsync(new PageShare(mystr));
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Reloads this record's page in the web view, then pushes DSOnlineNew for the same Id.
            webView.Source = "https://www.newsportal.example/news/sys/first/DSOnline?Id=" + _id.ToString();
            Navigation.PushAsync(new DSOnlineNew(_id));
        }
    }
}
