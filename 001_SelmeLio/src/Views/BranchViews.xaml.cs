/*
 * Shows a paged news feed for one category id: a short image strip (TopImgNews) and a longer list
 * (TopTJNewss, bound to samp2), both filled by ReNewNewsAsync from one web request per page. The
 * constructor loads page 0. Pull-to-refresh reloads from page 0. Scrolling near the bottom, or the
 * last list item appearing, fetches the next page. All of these paths share depnums as the page
 * counter and loadingDep as a busy marker, so a request started while another is running is
 * dropped, not queued. Taps on either part open NewsDetail for the chosen item.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.CommunityToolkit.UI.Views;

using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchViews : ContentView
    {
        private int _id;
        public ObservableCollection<OutJson> TopImgNews { get; private set; }
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        const int RefreshDuration = 2;
        /// <summary>
        /// Page number sent as the Dep query value; reset to 0 on a full reload and advanced by one
        /// for each further page.
        /// </summary>
        private int depnums = 0;
        bool isRefreshing = false;
        bool isLVRefreshing = false;
        public bool IsRefreshing { get { return isRefreshing; } set { isRefreshing = value; } }
        public bool IsLVRefreshing { get { return isLVRefreshing; } set { isLVRefreshing = value; } }
        RestService restService = new RestService();
        int SubNums = 20, DisplayTopImgNums=5;
        /// <summary>
        /// -1 means idle; any other value means a load is running. Because depnums starts at 0, it
        /// is copied in, not a fixed true/false.
        /// </summary>
        int loadingDep = -1;
        bool canLoadMore = true;

        public BranchViews(int Id)
        {
            TopImgNews = new ObservableCollection<OutJson>();
            TopTJNewss = new ObservableCollection<OutJson>();
            InitializeComponent();
            a1.Opacity = 1;
            _id = Id;
            // Not awaited, so the constructor returns before the first page arrives; items show up
            // in TopTJNewss as they are added.
            ReNewNewsAsync(true);
            samp2.ItemsSource = TopTJNewss;
        }
        private async Task ReNewNewsAsync(bool state)
        {
            a1.Opacity = 1;
            // Drops overlapping calls from the scroll, item-appearing and refresh triggers.
            if (this.loadingDep != -1)
                return;
            this.loadingDep = this.depnums;

            if (state)
            {
                this.TopTJNewss.Clear();
                this.depnums = 0;
            }
            else
            {
                this.depnums += 1;
            }
            var list = await restService.GetOutJsonAsync("https://portal.example/site/Sys/First/OuterRequest?Nums=3&Dep=" + depnums + "&AppId=" + App.Func + "&Act=0&Func=" + _id + "&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1");
            // Sorted by I4 ascending, then S2 descending; the strip takes the first
            // DisplayTopImgNums (5) of that order.
            var alltop = list.OrderBy(o => o.I4).ThenByDescending(p => p.S2).Take(DisplayTopImgNums).ToList();
            var items = list.OrderBy(o => o.I4).ThenByDescending(p => p.S2).ToList();
            TopImgNews.Clear();
            if (alltop.Count != 0)
            {
                foreach (var o in alltop)
                {
                    var data = new OutJson();
                    Tools.PCopy(o, data);
                    data.S1 = data.S1.Length > 20 ? data.S1.Substring(0, 20) + "..." : data.S1;
                    if (data.S4 == null || data.S4 == "")
                        data.S4 = "Logo0.png";
                    else if (!data.S4.StartsWith("http"))
                        data.S4 = "https://portal.example/site" + (data.S4.LastIndexOf('.') < 2 ? data.S4 : data.S4.Substring(0, data.S4.LastIndexOf('.')-2) + data.S4.Substring(data.S4.LastIndexOf('.')));
                    data.S10 = data.I6.ToString();
                    TopImgNews.Add(data);
                }
            }
            if (state)
                this.TopTJNewss.Clear();
            int i = 0;
            foreach (var one in items)
            {
                // Skips Ids already in the list, so a page that overlaps earlier pages adds only
                // new items. Each call adds at most SubNums (20) items. This also keeps Ids
                // unique, which the SingleOrDefault lookup in OnDelete relies on.
                if (TopTJNewss.Count(o => o.Id == one.Id) == 0 && i < SubNums)
                {
                    var data = new OutJson();
                    Tools.PCopy(one, data);
                    data.S1 = data.S1.Length > 32 ? data.S1.Substring(0, 32) + "..." : data.S1;      
                    if (data.S4 == null || data.S4 == "")
                        data.S4 = "Logo0.png";
                    else if (!data.S4.StartsWith("http"))
                        data.S4 = "https://portal.example/site/" + data.S4;
                    data.S10 = data.I6.ToString();
                    TopTJNewss.Add(data);
                    i += 1;
                }
            }
            this.canLoadMore = true;
            // Clears the busy marker only after both collections are rebuilt.
            this.loadingDep = -1;
            a1.Opacity = 0;
        }

        public void OnDelete(object sender, EventArgs e)
        {
            var mi = (MenuItem)sender;
            // CommandParameter is matched to the item Id as text.
            var one = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == mi.CommandParameter.ToString());
            if (one != null)
                TopTJNewss.Remove(one);
        }
        void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as OutJson;
            Navigation.PushAsync(new NewsDetail(item.Id, item.S7));
        }


        async void samp2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRefreshing")
            {
                // Both handlers are detached so that setting sampRF.IsRefreshing back to false
                // does not re-enter this handler, and scrolling cannot start a page load during
                // the refresh.
                sv1.Scrolled -= ScrollView_Scrolled;
                sampRF.PropertyChanged -= samp2_PropertyChanged;
                if (sampRF.IsRefreshing)
                {
                    this.IsLVRefreshing = true;
                    await ReNewNewsAsync(true);
                    // The refresh state stays on for RefreshDuration (2) seconds after the data
                    // arrives.
                    await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
                    this.IsLVRefreshing = false;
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

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            sv1.Scrolled -= ScrollView_Scrolled;
            sampRF.PropertyChanged -= samp2_PropertyChanged;
            // Remaining scroll distance, for example 3000 content height - 800 view height - 2050
            // offset = 150, which is under 200 and so loads the next page.
            if (sv1.ContentSize.Height - sv1.Height - sv1.ScrollY < 200 && canLoadMore)
            {
                // Stays false until ReNewNewsAsync finishes, which blocks further scroll-triggered
                // loads.
                canLoadMore = false;
                 ReNewNewsAsync(false);
                Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
            }
            sampRF.PropertyChanged += samp2_PropertyChanged;
            sv1.Scrolled += ScrollView_Scrolled;
        }
        void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
            // The label's ClassId carries the item Id. Single throws if the strip no longer holds
            // that Id.
            var Id = (sender as Label).ClassId;
            var item = TopImgNews.Single(o => o.Id.ToString() == Id);
            Navigation.PushAsync(new NewsDetail(item.Id, item.S7));

        }
        private void samp2_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // Loads the next page when the last list item comes into view; the loadingDep guard
            // stops it from doubling a load the scroll handler already started.
            if (e.Item == this.TopTJNewss[TopTJNewss.Count - 1])
                ReNewNewsAsync(false);
        }
    }
}
