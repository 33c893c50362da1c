/*
 * Shows a paged list of items fetched as JSON from a web endpoint, with pull-to-refresh, loading
 * more near the bottom of the scroll, local deletion and navigation to detail and comment pages.
 * ReNewNewsAsync is the single loader: a true argument clears the list and restarts at page 0,
 * false asks for the next page. The refresh and scroll handlers detach each other while they run
 * so their own changes to the refresh state do not fire them again. canLoadMore, loadingDep and
 * depnums are the shared paging state that these handlers and the loader read and reset.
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
namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BPView : ContentView
    {
        private RestService restService = new RestService();
        /// <summary>
        /// Upper limit on items added to TopTJNewss per load; the request itself asks for 22.
        /// </summary>
        private int SubNums = 20;
        private int _id;
        private string _titl = "";
        /// <summary>
        /// Holds the page index a load started with and is set back to -1 when the load finishes.
        /// </summary>
        private int loadingDep = -1;
        private bool canLoadMore = true;
        const int RefreshDuration = 2;
        /// <summary>
        /// Page index sent as the Dep query value: 0 on a fresh load, plus one for each further
        /// page.
        /// </summary>
        private int depnums = 0;
        private bool isRefreshing = false;
        private bool isLVRefreshing = false;
        //定义一个可监测data变动的变量data
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        public bool IsRefreshing
        {
            get => isRefreshing;
            set { isRefreshing = value; }
        }
        public bool IsLVRefreshing
        {
            get => isLVRefreshing;
            set { isLVRefreshing = value; }
        }
        public BPView(int Id, string titl)
        {
            TopTJNewss = new ObservableCollection<OutJson>();
            InitializeComponent();
            // a1 works as a busy indicator: its opacity is 1 while loading and 0 afterwards.
            a1.Opacity = 1;
            _id = Id;
            _titl = titl;
            ReNewNewsAsync(true);
            samp2.ItemsSource = TopTJNewss;
            if (App.SysSetting.Id==0)
            {
                ShareF.IsVisible = false;
            }
            // The web view is filled only when Id is below 20; otherwise its container stays
            // hidden.
            if (Id < 20)
            {
                ShareF1.IsVisible = true;
                webView.Source = "https://www.news-portal.example/newsapp/sys/first/DSOnline?Id=" + _id;
            }
            else
            {
                ShareF1.IsVisible = false;
            }   
        }
        async Task ReNewNewsAsync(bool state)
        {
            a1.Opacity = 1;
            // A call returns at once, without reloading, when loadingDep equals the current page
            // index.
            if (loadingDep == depnums)
            {
                                return;
            }
            loadingDep = depnums;
            if(state)
            {
                TopTJNewss.Clear();
                depnums = 0;
            }
            else
            {
                depnums++;
            }
            string restUrl = "https://www.news-portal.example/newsapp/Sys/First/OuterRequest?Nums=22&Dep=" + depnums + "&AppId="+ App.Func + "&Act="+ App.SysSetting.Id + "&Func="+ _id + "&StartDate=2000-1-1&EndDate=2000-1-1";
            try
            {
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.GetAsync(restUrl);//异步方式发起请求
                if (response.IsSuccessStatusCode)//请求成功
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Keeps entries whose D6 is 0, ordered by I4 ascending and then S2 descending.
                    var oneuse = JsonConvert.DeserializeObject<List<OutJson>>(content).Where(o => o.D6 == 0).OrderBy(o => o.I4).ThenByDescending(p => p.S2).ToList();
                    if (state)
                    {
                        TopTJNewss.Clear();
                    }
                    int added = 0;
                    foreach (var one in oneuse)
                    {
                        // Skips any Id already in the list, so OnDelete's SingleOrDefault finds at
                        // most one match, and stops adding after SubNums items even if more
                        // arrived.
                        if (TopTJNewss.Count(o => o.Id == one.Id) == 0 && added < SubNums)
                        {
                            OutJson otj = new OutJson();
                            Tools.PCopy(one, otj);
                            long phonenum = 0;
                            // An 11-character numeric S9 keeps its first 3 and last 4 characters
                            // with four asterisks between, e.g. 13812345678 becomes 138****5678.
                            if(long.TryParse(otj.S9, out phonenum) && otj.S9.Length==11)
                            {
                                otj.S9 = (otj.S9).Substring(0, 3) + "****" + (otj.S9).Substring(7);
                            }
                            // Titles longer than 32 characters are cut to 32 and get "..."
                            // appended; shorter ones stay unchanged.
                            otj.S1 = otj.S1.Length > 32 ? otj.S1.Substring(0, 32) + "..." : otj.S1;
                            // An empty S4 gets a bundled default image; a value not starting with
                            // "http" is treated as relative and gets the site prefix.
                            if (otj.S4 == null || otj.S4 == "") {otj.S4 = "user1.png"; }
                            else if (!otj.S4.StartsWith("http"))
                            {
                                otj.S4 = "https://www.news-portal.example/newsapp/" + otj.S4;
                            }
                            otj.S10 = otj.I6.ToString();
                            TopTJNewss.Add(otj);
                            added++;
                        }
                    }  
                }

            }
            catch
            {
                // Any failure, whether network, parse or a null field, is reported with an alert;
                // the paging flags below are still reset afterwards.
                await Application.Current.MainPage.DisplayAlert("", "加载失败！", "确定");
            }
            canLoadMore = true;
            loadingDep = -1;
            a1.Opacity = 0;
        }
        public void OnDelete(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            // Ids and the menu item's CommandParameter are compared as strings; the item is
            // removed from the local list only.
            OutJson remnew = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == mi.CommandParameter.ToString());
            if(remnew != null)
            {
                TopTJNewss.Remove(remnew);
            }
        }
        void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
        }

        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson aItem = e.Item as OutJson;
            Navigation.PushAsync(new BPNewsPage(aItem.Id,aItem.S7,aItem.D5,aItem.B6));

        }
        async void samp2_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRefreshing")
            {
                // Both handlers are detached first so that setting sampRF.IsRefreshing to false
                // below does not start this handler again.
                sv1.Scrolled -= ScrollView_Scrolled;
                sampRF.PropertyChanged -= samp2_PropertyChanged;
                if (sampRF.IsRefreshing)
                {
                    IsLVRefreshing = true;
                    await ReNewNewsAsync(true);
                    // Keeps the refresh spinner up for RefreshDuration seconds after the reload
                    // finishes.
                    await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
                    IsLVRefreshing = false;
                }

                sampRF.IsRefreshing = false;
                sampRF.PropertyChanged += samp2_PropertyChanged;
                sv1.Scrolled += ScrollView_Scrolled;
            }
        }

        void ImageButton_Clicked(object sender, EventArgs e)
        {
        }


        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {
        }

        void  ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            sv1.Scrolled -= ScrollView_Scrolled;
            sampRF.PropertyChanged -= samp2_PropertyChanged;
            // Fires when less than 200 units of content remain below the visible area, e.g.
            // content 3000, view 800, ScrollY 2050 gives 150.
            if (sv1.ContentSize.Height - sv1.Height - sv1.ScrollY < 200)
            {
                if (canLoadMore)
                {
                    // canLoadMore blocks further page loads from scroll events until
                    // ReNewNewsAsync sets it true again at its end.
                    canLoadMore = false;
                    ReNewNewsAsync(false);
                    Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
                }
            }
            sampRF.PropertyChanged += samp2_PropertyChanged;
            sv1.Scrolled += ScrollView_Scrolled;
        }


        void samp2_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {


            // Asks for the next page when the list's last item comes into view.
            if (e.Item == TopTJNewss[TopTJNewss.Count -1])
            {
                ReNewNewsAsync(false);
            }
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
        private void TapGestureRecognizerP_Tapped(object sender, EventArgs e)
        {
            // Opens the comment page for this view's title and id.
            Navigation.PushAsync(new CommPage(_titl,_id));
        }

        private void TapGestureRecogniM_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CommPage(_titl,_id));
        }
    }
}
