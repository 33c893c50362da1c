/*
 * Builds a home screen with three bound lists: a pinned list, an image carousel and a feed with
 * ads mixed in. Items come from a REST endpoint or from lists cached on App. ReNewNewsAsync does a
 * full load and resets the paging and ad counters, and Renews appends the next page when the
 * scroll view nears its bottom. Both share depnums, turn, adnums, sp, vss and loadingDep, and
 * loadingDep is -1 when no load is running. Two timers set up in the constructor advance the
 * carousel every three seconds and poll once a minute for notifications. Taps route on the item's
 * integer fields to detail pages, other pages or MainPage functions.
 */
using FFImageLoading.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentView
    {
        /// <summary>
        /// Obtained through DependencyService in the constructor; its NotificationReceived handler
        /// parses the id string that GetNoticeAsync builds.
        /// </summary>
        INotificationManager notificationManager;

        /// <summary>
        /// These three collections are bound to samp, samp1 and samp2 in the constructor, so adds
        /// and clears show up in the lists directly.
        /// </summary>
        public ObservableCollection<OutJson> TopNews { get; private set; }
        public ObservableCollection<OutJson> TopImgNews { get; private set; }
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        /// <summary>
        /// Seconds that ScrollView_Scrolled stays detached after starting a page load, so that
        /// loads are throttled.
        /// </summary>
        const int RefreshDuration = 2;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { isRefreshing = value; }
        }

        bool isRefreshing = false;
        public bool IsLVRefreshing
        {
            get { return isLVRefreshing; }
            set { isLVRefreshing = value; }
        }
        /// <summary>
        /// Index of the next App.AdList entry to insert into the feed; it only grows until a full
        /// reload resets it to 0.
        /// </summary>
        private int adnums = 0;
        /// <summary>
        /// Page number sent as the Dep query value; 0 is the first page.
        /// </summary>
        private int depnums = 0;
        /// <summary>
        /// Number of feed items added since the last ad slot; it is compared against sp.
        /// </summary>
        private int turn = 0;
        private bool isLVRefreshing = false;
        RestService restService = new RestService();
        List<OutJson> NewsList = new List<OutJson>();
        List<OutJson> outJsons = new List<OutJson>();
        List<OutJson> AdList = new List<OutJson>();
        List<OutJson> PicNewsList = new List<OutJson>();
        /// <summary>
        /// Ids that have already produced a notification, so each id notifies at most once while
        /// this view lives.
        /// </summary>
        List<int> NoticesInt = new List<int>();
        System.Timers.Timer timer = new System.Timers.Timer();
        System.Timers.Timer noticetimer = new System.Timers.Timer();
        private MainPage _mainPage;
        int countSecond = 3;
        int NoticeSecond = 60;
        /// <summary>
        /// Caps how many feed items one page may contribute.
        /// </summary>
        int SubNums = 10;
        /// <summary>
        /// Gap of feed items between ad slots. 10000 marks "not yet read", and ReNewNewsAsync
        /// replaces it with the first ad's I5.
        /// </summary>
        int sp = 10000;
        /// <summary>
        /// Load guard: -1 when idle, otherwise the depnums value being loaded.
        /// </summary>
        int loadingDep = -1;
        /// <summary>
        /// Ids of the pinned items, which are excluded from the feed so that no item shows twice.
        /// </summary>
        List<int> vss = new List<int>();
        public MainView(MainPage mainPage)
        {
            InitializeComponent();
            _mainPage = mainPage;
            TopNews = new ObservableCollection<OutJson>();
            TopImgNews = new ObservableCollection<OutJson>();
            TopTJNewss = new ObservableCollection<OutJson>();
            AdList = App.AdList;
            // Not awaited: it runs synchronously up to its first network await, and the rest
            // completes later. The collections are observable, so items added after ItemsSource is
            // set below still appear.
            ReNewNewsAsync(true,1);
            samp.ItemsSource = TopNews;
            samp1.ItemsSource = TopImgNews;
            samp2.ItemsSource = TopTJNewss;

            a1.Opacity= 0;
            timer.Interval = countSecond * 1000;   //设置计时器事件间隔执行时间
            // System.Timers raises Elapsed on a pool thread, which is why Timer_Tick marshals its
            // ScrollTo onto the main thread.
            timer.Elapsed+= new System.Timers.ElapsedEventHandler(Timer_Tick);
            timer.Enabled = true;//计时器可用
            timer.Disposed += new EventHandler(Timer_Disposed);
            noticetimer.Interval = NoticeSecond * 1000;   //设置计时器事件间隔执行时间
            noticetimer.Elapsed += new System.Timers.ElapsedEventHandler(NoticeTimer_Tick);
            noticetimer.Enabled = true;//计时器可用
            noticetimer.Disposed += new EventHandler(NoticeTimer_Disposed);

            notificationManager = DependencyService.Get<INotificationManager>();
            // The id arrives as "kind,number", for example "1,42", which opens NewsDetail(42, "").
            // Any other kind is ignored.
            notificationManager.NotificationReceived += (sender, eventArgs) =>
            {
                var evtData = (NotificationEventArgs)eventArgs;
                if (evtData == null)
                {
                    return;
                }
                if (evtData.Id.Length==0)
                {
                    return;
                }
                string[] s1 = evtData.Id.Split(',');
                if (s1[0]=="1")
                {
                    Navigation.PushAsync(new NewsDetail(int.Parse(s1[1]), ""));

                }
            };
        }
        /// <summary>
        /// The Label's ClassId carries the item Id as text; Single requires exactly one TopNews
        /// item with that Id.
        /// </summary>
        private void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {

            string Id = (sender as Label).ClassId;
            var oj= TopNews.Single(o=>o.Id.ToString()==Id);
            Navigation.PushAsync(new NewsDetail(oj.Id, oj.S7));
        }

        /// <summary>
        /// Stops the carousel timer so it stays on the tapped item; nothing here restarts it. Items
        /// with I4 == 1 need a logged-in user (SysSetting.Id != 0). After that, I2 picks the
        /// target: 1 opens the detail page for I3, 2 runs function I3 on MainPage, and 3 through 7
        /// push the matching pages.
        /// </summary>
        private void OnImageButtonClicked(object sender, EventArgs e)
        {
            timer.Stop();
            OutJson outJson = samp1.CurrentItem as OutJson;
            if (outJson.I4 == 1 && App.SysSetting.Id == 0)
            {
                _mainPage.DA("该功能需要登录APP！");
                return;
            }
            if (outJson.I2 == 1)
            {
               
                Navigation.PushAsync(new NewsDetail(outJson.I3, outJson.S7));
            }
            else if (outJson.I2 == 2)
            {
                _mainPage.RunFunc(outJson.I3);
                // Running is used when no App.FuncList entry has LabNew3 equal to I3; otherwise
                // Running1 is used.
                if (App.FuncList.Count(o => o.LabNew3 == outJson.I3.ToString()) == 0)
                {
                    _mainPage.Running(outJson.I3);
                }
                else
                {
                    _mainPage.Running1(outJson.I3);
                }
            }
            else if (outJson.I2 == 3)
            {
                Navigation.PushAsync(new WLs(outJson.S1, outJson.S5));
            }
            else if (outJson.I2 == 4)
            {
                Navigation.PushAsync(new Ads(outJson));
            }
            else if (outJson.I2 == 5)
            {

                Navigation.PushAsync(new ActionsPage(outJson));
            }
            else if (outJson.I2 == 6)
            {
                // Writes into the bound carousel item itself, so its S5 and S6 stay changed after
                // DSOnline is pushed.
                outJson.Id = outJson.I3;
                outJson.S5 = outJson.S8;
                outJson.S6 = outJson.S9;
                Navigation.PushAsync(new DSOnline(outJson));
            }
            else if (outJson.I2 == 7)
            {
                Navigation.PushAsync(new PYQ());
            }
        }

        private void NoticeTimer_Disposed(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Fetches up to 5 items from page 0. It sends a notification for the first item whose Id
        /// is not yet in NoticesInt, then breaks, so each poll notifies at most once. With three
        /// new items, they surface over three polls, one a minute.
        /// </summary>
        private async Task GetNoticeAsync()
        {
            RestService restService = new RestService();

            string url = "https://www.newsportal.example/melretro/Sys/First/OuterRequest?Nums=5&Dep=0&AppId=" + App.Func + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
            outJsons = await restService.GetOutJsonAsync(url);
            if (outJsons.Count>0)
            {
                foreach (OutJson one in outJsons)
                {
                    if (NoticesInt.Count(o => o == one.Id) == 0)
                    {
                        // The third argument, "I1,I2", is the id string that the constructor's
                        // NotificationReceived handler splits.
                        notificationManager.SendNotification(one.S1,one.S2,one.I1.ToString()+","+one.I2.ToString());
                        NoticesInt.Add(one.Id);
                        break;
                    }
                }
            }
            
        }
        private  void NoticeTimer_Tick(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the tick returns as soon as the request starts.
            GetNoticeAsync();
        }

        private void Timer_Disposed(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Handles pull-to-refresh on sampRF. The handler detaches before it writes
        /// sampRF.IsRefreshing = false, so its own write does not re-enter it, and then it attaches
        /// again.
        /// </summary>
        private void samp2_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRefreshing")
            {
                sampRF.PropertyChanged -= samp2_PropertyChanged;
                if (sampRF.IsRefreshing)
                { // Refresh items only when refreshing flag is set.
                    IsLVRefreshing = true;
                    // ReNewNewsAsync is not awaited, so IsLVRefreshing goes back to false once the
                    // reload has started, not once it has finished.
                    ReNewNewsAsync(true,1);
                    IsLVRefreshing = false;
                }
                sampRF.IsRefreshing = false;
                sampRF.PropertyChanged += samp2_PropertyChanged;
            }
        }

        /// <summary>
        /// Appends the next feed page. It leaves at once while another load holds loadingDep;
        /// otherwise it claims the guard and advances depnums before it fetches.
        /// </summary>
        private async Task Renews()
        {

            a1.Opacity = 1;
            if (loadingDep != -1)
            {
                return;
            }
            loadingDep = depnums;
            depnums++;
            RestService restService = new RestService();
            string url1 = "https://www.newsportal.example/melretro/Sys/First/OuterRequest?Nums=3&Dep=" + depnums.ToString() + "&AppId=" + App.Func + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
            NewsList = await restService.GetOutJsonAsync(url1);
            // Take runs before the ordering, so the first SubNums matches in server order are kept
            // and then sorted by I4 ascending and S2 descending. Unlike ReNewNewsAsync, this
            // filter does not check I15.
            var mm = NewsList.Where(o=>o.I1!=3 && o.I1 != 5 && o.I1 != 6 && vss.Contains(o.Id)==false).Take(SubNums).OrderBy(o=>o.I4).ThenByDescending(p=>p.S2).ToList();

            int nums = 0;
            foreach (OutJson one in mm)
            {
                // Skips items that the feed already holds, so overlapping pages add no duplicates.
                if (TopTJNewss.Count(o => o.Id == one.Id) == 0 && nums < SubNums)
                {
                    // sp is not reassigned here, so ads keep the spacing ReNewNewsAsync last set.
                    // For example, with sp = 5 and turn = 4, the first new item makes turn 5, and
                    // the second adds an ad before itself and sets turn to 1.
                    if (turn >= sp)
                    {
                        turn = 0;
                        if (adnums < App.AdList.Count)
                        {
                            OutJson outJson1 = new OutJson();
                            Tools.PCopy(App.AdList[adnums], outJson1);
                            // Titles longer than 32 characters are cut to 32 characters plus
                            // "...".
                            outJson1.S1 = outJson1.S1.Length > 32 ? outJson1.S1.Substring(0, 32) + "..." : outJson1.S1;
                            if (outJson1.S4 == null || outJson1.S4 == "")
                            {
                                outJson1.S4 = "Logo0.png";
                            }
                            else if (!outJson1.S4.StartsWith("http"))
                            {
                                // A relative ad image path gets the server base, and the two
                                // characters just before the last dot are dropped. For example,
                                // "/up/abcXY.jpg" becomes "/up/abcXY"[0..7] + ".jpg", which is
                                // "/up/abc.jpg". A path whose last dot is at index 0 or 1 is kept
                                // whole.
                                outJson1.S4 = "https://www.newsportal.example/melretro" + (outJson1.S4.LastIndexOf('.') < 2 ? outJson1.S4 : outJson1.S4.Substring(0, outJson1.S4.LastIndexOf('.') - 2) + outJson1.S4.Substring(outJson1.S4.LastIndexOf('.')));
                            }
                            
                            TopTJNewss.Add(outJson1);
                            
                            adnums++;
                        }
                    }
                    OutJson outJson2 = new OutJson();
                    Tools.PCopy(one, outJson2);
                    outJson2.S1 = outJson2.S1.Length > 32 ? outJson2.S1.Substring(0, 32) + "..." : outJson2.S1;
                    if (outJson2.S4 == null || outJson2.S4 == "")
                    {
                        outJson2.S4 = "Logo0.png";
                    }
                    else if (!outJson2.S4.StartsWith("http"))
                    {
                        // Feed images, unlike ad and carousel images, keep their full relative
                        // path and are joined with a "/".
                        outJson2.S4 = "https://www.newsportal.example/melretro/" + outJson2.S4;
                    }
                    outJson2.S10 = outJson2.I6.ToString();
                    
                    TopTJNewss.Add(outJson2);
                    nums++;
                    turn++;
                }
            }
            // Sizes Gtop row 3 to fit every feed row; for example, 12 items × RowHeight 80 gives
            // 960.
            Gtop.RowDefinitions[3].Height=TopTJNewss.Count * samp2.RowHeight;
            a1.Opacity = 0;
            // Releases the guard so that the next scroll or refresh can load.
            loadingDep = -1;
        }
        /// <summary>
        /// When v is true, everything resets to page 0; otherwise depnums advances. When first is
        /// 1, data comes from the network; any other value uses the lists cached on App. The method
        /// returns if depnums is already the page being loaded.
        /// </summary>
        private async Task ReNewNewsAsync(bool v, int first)
        {
            a1.Opacity= 1;

            RestService restService = new RestService();
            if (v)
            {
                TopNews.Clear();
                TopImgNews.Clear();
                TopTJNewss.Clear();
                depnums = 0;
                turn = 0;
                adnums = 0;
                sp = 10000;
            }
            else
            {
                depnums++;
            }

            if (loadingDep == depnums)
            {
                return;
            }
            loadingDep = depnums;
            if (first == 1)
            {
                string url1 = "https://www.newsportal.example/melretro/Sys/First/OuterRequest?Nums=3&Dep=" + depnums.ToString() + "&AppId=" + App.Func + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
                NewsList = await restService.GetOutJsonAsync(url1);
            }
            else
            {
                NewsList = App.NewsList;
            }
            // Pinned items are those with I7 == 1 and I8 == 1, sorted by I4 and then by S2
            // descending.
            IList<OutJson> outJsons0 = NewsList.Where(o => o.I7 == 1 && o.I8 == 1).OrderBy(o => o.I4).ThenByDescending(p => p.S2).ToList();
            foreach (OutJson one in outJsons0)
            {
                OutJson outJson1 = new OutJson();
                Tools.PCopy(one, outJson1);
                TopNews.Add(outJson1);
            }
            // Row 0 fits the pinned rows plus 10 units of padding.
            Gtop.RowDefinitions[0].Height = samp.RowHeight * TopNews.Count + 10;
            if (first == 1)
            {
                // Carousel items are fetched only while PicNewsList is empty, so later full
                // reloads reuse the first result.
                if (PicNewsList == null || PicNewsList.Count == 0)
                {
                    string url1 = "https://www.newsportal.example/melretro/Sys/First/OuterRequest?Nums=18&Dep=0&AppId=" + App.Func + "&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";

                    PicNewsList = await restService.GetOutJsonAsync(url1);
                }
            }
            else
            {
                PicNewsList = App.PicNewsList;
            }
            // At most 10 carousel items are shown, with titles cut at 12 characters.
            foreach (OutJson one in PicNewsList.Take(10).ToList())
            {
                OutJson outJson1 = new OutJson();
                Tools.PCopy(one, outJson1);
                outJson1.S1 = outJson1.S1.Length > 12 ? outJson1.S1.Substring(0, 12) + "..." : outJson1.S1;
                if (outJson1.S4 == null || outJson1.S4 == "")
                {
                    outJson1.S4 = "Logo0.png";
                }
                else
                {
                    if (!outJson1.S4.StartsWith("http"))
                    {
                        outJson1.S4 = "https://www.newsportal.example/melretro" + (outJson1.S4.LastIndexOf('.') < 2 ? outJson1.S4 : outJson1.S4.Substring(0, outJson1.S4.LastIndexOf('.') - 2) + outJson1.S4.Substring(outJson1.S4.LastIndexOf('.')));
                    }
                }
                // The carousel caption shows I6 followed by a suffix character, while feed items
                // at 405 show only the number.
                outJson1.S10 = outJson1.I6.ToString()+"评";
                TopImgNews.Add(outJson1);
            }
            
            // Remembers the pinned ids; Renews also uses them to exclude items from its pages.
            vss = outJsons0.Select(o => o.Id).ToList();
            IList<OutJson> outJsons2 = NewsList.Where(o => o.I1 != 3 && o.I1 != 5 && o.I1 != 6 &&o.I15 == 0 && vss.Contains(o.Id) == false).Take(SubNums).OrderBy(o => o.I4).ThenByDescending(p => p.S2).ToList();
            if (first == 1)
            {
                string url = "https://www.newsportal.example/melretro/Sys/First/OuterRequest?Nums=28&Dep=" + depnums.ToString() + "&AppId=" + App.Func + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
                // Refreshes the shared ad list that both feed loaders draw ads from by index
                // adnums.
                App.AdList = await restService.GetOutJsonAsync(url);
            }
            else
            {
                NewsList = App.AdList;
            }
            foreach (OutJson one in outJsons2)
            {
                // The first ad's I5 sets the gap before the first ad, and its I6 sets every gap
                // after that. With I5 = 3 and I6 = 5, the feed runs items 1–3, ad, items 4–8, ad.
                // Once the ads run out, turn still resets, but no ad is added.
                if (App.AdList.Count > 0 && sp == 10000)
                {
                    sp = App.AdList[0].I5;
                }
                if (turn >= sp)
                {
                    if (App.AdList.Count > 0)
                    {
                        sp = App.AdList[0].I6;
                    }
                    turn = 0;
                    if (adnums < App.AdList.Count)
                    {
                        OutJson outJson1 = new OutJson();
                        Tools.PCopy(App.AdList[adnums], outJson1);
                        outJson1.S1 = outJson1.S1.Length > 32 ? outJson1.S1.Substring(0, 32) + "..." : outJson1.S1;
                        if (outJson1.S4 == null || outJson1.S4 == "")
                        {
                            outJson1.S4 = "Logo0.png";
                        }
                        else if (!outJson1.S4.StartsWith("http"))
                        {
                            outJson1.S4 = "https://www.newsportal.example/melretro" + (outJson1.S4.LastIndexOf('.') < 2 ? outJson1.S4 : outJson1.S4.Substring(0, outJson1.S4.LastIndexOf('.') - 2) + outJson1.S4.Substring(outJson1.S4.LastIndexOf('.')));
                        }
                        
                        TopTJNewss.Add(outJson1);
                        
                        adnums++;
                    }
                }
                OutJson outJson2 = new OutJson();
                Tools.PCopy(one, outJson2);
                outJson2.S1 = outJson2.S1.Length > 32 ? outJson2.S1.Substring(0, 32) + "..." : outJson2.S1;
                if (outJson2.S4 == null || outJson2.S4 == "")
                {
                    outJson2.S4 = "Logo0.png";
                }
                else if (!outJson2.S4.StartsWith("http"))
                {
                    outJson2.S4 = "https://www.newsportal.example/melretro/" + outJson2.S4;
                }
                outJson2.S10 = outJson2.I6.ToString();
                TopTJNewss.Add(outJson2);

                turn++;
            }
            
            
            // Row 3 grows to count × RowHeight so that the whole feed is laid out inside the page.
            Gtop.RowDefinitions[3].Height = TopTJNewss.Count * samp2.RowHeight;
            a1.Opacity = 0;
            loadingDep = -1;
        }

        private void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var tappedItem = e.SelectedItem;

            if (tappedItem == null)
                return;
        }

        /// <summary>
        /// An item with I15 == 0 opens its detail page, and the item with I15 == 1 and Id == 1
        /// opens ZHLevel1. Any other item follows the same I2 routing as the carousel, minus case 7
        /// and without stopping the timer.
        /// </summary>
        private void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson tappedItem = e.Item as OutJson;
            if (tappedItem.I15 == 0)
            {
                Navigation.PushAsync(new NewsDetail(tappedItem.Id, tappedItem.S7));
            }
            else if (tappedItem.I15 == 1 && tappedItem.Id == 1)
            {
                Navigation.PushAsync(new ZHLevel1());
            }
            else
            {
                if (tappedItem.I4 == 1 && App.SysSetting.Id == 0)
                {
                    _mainPage.DA("该功能需要登录APP！");
                    return;
                }
                if (tappedItem.I2 == 1)
                {
                    Navigation.PushAsync(new NewsDetail(tappedItem.I3, tappedItem.S7));
                }
                else if (tappedItem.I2 == 2)
                {
                    _mainPage.RunFunc(tappedItem.I3);
                    if (App.FuncList.Count(o => o.LabNew3 == tappedItem.I3.ToString()) == 0)
                    {
                        _mainPage.Running(tappedItem.I3);
                    }
                    else
                    {
                        _mainPage.Running1(tappedItem.I3);
                    }
                }
                else if (tappedItem.I2 == 3)
                {
                    Navigation.PushAsync(new WLs(tappedItem.S1, tappedItem.S5));
                }
                else if (tappedItem.I2 == 4)
                {
                    Navigation.PushAsync(new Ads(tappedItem));
                }
                else if (tappedItem.I2 == 5)
                {

                    Navigation.PushAsync(new ActionsPage(tappedItem));
                }
                else if (tappedItem.I2 == 6)
                {
                    // Mutates the tapped feed item in place before it is passed to DSOnline.
                    tappedItem.Id = tappedItem.I3;
                    tappedItem.S5 = tappedItem.S8;
                    tappedItem.S6 = tappedItem.S9;
                    Navigation.PushAsync(new DSOnline(tappedItem));
                }
            }
        }
        /// <summary>
        /// Requests the result for news Id with the current user's SysSetting.Id. A non-success
        /// status skips parsing, and the empty catch discards any exception.
        /// </summary>
        public async Task runningnpAsync(int Id)
        {
            string url = "https://www.newsportal.example/melretro/Sys/First/GetNewsResult?Oid=" + App.SysSetting.Id + "&NewsId=" + Id + "&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";
            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    List<OutJson> outJsons0 = JsonConvert.DeserializeObject<List<OutJson>>(responseString);
                }
            }
            catch { }
        }
        /// <summary>
        /// Advances the carousel by one and wraps from the last item to 0; for example, with 4
        /// items, position 3 goes to 0. If the carousel is empty and no load is running, the timer
        /// is disposed, which ends auto-scroll for this view.
        /// </summary>
        public void Timer_Tick(object sender, EventArgs e)
        {
            if(this.TopImgNews.Count>0)
            { 
            var curr = this.samp1.Position;
            var next = ((curr != this.TopImgNews.Count - 1)? (curr + 1): 0);
            Device.BeginInvokeOnMainThread(() => this.samp1.ScrollTo(next, position: ScrollToPosition.MakeVisible, animate: true));
            }
            else if (loadingDep == -1)
            {
                timer.Dispose();
            }
        }

        private void samp_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson outJson = e.Item as OutJson;
            // Opens the tapped pinned item by its own Id, with S7 passed along.
            Navigation.PushAsync(new NewsDetail(outJson.Id, outJson.S7));
        }

        public void OnDelete(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            // CommandParameter is matched against Id text. The item leaves only the displayed
            // feed; nothing is removed on the server or from the cached lists.
            OutJson one = TopTJNewss.SingleOrDefault(o=>o.Id.ToString()==mi.CommandParameter.ToString());
            if (one != null)
            {
                TopTJNewss.Remove(one);
            }
        }

        private void samp_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
        

        /// <summary>
        /// Loads more when the view is within 20 units of the bottom; for example, ContentSize
        /// 3000, Height 800 and ScrollY 2185 give 15. The handler detaches for RefreshDuration
        /// seconds, so scroll events during that time are ignored.
        /// </summary>
        private async void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            sv1.Scrolled -= ScrollView_Scrolled;
            if ((sv1.ContentSize.Height - sv1.Height - sv1.ScrollY) < 20)
            {
                Renews();
                await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
            }
            sv1.Scrolled += ScrollView_Scrolled;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            string Id = (sender as ImageButton).ClassId;
            // The ImageButton's ClassId carries the feed item's Id as text; SingleOrDefault
            // returns null when no item matches.
            var oj = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == Id);
            Navigation.PushAsync(new NewsDetail(oj.Id, oj.S7));
        }
    }
}
