/*
 * Shows the news for one category id: a top carousel (samp) of up to five items and a list (samp2)
 * that grows in pages, both filled from RestService through ReNewNewsAsync. The constructor puts
 * weather in the header and starts a full load. Pulling sampRF reloads from page 0, and scrolling
 * sv1 near its bottom requests the next page. loadingDep, depnums and canLoadMore are shared by
 * these paths to pace the loads. Tapping a list item or the carousel button opens NewsPage with
 * the item's Id and S7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using SelmeLio.Models;
using SelmeLio.Services;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views.Options;
using System.ComponentModel;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Branchs : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Category id from the constructor, sent as the Func query parameter.
        /// </summary>
        int _id = 0;
        RestService restService = new RestService();
        public ObservableCollection<OutJson> TopImgNews { get; private set; }
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        const int RefreshDuration = 2;
        bool isRefreshing;



        int SubNums = 20;                     //列表显示一次载入数量    
        int DisplayTopImgNums = 5;            //显示Top5或更少
        /// <summary>
        /// Value of depnums at the start of the running load, or -1 when no load is running;
        /// depnums is the page number last requested.
        /// </summary>
        int loadingDep = -1;
        int depnums = 0;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { isRefreshing = value; }
        }
        bool isLVRefreshing;
        public bool IsLVRefreshing
        {
            get { return isLVRefreshing; }
            set { isLVRefreshing = value; }
        }
        bool canLoadMore = true;
        public Branchs(int Id, string name)
        {
            TopImgNews = new ObservableCollection<OutJson>();
            TopTJNewss = new ObservableCollection<OutJson>();
            InitializeComponent();
            Weather weather = restService.GetWeather();
            LabTop.Text = weather.area + "\n" + weather.temperature + "℃";
            ImgTop.Source = "W"+weather.weather_code;
            _id = Id;

            // Not awaited, so Title is set while the fetch is still running.
            ReNewNewsAsync(true);
            Title = name;
        }
        async Task ReNewNewsAsync(bool state)
        {
            a1.Opacity = 1;
            // Returns early only when loadingDep equals depnums; loadingDep takes depnums as it
            // was on entry and goes back to -1 at the end.
            if (loadingDep == depnums) return;
            loadingDep = depnums;

            // true means a full reload: the list is cleared and paging restarts at page 0; false
            // asks for the next page.
            if (state)
            {
                TopTJNewss.Clear();
                depnums = 0;
            }
            else
            {
                depnums++;
            }
            // Dep carries the page number, Func the category id and StartDate the current time.
            var list = await restService.GetOutJsonAsync(@"https://news.example/melretro/Sys/First/OuterRequest?Nums=3&Dep=" + depnums + "&AppId=" + App.Func + "&Act=0&Func=" + _id.ToString() + "&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1");
            // Sorted by I4 ascending, then S2 descending; the carousel takes the first five and
            // the list uses the whole sorted result.
            var alltop = list.OrderBy(o => o.I4).ThenByDescending(p => p.S2).Take(DisplayTopImgNums).ToList();
            var Idss = alltop.Select(o => o.Id).ToList();
            var items = list.OrderBy(o => o.I4).ThenByDescending(p => p.S2).ToList();

            // The carousel is rebuilt only on a full reload; appended pages leave it as it is.
            if (state)
            {
                TopImgNews.Clear();
                // With nothing to show, the carousel is collapsed to zero height and sl1 loses its
                // margin.
                if (alltop.Count == 0)
                {
                    samp.HeightRequest = 0;
                    sl1.Margin = 0;
                }
                else
                {
                    foreach (var one in alltop)
                    {
                        OutJson one3 = new OutJson();
                        Tools.PCopy(one, one3);
                        // Titles longer than 12 characters are cut to 12 and followed by "...".
                        one3.S1 = one3.S1.Length > 12 ? one3.S1.Substring(0, 12) + "..." : one3.S1;
                        if (one3.S4 == null || one3.S4 == "")
                        {
                            one3.S4 = "Logo0.png";
                        }
                        else
                        {
                            // Relative paths get the site prefix, and when the last '.' is at
                            // index 2 or later the two characters before it are dropped:
                            // "/img/a_s.jpg" becomes "/img/a.jpg".
                            if (!one3.S4.StartsWith("http"))
                            {
                                one3.S4 = "https://news.example/melretro" + (one3.S4.LastIndexOf('.') < 2 ? one3.S4 : one3.S4.Substring(0, one3.S4.LastIndexOf('.') - 2) + one3.S4.Substring(one3.S4.LastIndexOf('.')));
                            }

                        }
                        // S10 holds I6 as text.
                        one3.S10 = one3.I6.ToString();
                        TopImgNews.Add(one3);
                    }
                }
            }
            int loaded = 0;
            foreach (var one in items)
            {
                // Skips items whose Id is already listed and adds at most SubNums (20) new items
                // per call.
                if (TopTJNewss.Count(o => o.Id == one.Id) == 0 && loaded < SubNums)
                {
                    OutJson one2 = new OutJson();
                    Tools.PCopy(one, one2);
                    one2.S1 = one2.S1.Length > 32 ? one2.S1.Substring(0, 32) + "..." : one2.S1;

                    if (one2.S4 == null || one2.S4 == "")
                    {
                        one2.S4 = "Logo0.png";
                    }
                    else
                    {
                        if (!one2.S4.StartsWith("http"))
                        {
                            // List images keep the full file name and are joined with a slash,
                            // unlike the carousel paths.
                            one2.S4 = "https://news.example/melretro/" + one2.S4;
                        }

                    }
                    one2.S10 = one2.I6.ToString();
                    TopTJNewss.Add(one2);
                    loaded++;

                }
            }

            var Idw2 = TopTJNewss.Select(o => o.Id).ToList();
            // Re-enables scroll paging and marks the page as idle.
            canLoadMore = true;
            a1.Opacity = 0;
            loadingDep = -1;
        }

        //更多处理    
        public void OnMore(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            DisplayAlert("More Context Action", mi.CommandParameter + " more context action", "确定");
        }

        //删除条目    
        public void OnDelete(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            // Matches the Id as a string against CommandParameter; SingleOrDefault throws if two
            // listed items share that Id.
            OutJson one = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == mi.CommandParameter.ToString());
            if (one != null)
                TopTJNewss.Remove(one);
        }

        //单行选中处理    
        void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
        }
        //单行点击处理    
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson info = (e.Item as OutJson);
            Navigation.PushAsync(new NewsPage(info.Id, info.S7));

        }



        private async void samp2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both handlers are detached while the refresh runs, so setting IsRefreshing to false
            // below does not re-enter this method and scrolling cannot start a page load
            // meanwhile.
            if (e.PropertyName == nameof(RefreshView.IsRefreshing))
            {
                sv1.Scrolled -= ScrollView_Scrolled;
                sampRF.PropertyChanged -= samp2_PropertyChanged;
                if (sampRF.IsRefreshing)
                {
                    IsLVRefreshing = true;

                    await ReNewNewsAsync(true);
                    // IsLVRefreshing stays true for RefreshDuration seconds after the reload
                    // finishes.
                    await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
                    IsLVRefreshing = false;
                }

                sampRF.IsRefreshing = false;
                sampRF.PropertyChanged += samp2_PropertyChanged;
                sv1.Scrolled += ScrollView_Scrolled;
            }
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Opens the item the carousel is currently showing.
            OutJson info = (samp.CurrentItem as OutJson);
            Navigation.PushAsync(new NewsPage(info.Id, info.S7));
        }
        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {

        }

        protected override void OnAppearing()
        {
            // Bound on every appearance.
            samp.ItemsSource = TopImgNews;
            samp2.ItemsSource = TopTJNewss;

            a1.Opacity = 0;
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            sv1.Scrolled -= ScrollView_Scrolled;
            sampRF.PropertyChanged -= samp2_PropertyChanged;
            // Loads when within 200 units of the bottom: content 3000, view 800, ScrollY 2050
            // gives 150, so the next page is requested. canLoadMore stays false until that load
            // finishes.
            if (sv1.ContentSize.Height - sv1.Height - sv1.ScrollY < 200 && canLoadMore)
            {
                canLoadMore = false;
                ReNewNewsAsync(false);
                Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
            }
            sampRF.PropertyChanged += samp2_PropertyChanged;
            sv1.Scrolled += ScrollView_Scrolled;
        }
    }


}
