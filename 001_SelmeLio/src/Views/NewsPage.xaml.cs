/*
 * Shows one news article. The constructor stores the id and title and starts runAsync. runAsync
 * fetches the article's records through RestService and builds the page from them. The first
 * record sets the audio source, the star, like and comment icons, the title and time rows, and a
 * body. That body is split on paragraph tags into label, image and video views added to SL.
 * Records with I10 of 1 fill TopTJNewss and those with I10 of 2 fill Top3; OnAppearing binds these
 * to samp2 and samp3, and tap handlers open further pages or an image preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SelmeLio.Models;
using SelmeLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Resources;
namespace SelmeLio.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class NewsPage : ContentPage    {

        /// <summary>
        /// Related entries built from records whose I10 is 1, with shortened titles and rewritten
        /// image paths; bound to samp2 in OnAppearing and searched by ImageButton_Clicked.
        /// </summary>
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        /// <summary>
        /// Comment entries built from records whose I10 is 2; bound to samp3, whose height is set
        /// from this collection's count.
        /// </summary>
        public ObservableCollection<OutJson> Top3 { get; private set; }
        /// <summary>
        /// News id passed to the constructor and sent as the NewsId query value.
        /// </summary>
        private int _id { get; set; }
        /// <summary>
        /// Holds the first returned record, the article itself.
        /// </summary>
        OutJson newsOne;
        public ObservableCollection<OutJson> TopComments { get; private set; }
        readonly RestService restService = new RestService();
        /// <summary>
        /// Receives the bool from the Registered message as text, so it holds "True" or "False"
        /// once a reply arrives.
        /// </summary>
        string wxre="";
        string nuwwords = "";
        bool tt = true;//背景音乐播放状态	
        /// <summary>
        /// While true, tapping a body image opens the preview; TapGestureRecognizerQX_Tapped sets
        /// it back to true.
        /// </summary>
        bool dis = true;
        /// <summary>
        /// The collections are created before runAsync starts because it adds to them after its
        /// request returns. The call is not awaited, so the constructor returns while loading goes
        /// on, and runAsync catches its own failures.
        /// </summary>
        public NewsPage(int Id, string TN)
        {  
            InitializeComponent();
            TopComments = new ObservableCollection<OutJson>();
            _id = Id;            
            Titl.Text = TN;
            // An App.SysSetting.Id of 0 hides lyBar; OnAppearing repeats the same check each time
            // the page is shown.
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;//非登录状态
            }
                     
            TopTJNewss = new ObservableCollection<OutJson>();
            Top3 = new ObservableCollection<OutJson>();           
            runAsync();
            
        }



        /// <summary>
        /// a1 is made opaque for the whole load and cleared at the end, whether the request
        /// succeeded, failed or returned nothing. backbtn becomes visible only after that point. A
        /// null or empty result leaves only the title set in the constructor, with no alert.
        /// </summary>
        private async Task runAsync()
        {
            a1.Opacity = 1;
            
                    try
                    {
                        // The query carries the current user id and this news id; Func and both
                        // dates are fixed values.
                        string url = "https://www.news-portal.example/newsapp/Sys/First/GetNewsResult?Oid=" + App.SysSetting.Id + "&NewsId=" + _id + "&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";
                        var items = await restService.GetOutJsonAsync(url);
                        if (items != null && items.Count != 0)
                        {
                            newsOne = items[0]; //本新闻信息
                            // A null S10 changes nothing. A value containing ".mp3" is appended to
                            // the base path as the page audio; any other value hides topLab2.
                            if (items[0].S10 != null)
                            {//音源
                                if (items[0].S10.IndexOf(".mp3") != -1)
                                {
                                    mediaElementSound.Source = "https://www.news-portal.example/newsapp" + items[0].S10;
                                }
                                else
                                {
                                    topLab2.IsVisible = false;
                                }
                            }
                            // A non-zero D3 picks the filled icon. ClassId records the state as
                            // "1" or "0", so it can be read back from the view later.
                            if (items[0].D3 != 0)
                            {//上星
                                SC.Source =  "StarNews1.svg";
                                SC.ClassId = "1";
                            }
                            else
                            {
                                SC.Source =  "StarNews.svg" ;
                                SC.ClassId = "0";
                            }
                            // Same pattern as the star: a non-zero D4 picks the filled icon and
                            // ClassId stores "1" or "0".
                            if (items[0].D4 != 0)
                            {//点赞
                                DZ.Source =  "GoodNews1.svg" ;
                                DZ.ClassId = "1";
                            }
                            else
                            {
                                DZ.Source =  "GoodNews.svg" ;
                                DZ.ClassId = "0";
                            }
                            // Only a positive D5 picks the filled comment icon; zero or negative
                            // keeps the plain one.
                            if (items[0].D5 > 0)
                            {//评论
                                comm.Source = "AnswerNews1.svg";
                            }
                            else
                            {
                                comm.Source =  "AnswerNews.svg" ;
                            }
                            Label titleLabel = new Label
                            {
                                Text = RestService.NoHTML(items[0].S1),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Margin = new Thickness(0, 0, 0, 10),
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 20,
                                CharacterSpacing = 1,
                                LineHeight = 1.2,
                            };
                            // The title and time row are added directly. The body views below are
                            // queued with BeginInvokeOnMainThread, so these two are in SL before
                            // any queued view is added.
                            SL.Children.Add(titleLabel);
                            StackLayout sl = new StackLayout { HeightRequest = 30, VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };
                            Label glyph1 = new Label
                            {
                                Text = "\uf022",
                                HorizontalOptions = LayoutOptions.Start,
                                Margin = new Thickness(0, 0, 0, 0),
                                FontSize = 18,
                                TextColor = Color.FromHex("#008BED"),
                            };
                            // The glyph takes its style from the FABrands dynamic resource so it
                            // follows that resource if it changes.
                            glyph1.SetDynamicResource(VisualElement.StyleProperty, "FABrands");
                            sl.Children.Add(glyph1);
                            Label label = new Label
                            {
                                Text = "发布时间：" + RestService.NoHTML(items[0].S2),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Margin = new Thickness(2, -10, 0, 0),
                                TextColor = Color.FromHex("#828282")
                            };
                            label.SetDynamicResource(VisualElement.StyleProperty, "StandardLabelStyle");
                            sl.Children.Add(label);
                            SL.Children.Add(sl);
                            // Splitting S9 on "<p" gives one piece per paragraph with its opening
                            // "<p" removed; an empty piece, such as the leading one when S9 starts
                            // with "<p", is skipped. The image check comes first, then video, then
                            // text. A paragraph that contains an image therefore shows only its
                            // images and none of its text.
                            foreach (string sp in items[0].S9.Split(new string[] { "<p" }, StringSplitOptions.None).ToList())
                            {
                                if (sp != "")
                                {
                                    if (sp.Contains("<img"))
                                    {
                                        foreach (string s in sp.Split(new string[] { "<img" }, StringSplitOptions.None).ToList())
                                        {
                                            if (s != "" && s.Contains("src"))
                                            {
                                                // Worked example: for s = ` src="/u/a.jpg">`, "src"
                                                // is at 1, so i1 = 6 and s[5] is the opening quote.
                                                // Searching the rest for that same quote gives i2 =
                                                // 8, and imgurl is "/u/a.jpg". Because the quote
                                                // character is read from the text, single or double
                                                // quotes both work.
                                                int i1 = s.IndexOf("src") + 5;//起始点
                                                int i2 = s.Substring(i1, s.Length - i1).IndexOf(s[i1 - 1]);//长度
                                                string imgurl = s.Substring(i1, i2);

                                                // A path not beginning with "http" gets the site
                                                // host prepended; full URLs are kept as they are.
                                                imgurl = imgurl.Substring(0, 4) == "http" ? imgurl : "https://www.news-portal.example" + imgurl;


                                                // The single row starts at a fixed 200 until the
                                                // image loads and the Success handler resizes it.
                                                Grid grid = new Grid()
                                                {
                                                    RowDefinitions =
                                                    {
                                                        new RowDefinition
                                                        {
                                                            Height = new GridLength(200)
                                                        },
                                                    },
                                                    ColumnDefinitions =
                                                    {
                                                        new ColumnDefinition
                                                        {

                                                        }
                                                    },
                                                };
                                                grid.Margin = 0;

                                                FFImageLoading.Forms.CachedImage cachedImage = new FFImageLoading.Forms.CachedImage()
                                                {
                                                    Margin = new Thickness(0, 10, 0, 10),
                                                    Source = imgurl,
                                                    CacheType = FFImageLoading.Cache.CacheType.Memory

                                                };
                                                // Scales the row to the image's aspect ratio at the
                                                // grid's current width. For an 800×600 original in a
                                                // 400-wide grid, the row becomes 600 × 400 / 800 =
                                                // 300. The resize is posted to the main thread
                                                // because it changes layout.
                                                cachedImage.Success += (sender, e) => {
                                                    var h = e.ImageInformation.OriginalHeight;
                                                    var w = e.ImageInformation.OriginalWidth;
                                                    Device.BeginInvokeOnMainThread(() => {

                                                        grid.RowDefinitions[0].Height = h * grid.Width / w;

                                                    });

                                                };
                                                TapGestureRecognizer tg = new TapGestureRecognizer();
                                                // Shows the preview only while dis is true, loads
                                                // the same URL into xy, and reveals closelb.
                                                tg.Tapped += (s, e) =>
                                                {
                                                    if (dis)
                                                    {
                                                        xyp.IsVisible = true;
                                                        xy.Source = imgurl;
                                                        // The preview height is copied from the grid row, so
                                                        // it matches the aspect-scaled height once loading
                                                        // has finished, or 200 before that.
                                                        Device.BeginInvokeOnMainThread(() => { xy.HeightRequest = grid.RowDefinitions[0].Height.Value; });

                                                        closelb.IsVisible = true;
                                                    }
                                                };
                                                cachedImage.GestureRecognizers.Add(tg);

                                                grid.Children.Add(cachedImage, 0, 0);
                                                // Each image grid is queued in turn, and queued
                                                // calls run in order, so images keep their place in
                                                // the body.
                                                Device.BeginInvokeOnMainThread(() => { SL.Children.Add(grid); });

                                            }
                                        }
                                    }
                                    else if (sp.Contains("<video"))
                                    {
                                        // Source parsing is the same as for images. Here the host
                                        // is always prepended, so a full "http" URL in a video tag
                                        // would end up with the host in front of it.
                                        foreach (string s in sp.Split(new string[] { "<video" }, StringSplitOptions.None).ToList())
                                        {
                                            if (s != "" && s.Contains("src"))
                                            {
                                                // A segment whose source cannot be parsed throws
                                                // here and is skipped, while the rest of the body
                                                // still renders.
                                                try
                                                {
                                                    int i1 = s.IndexOf("src") + 5;//起始点
                                                    int i2 = s.Substring(i1, s.Length - i1).IndexOf(s[i1 - 1]);//长度
                                                    string videoUrl = "https://www.news-portal.example" + s.Substring(i1, i2);


                                                    Xamarin.CommunityToolkit.UI.Views.MediaElement mediaElement = new Xamarin.CommunityToolkit.UI.Views.MediaElement
                                                    {
                                                        Margin = new Thickness(0, 0, 0, 0),
                                                        Source = videoUrl,
                                                        ShowsPlaybackControls = true,
                                                        AutoPlay = false,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.StartAndExpand,
                                                        HeightRequest = 220,
                                                    };
                                                    // These handlers only write to the console, and the
                                                    // seek handler does nothing.
                                                    mediaElement.MediaOpened += OnMediaOpened;
                                                    mediaElement.MediaEnded += OnMediaEnded;
                                                    mediaElement.MediaFailed += OnMediaFailed;
                                                    mediaElement.SeekCompleted += OnSeekCompleted;

                                                    Label bof = new Label
                                                    {
                                                        Text = "\uf2d2",
                                                        HorizontalOptions = LayoutOptions.Start,
                                                        Margin = new Thickness(15, 20, 0, 0),
                                                        FontSize = 18,
                                                        TextColor = Color.FromHex("#FFFFFF"),
                                                    };
                                                    bof.SetDynamicResource(VisualElement.StyleProperty, "FABrands");
                                                    TapGestureRecognizer tg = new TapGestureRecognizer();
                                                    // Opens NewsPage1 with the video URL. If the page
                                                    // audio is playing, it is paused and topLab2 is
                                                    // switched to PlaySound.svg so the icon shows the
                                                    // paused state.
                                                    tg.Tapped += (s, e) =>
                                                    {
                                                        Navigation.PushAsync(new NewsPage1(videoUrl, "视频"));
                                                        if (mediaElementSound.CurrentState == Xamarin.CommunityToolkit.UI.Views.MediaElementState.Playing)
                                                        {
                                                            topLab2.Source = "PlaySound.svg";
                                                            mediaElementSound.Pause();//停止本页音乐播放
                                                        }
                                                    };
                                                    bof.GestureRecognizers.Add(tg);

                                                    // With the All flags, bounds (0.5, 0.5, 1, 1) center
                                                    // each child and size it to the whole layout. The
                                                    // player and bof therefore overlap fully, and bof is
                                                    // drawn on top because it is added second.
                                                    AbsoluteLayout grid = new AbsoluteLayout();
                                                    AbsoluteLayout.SetLayoutFlags(mediaElement, AbsoluteLayoutFlags.All);
                                                    AbsoluteLayout.SetLayoutBounds(mediaElement, new Rectangle(0.5, 0.5, 1, 1));
                                                    AbsoluteLayout.SetLayoutFlags(bof, AbsoluteLayoutFlags.All);
                                                    AbsoluteLayout.SetLayoutBounds(bof, new Rectangle(0.5, 0.5, 1, 1));
                                                    grid.Margin = new Thickness(0, 0, 0, 0);

                                                    grid.Children.Add(mediaElement);
                                                    grid.Children.Add(bof);
                                                    Device.BeginInvokeOnMainThread(() => { SL.Children.Add(grid); });
                                                }
                                                catch
                                                {

                                                }

                                            }
                                        }
                                    }
                                    else
                                    {
                                        Label label1 = new Label();
                                        // The "<p" removed by the split is put back before NoHTML.
                                        // Leftover paragraph tags are then stripped and NoHTML
                                        // runs again. The label renders the result as HTML text.
                                        string span = "<p" + sp;
                                        span = RestService.NoHTML(span);
                                        span = span.Replace("<p>", "").Replace("<p", "").Replace("</p>", "");
                                        label1.Margin = new Thickness(0, -10, 0, 0);
                                        label1.Text = RestService.NoHTML(span);
                                        label1.TextType = TextType.Html;
                                        label1.SetDynamicResource(VisualElement.StyleProperty, "SmallTLabelStyle");

                                        Device.BeginInvokeOnMainThread(() => { SL.Children.Add(label1); });
                                    }

                                }
                              
                            }
                            //===相关视频
                            List<OutJson> toap = items.Where(o => o.I10 == 1).ToList();
                            // Related entries are taken only from records with I10 of 1; with
                            // none, TopTJNewss stays empty.
                            if (toap.Count != 0)
                            {
                                foreach (OutJson o in toap)
                                {
                                    // Edits below go to the new cplx filled by Tools.PCopy;
                                    // assigning its string properties does not change o.
                                    OutJson cplx = new OutJson();
                                    Tools.PCopy(o, cplx);
                                    // Titles over 32 characters keep their first 32 plus "...", so
                                    // a 40-character title becomes 35 characters.
                                    cplx.S1 = cplx.S1.Length > 32 ? cplx.S1.Substring(0, 32) + "..." : cplx.S1;
                                    // A null or empty S4 falls back to the local Logo0.png.
                                    if (cplx.S4 == null || cplx.S4 == "")
                                    {
                                        cplx.S4 = "Logo0.png";
                                    }
                                    else
                                    {
                                        // For a relative S4 whose last '.' is at index 2 or later,
                                        // the two characters before the extension are dropped and
                                        // the base path is prepended. For example,
                                        // "/img/picAB.jpg" has '.' at 10 and becomes
                                        // "/img/pic.jpg". S4 values starting with "http" are kept
                                        // unchanged.
                                        cplx.S4 = !cplx.S4.StartsWith("http") ? "https://www.news-portal.example/newsapp" + (cplx.S4.LastIndexOf('.') < 2 ? cplx.S4 : cplx.S4.Substring(0, cplx.S4.LastIndexOf('.') - 2) + cplx.S4.Substring(cplx.S4.LastIndexOf('.'))) : cplx.S4;
                                    }
                                    TopTJNewss.Add(cplx);
                                }
                            }
                            //===留言
                            List<OutJson> pml = items.Where(o => o.I10 == 2).ToList();
                            // The heading shows the comment count; with no comments qbpl keeps its
                            // existing text.
                            if (pml.Count != 0)
                            {
                                qbpl.Text = "全部评论 " + pml.Count.ToString();
                                foreach (OutJson o in pml)
                                {
                                    long i;
                                    // Only an 11-character S1 that parses as a long is masked:
                                    // "13812345678" becomes "138****5678". The change is made on o
                                    // itself before copying, so the matching record in items is
                                    // altered too.
                                    if (long.TryParse(o.S1, out i) && o.S1.Length == 11)
                                    {
                                        o.S1 = o.S1.Substring(0, 3) + "****" + o.S1.Substring(7);
                                    }
                                    OutJson p = new OutJson();
                                    Tools.PCopy(o, p);
                                    Top3.Add(p);
                                }
                                // The list is sized to fit every row; for example, 3 comments with
                                // a RowHeight of 60 give 180.
                                samp3.HeightRequest = Top3.Count * samp3.RowHeight;
                            }
                            else
                            {
                                // With no comments the list keeps a fixed height of 120.
                                samp3.HeightRequest = 120;
                            }
                        }
                    }
                    catch
                    {
                        // Any exception from the request or from building the views ends up here.
                        // Views already added stay on the page, and the loader is still cleared
                        // afterwards.
                        await DisplayAlert("", "加载失败！", "确定");
                    }
            
            a1.Opacity = 0;
            backbtn.IsVisible = true;


        }

        void OnMediaOpened(object sender, EventArgs e)
        {
            System.Console.WriteLine("Media opened.");
        }

        void OnMediaFailed(object sender, EventArgs e)
        {
            System.Console.WriteLine("Media failed.");
        }

        void OnMediaEnded(object sender, EventArgs e)
        {
            System.Console.WriteLine("Media ended.");
        }
        void OnSeekCompleted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The button's ClassId carries an entry Id as text and is matched against Id.ToString().
        /// SingleOrDefault throws if more than one entry matches. The chosen entry's S7 becomes the
        /// new page's title.
        /// </summary>
        void ImageButton_Clicked(object sender, EventArgs e)
        {
            string Id = ((ImageButton)sender).ClassId;
            OutJson newsone = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == Id);
            Navigation.PushAsync(new NewsPage(newsone.Id, newsone.S7));
        }
        /// <summary>
        /// An I15 of 0 opens another NewsPage. I15 of 1 together with Id 1 opens ZHLevel1. Every
        /// other combination, including other non-zero I15 values, opens Ads with the tapped item.
        /// </summary>
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson o = e.Item as OutJson;
            if (o.I15 == 0)
            {
                Navigation.PushAsync(new NewsPage(o.Id, o.S7));
            }
            else
            {
                if (o.I15 == 1 && o.Id == 1)
                {
                    Navigation.PushAsync(new ZHLevel1());
                }
                else
                {
                    Navigation.PushAsync(new Ads(o));
                }
            }
        }
        /// <summary>
        /// Runs on every appearance. It hides ShareBar and rebinds samp2 and samp3 to the
        /// collections. Because they are observable, rows added later by runAsync still appear.
        /// </summary>
        protected override void OnAppearing()
        {

            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;//非登录状态
            }
            ShareBar.IsVisible = false;
            samp2.ItemsSource = TopTJNewss;
            samp3.ItemsSource = Top3;

            //分享
            MessagingCenter.Subscribe<object, bool>(this, PubSubMessage.Registered, (sender, args) =>
            {
                wxre = args.ToString();
            });
            // The subscription is registered before Register is sent, so a reply published
            // straight away is still caught and stored in wxre.
            MessagingCenter.Send<object>(new object(), PubSubMessage.Register);
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {

        }
        /// <summary>
        /// Hides the share bar and turns image previews back on by setting dis to true.
        /// </summary>
        private void TapGestureRecognizerQX_Tapped(object sender, EventArgs e)
        {
            ShareBar.IsVisible = false;
            dis = true;
        }
        /// <summary>
        /// The page pop is posted to the main thread rather than called directly from the gesture.
        /// </summary>
        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { Navigation.PopAsync(); });
        }
        /// <summary>
        /// Passes the entered text and the value 5 to performAsync when the entry is completed.
        /// </summary>
        private void Entry_Completed(object sender, EventArgs e)
        {
            performAsync(((Entry)sender).Text, 5);

        }
        /// <summary>
        /// Scrolls with animation until qbpl, the comment heading, sits at the top of the visible
        /// area.
        /// </summary>
        private void TapGestureRecognizerComm_Tapped(object sender, EventArgs e)
        {
            scrollView.ScrollToAsync(qbpl, ScrollToPosition.Start, true);
        }
    }
}
