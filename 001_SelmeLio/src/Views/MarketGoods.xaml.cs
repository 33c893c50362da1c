/*
 * Shows a scrolling list of market goods fetched from a web service and opens detail, ranking or
 * order pages when items are tapped. GetDataAsync fills the shared outJsons collection, which
 * OnAppearing binds to the list. Loading starts in the constructor and runs again on
 * pull-to-refresh and when the scroll view nears its bottom. Tap handlers find the tapped item
 * through a control's ClassId holding its Id.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketGoods : ContentPage
    {
        /// <summary>
        /// Created before InitializeComponent so it exists before any load adds to it; items are
        /// replaced, never re-created.
        /// </summary>
        public ObservableCollection<OutJson> outJsons { get; private set; }
        /// <summary>
        /// Seconds the scroll handler waits after starting a load.
        /// </summary>
        private const int RefreshDuration = 2;
        private bool isRefreshing = false;
        private bool isLVRefreshing = false;
        public bool IsRefreshing { get => isRefreshing; set { isRefreshing = value; }}

        public bool IsLVRefreshing { get => isLVRefreshing; set { isLVRefreshing = value; } }
        RestService restService = new RestService();
        public MarketGoods()
        {
            outJsons = new ObservableCollection<OutJson>();
            InitializeComponent();
            GetDataAsync(true);
        }

        /// <summary>
        /// Detaches itself before resetting sampRF.IsRefreshing, so that reset does not call this
        /// handler again; it reattaches at the end.
        /// </summary>
        private void samp2_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRefreshing")
            {
                sampRF.PropertyChanged -= samp2_PropertyChanged;
                if (sampRF.IsRefreshing)
                {
                    IsLVRefreshing = true;
                    GetDataAsync(true);
                    IsLVRefreshing = false;
                }
                sampRF.IsRefreshing = false;

                sampRF.PropertyChanged += samp2_PropertyChanged;
            }
        }

        private async void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Detached while deciding and waiting, so scroll events in that span start no extra
            // loads.
            sv1.Scrolled -= ScrollView_Scrolled;
            
            // Distance left to the bottom, e.g. content 1000, view 600, ScrollY 385 gives 15,
            // which is under 20 and triggers a load.
            if (sv1.ContentSize.Height - sv1.Height - sv1.ScrollY < 20)
            {
                GetDataAsync(true);
                await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
                
            }

            sv1.Scrolled += ScrollView_Scrolled;
        }

        /// <summary>
        /// Requests fifteen items with the current time as StartDate, then copies each result into
        /// a new OutJson and adjusts its display fields before adding it.
        /// </summary>
        private async Task GetDataAsync(bool clear)
        {
            var items = await restService.GetOutJsonAsync("https://www.newsportal.example/app/Sys/First/OuterRequest?Nums=15&Dep=0&AppId="+App.Func.ToString()+"" +
                "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1");
            if (clear) outJsons.Clear();
            foreach (OutJson ss in items)
            {
                OutJson o = new OutJson();
                Tools.PCopy(ss, o);
                // A 40-character title becomes its first 32 characters plus "...", 35 in all.
                o.S1 = o.S1.Length>32? o.S1.Substring(0, 32)+"...": o.S1;
                // Empty or null image paths get a bundled image; relative paths get the site
                // prefix; paths starting with "http" stay as they are.
                if (o.S4 == null || o.S4 == "") o.S4 = "BRATEVEX.png";
                else if(!o.S4.StartsWith("http")) o.S4 = "https://www.newsportal.example/app/" + o.S4;
                // The cast drops the fraction, e.g. 12.9 becomes "12".
                o.S14 = ((int)o.D1).ToString();
                o.S15 = "剩余：" + o.I2.ToString();
                outJsons.Add(o);
            }
            // Sizes the grid row to fit every item, e.g. 15 items at 100 each give 1500.
            Gtop.RowDefinitions[2].Height = outJsons.Count * samp.RowHeight;
        }
        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            a1.Opacity = 0;
        }
        private void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as OutJson;
            Navigation.PushAsync(new Goods(item));
        }

        public void OnSearchBarButtonPressed(Object sender, EventArgs e)
        {

        }

        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = samp.SelectedItem as OutJson ;
            Navigation.PushAsync(new ZHLevel3(item.Id, item.S1));
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // ClassId holds the item's Id; Single throws unless exactly one loaded item has that
            // Id.
            int Id = int.Parse((sender as ImageButton).ClassId);
            var goods = outJsons.Single(o => o.Id == Id);
            Navigation.PushAsync(new Goods(goods));
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            int Id = int.Parse((sender as Grid).ClassId);
            var goods = outJsons.Single(o => o.Id == Id);
            Navigation.PushAsync(new MarketJB(goods.Id,goods.S1));
        }

        private void dhjl_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new GoodsOrdersList());

        }

        private void bt_Clicked(object sender, EventArgs e)
        {
            int ss = int.Parse((sender as Button).ClassId);
        }
    }
}
