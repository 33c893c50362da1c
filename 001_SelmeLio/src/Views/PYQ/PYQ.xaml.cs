/*
 * Shows a feed page that downloads a list of OutJson records from a remote endpoint and sorts them
 * by their D6 value into four observable collections, which OnAppearing binds to the page's lists.
 * The constructor starts the first load with reload set, and samp2_ItemAppearing asks for further
 * pages as the last feed item scrolls into view. depnums counts pages, and loadingDep stops loads
 * from overlapping. Tap and click handlers find the tapped record by matching its Id against the
 * control's ClassId, then push a detail page. Context-menu handlers either hide a feed item
 * locally after a confirmation or send a report request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
using FFImageLoading.Svg.Forms;
using Xamarin.Essentials;
using FFImageLoading.Forms;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PYQ : ContentPage
    {
        public ObservableCollection<OutJson> TopNM { get; private set; }
        public ObservableCollection<OutJson> TopNM1 { get; private set; }
        public ObservableCollection<OutJson> TopZB { get; private set; }
        public ObservableCollection<OutJson> TopNews { get; private set; }
        /// <summary>
        /// Page index sent as the Dep query value; reset to 0 on reload and raised by one for each
        /// further page.
        /// </summary>
        private int depnums;
        RestService restService = new RestService();
        bool isRefreshing = false;
        /// <summary>
        /// Plain backing-field property; setting it raises no change notification.
        /// </summary>
        public bool IsRefreshing { get { return isRefreshing; } set { isRefreshing = value; } }

        bool isLVRefreshing = false;
        public bool IsLVRefreshing { get { return isLVRefreshing; } set { isLVRefreshing = value; } }

        /// <summary>
        /// -1 means no load is running; any other value marks a load in progress.
        /// </summary>
        private int loadingDep = -1;

        public PYQ()
        {
            InitializeComponent();
            TopNM = new ObservableCollection<OutJson>();
            TopNM1 = new ObservableCollection<OutJson>();
            TopZB = new ObservableCollection<OutJson>();
            TopNews = new ObservableCollection<OutJson>();

            // Not awaited, so the constructor returns before the first page arrives.
            RunMNAsync(true);
        }

        private async Task RunMNAsync(bool reload)
        {
            // A second call while a load is running returns at once, so scroll events cannot start
            // parallel requests or skip page numbers.
            if (loadingDep != -1) return;
            // Set before depnums changes, so it is never -1 here because depnums starts at 0 and
            // only grows.
            loadingDep = depnums;

            if (reload)
            {
                TopNM.Clear();
                TopNM1.Clear();
                TopZB.Clear();
                TopNews.Clear();
                depnums = 0;
            }
            else depnums++;

            // Only the page index, App.Func and SysSetting.Id vary between requests; the other
            // query values are fixed.
            var url = "https://news.example/app/Sys/First/OuterRequest?Nums=22&Dep=" + depnums.ToString() + "&AppId=" + App.Func.ToString() + "&Act=" + App.SysSetting.Id.ToString() + "&Func=58&StartDate=2000-1-1&EndDate=2000-1-1";
            try
            {
                HttpClient httpClient = new HttpClient();
                var httpResponseMessage = await httpClient.GetAsync(url);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var content = await httpResponseMessage.Content.ReadAsStringAsync();
                    // App.PYQ is replaced by this page's records alone, sorted descending by S2;
                    // earlier pages are not kept in it.
                    App.PYQ = JsonConvert.DeserializeObject<List<OutJson>>(content).OrderByDescending(o => o.S2).ToList();
                    // Only a reload rebuilds the three top collections; later pages add only to
                    // TopNews.
                    if (reload)
                    {
                        foreach (var one in App.PYQ.Where(o => o.D6 == 2).ToList())
                        {
                            var o1 = new OutJson();
                            Tools.PCopy(one, o1);

                            TopNM.Add(o1);
                        }
                        foreach (var one in App.PYQ.Where(o => o.D6 == 3).ToList())
                        {
                            var o1 = new OutJson();
                            Tools.PCopy(one, o1);
                            TopNM1.Add(o1);
                        }
                        // Records with D6 of 1 are taken in ascending I4 order.
                        foreach (var one in App.PYQ.Where(o => o.D6 == 1).OrderBy(o => o.I4).ToList())
                        {
                            var o1 = new OutJson();
                            Tools.PCopy(one, o1);

                            if (o1.S3 == null || o1.S3 == "")
                            {
                                o1.S3 = "user3.png";
                            }
                            else if (!o1.S3.StartsWith("http"))
                                o1.S3 = "https://news.example/app/" + o1.S3;
                            TopZB.Add(o1);
                        }
                    }
                    // Feed records are ordered by I4 ascending, then S2 descending within equal
                    // I4.
                    foreach (var one in App.PYQ.Where(o => o.D6 == 0).OrderBy(o => o.I4).ThenByDescending(o => o.S2).ToList())
                    {
                        // Skips any Id already shown, so pages that overlap add no duplicate rows.
                        if (TopNews.Count(o => o.Id == one.Id) <= 0)
                        {
                            var o1 = new OutJson();
                            Tools.PCopy(one, o1);
                            long phone = 0;

                            // Only an all-digit S9 of exactly 11 characters is masked, keeping the
                            // first three and last four digits: "12345678901" becomes
                            // "123****8901".
                            if (long.TryParse(o1.S9, out phone))
                            {
                                if (o1.S9.Length == 11)
                                    o1.S9 = o1.S9.Substring(0, 3) + "****" + o1.S9.Substring(7, 4);
                            }
                            // Same image rule as S3 above, with its own default file.
                            if (o1.S4 == null || o1.S4 == "")
                            {
                                o1.S4 = "user1.png";
                            }
                            else if (!o1.S4.StartsWith("http"))
                                o1.S4 = "https://news.example/app/" + o1.S4;
                            TopNews.Add(o1);
                        }
                    }
                    // Row 1 of the grid is collapsed once a request succeeds, whether or not it
                    // returned rows.
                    Gtop.RowDefinitions[1].Height = 0;
                }
            }
            catch (Exception e)
            {
            }
            // Reached after success, a failed status, or a caught exception, so a later load can
            // always start.
            loadingDep = -1;
        }
        private void TapGestureRecognizerComm_Tapped(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizerDZ_Tapped(object sender, EventArgs e)
        {
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            var obj = sender as Button;
            // Matches the button's ClassId against each Id as a string; the handlers below use the
            // same pattern on their own collections.
            var v = TopNM.SingleOrDefault(o => o.Id.ToString() == obj.ClassId);
            Navigation.PushAsync(new BranchPage(v.Id, v.S1));
        }

        private void Button_Clicked1(object sender, EventArgs e)
        {
            var obj = sender as Button;
            var v = TopNM1.SingleOrDefault(o => o.Id.ToString() == obj.ClassId);
            Navigation.PushAsync(new BranchPage(v.Id, v.S1));
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var obj = sender as StackLayout;
            var v = TopZB.SingleOrDefault(o => o.Id.ToString() == obj.ClassId);
            Navigation.PushAsync(new BranchPage(v.Id, v.S1));
        }

        private void samp2_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var data = e.Item as OutJson;
            // The tapped row's Id, S7, D5 and B6 are handed to the detail page.
            Navigation.PushAsync(new BPNewsPage(data.Id, data.S7, data.D5, data.B6));
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            // Sources are rebound on every appearance, so the lists follow the same collections
            // the loads fill.
            a1.IsVisible = false;

            sampUn.ItemsSource = TopNM;
            sampUn1.ItemsSource = TopNM1;
            MenuSc.ItemsSource = TopZB;
            samp2.ItemsSource = TopNews;
            // The share control shows only when SysSetting.Id is non-zero.
            if (App.SysSetting.Id == 0)
                ShareF.IsVisible = false;
            else ShareF.IsVisible = true;
        }

        private void samp2_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Reaching the current last row asks for the next page; while a load runs, the guard
            // in RunMNAsync drops the call.
            if (e.Item == TopNews[TopNews.Count - 1])
            {
                RunMNAsync(false);
            }
        }

        private void TapGestureRecognizerP_Tapped(object sender, EventArgs e)
        {
            // 58 is the same value this page sends as Func in its requests.
            Navigation.PushAsync(new CommPage("活动秀", 58));
        }


        private void ImageButton_Clicked_1(object sender, EventArgs e)
        {
            var obj = sender as ImageButton;
            var v = TopZB.SingleOrDefault(o => o.Id.ToString() == obj.ClassId);
            Navigation.PushAsync(new BranchPage(v.Id, v.S1));
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            var obj = sender as Label;
            var v = TopZB.SingleOrDefault(o => o.Id.ToString() == obj.ClassId);
            Navigation.PushAsync(new BranchPage(v.Id, v.S1));
        }

        public void OnMore(object sender, EventArgs e)
        {
            // CommandParameter must hold a boxed int or the cast throws; the task is not awaited.
            var mi = (MenuItem)sender; var v = (int)mi.CommandParameter; getLHAsync(v);
        }

        private async Task getLHAsync(int Id)
        {
            var answer = await DisplayAlert("", "确定要拉黑这个话题么？", "确定", "取消");
            if (answer)
            {
                // Removal is local only and sends no request, so the item can come back on a later
                // load.
                var v1 = TopNews.Single(o => o.Id == Id);
                var v2 = App.PYQ.SingleOrDefault(o => o.Id == Id);
                TopNews.Remove(v1);
                App.PYQ.Remove(v2);
            }
        }

        public void OnDelete(object sender, EventArgs e)
        {
            var mi = (MenuItem)sender; var v = (int)mi.CommandParameter; ReportAsync(v);
        }

        private async Task ReportAsync(int Id)
        {
            // The reported item's Id goes in the Act value, with Nums=27 and Dep fixed at 0.
            var url = "https://news.example/app/Sys/First/OuterRequest?Nums=27&Dep=0&AppId=" + App.Func.ToString() + "&Act=" + Id.ToString() + "&Func=58&StartDate=2000-1-1&EndDate=2000-1-1";

            try
            {
                HttpClient httpClient = new HttpClient();
                var httpResponseMessage = await httpClient.GetAsync(url);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var content = await httpResponseMessage.Content.ReadAsStringAsync();
                    List<OutJson> qss = JsonConvert.DeserializeObject<List<OutJson>>(content);
                    // The confirmation appears only when the first returned record has Id 1; other
                    // responses and any exception end silently.
                    if (qss != null && qss.Count() > 0 && qss[0].Id == 1)
                    {
                        await DisplayAlert("", "您的举报提交成功，请等待处理结果！", "OK");

                    }

                }
            }
            catch
            {
            }
        }


        List<int> NoticesInt = new List<int>();
        List<int> vss = new List<int>();
    }

}
