/*
 * Shows a paged news search inside a view. ReNewNewsAsync requests one page from the portal with
 * the keyword and filter id. It rebuilds TopImgNews from the first five results, and it fills or
 * extends TopTJNewss, the source of list samp2. Pull-to-refresh reloads from page zero. Reaching
 * the last list row requests the next page. Taps on a list row or a headline label open
 * NewsDetail.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchNews : ContentView
    {
        /// <summary>
        /// Filter id sent as Func in the request query.
        /// </summary>
        private int _id = 0;
        private const int RefreshDuration = 2;
        bool isLVRefreshing = false;
        RestService restService = new RestService();
        public ObservableCollection<OutJson> TopImgNews { get; private set; }
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }

        string _keyword = "";
        /// <summary>
        /// Most rows one ReNewNewsAsync call may add to TopTJNewss.
        /// </summary>
        int SubNums = 20;
        /// <summary>
        /// Page index sent as Dep. It is reset to 0 on a full refresh and grows by one per
        /// load-more.
        /// </summary>
        int depnums = 0;
        /// <summary>
        /// How many of the first sorted results go to TopImgNews.
        /// </summary>
        int DisplayTopImgNums = 5;
        public SearchNews(int Id, string keyword)
        {
            TopImgNews = new ObservableCollection<OutJson>();
            TopTJNewss = new ObservableCollection<OutJson>();

            InitializeComponent();
            a1.Opacity = 1;//启动立即显示。
            _id = Id;
            _keyword = keyword;
            ReNewNewsAsync(true);
            samp2.ItemsSource = TopTJNewss;
        }

        private void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = e.SelectedItem;
        }
        /// <summary>
        /// 刷新新闻列表。
        /// </summary>
        /// <param name="state">是否清空原有列表。</param>
        private async Task ReNewNewsAsync(bool state)
        {
            a1.Opacity = 1;//启动立即显示。
            // true starts again at page 0. false moves on, so three load-mores after a refresh ask
            // for Dep=3.
            depnums = state ? 0 : depnums + 1;
            // The keyword is escaped so spaces or & cannot break the query. A null keyword is sent
            // as empty.
            string url = "https://news.example/portal/Sys/First/RunDateResult?Nums=1&Dep=" + depnums + "&AppId=" + App.Func.ToString() +
                         "&Act=0&Func=" + _id.ToString() + "&w1=" + Uri.EscapeDataString(_keyword ?? "") + "&w2=&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
            var results = await restService.GetOutJsonAsync(url);

            // Results are ordered by I4 ascending, then S2 descending. The first five of that
            // order become the headline items.
            var topImgItems = results.OrderBy(o => o.I4).ThenByDescending(p => p.S2).Take(DisplayTopImgNums).ToList();
            List<int> topImgIds = topImgItems.Select(o => o.Id).ToList();

            var sortedResults = results.OrderBy(o => o.I4).ThenByDescending(p => p.S2).ToList();

            // Headlines are always replaced, even when paging, so they show only the latest page.
            TopImgNews.Clear();
            if (topImgItems.Count != 0)
            {
                foreach (var one in topImgItems)
                {
                    OutJson item1 = new OutJson();
                    // Each result is copied into a new object before it is edited, so the changed
                    // titles and paths stay off the fetched object.
                    Tools.PCopy(one, item1);
                    //标题太长时截断
                    item1.S1 = item1.S1.Length > 20 ? item1.S1.Substring(0, 20) + "..." : item1.S1;
                    //修改图片地址
                    if (item1.S4 == null || item1.S4 == "")
                    {
                        item1.S4 = "Logo0.png";
                    }
                    else
                    {
                        if (!item1.S4.StartsWith("http"))
                        {
                            item1.S4 = "https://news.example/portal" + (item1.S4.LastIndexOf('.') < 2 ? item1.S4 : item1.S4.Substring(0, item1.S4.LastIndexOf('.') - 2) + item1.S4.Substring(item1.S4.LastIndexOf('.')));
                        }
                    }
                    item1.S10 = item1.I6.ToString();
                    TopImgNews.Add(item1);
                }
            }
            // The list is only cleared on a full refresh. A load-more appends to the rows already
            // shown.
            if (state)
                TopTJNewss.Clear();
            int addnums = 0;
            foreach (OutJson one in sortedResults)
            {
                // An Id already in the list is skipped, and the loop stops adding once 20 rows are
                // taken.
                if (TopTJNewss.Count(o => o.Id == one.Id) == 0 && addnums < SubNums)//去除重复数据
                {
                    OutJson item1 = new OutJson();
                    Tools.PCopy(one, item1);
                    item1.S1 = item1.S1.Length > 32 ? item1.S1.Substring(0, 32) + "..." : item1.S1;
                    if (item1.S4 == null || item1.S4 == "")
                    {
                        item1.S4 = "Logo0.png";
                    }
                    else
                    {
                        if (!item1.S4.StartsWith("http"))
                        {
                            // List rows keep the relative path whole and join it with a slash,
                            // unlike the headline rule above.
                            item1.S4 = "https://news.example/portal/" + item1.S4;
                        }
                    }
                    item1.S10 = item1.I6.ToString();
                    TopTJNewss.Add(item1);
                    addnums = addnums + 1;
                }
            }
            List<int> listedIds = TopTJNewss.Select(o => o.Id).ToList();
            a1.Opacity = 0;
        }
        private void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var newsItem = e.Item as OutJson;
            Navigation.PushAsync(new NewsDetail(newsItem.Id, newsItem.S7));
        }

        private async void samp2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRefreshing")
            {
                // The handler is detached while it sets IsRefreshing back to false. Otherwise that
                // change would fire this handler again.
                samp2.PropertyChanged -= samp2_PropertyChanged;
                if (samp2.IsRefreshing)
                {
                    IsLVRefreshing = true;
                    await ReNewNewsAsync(true);
                    IsLVRefreshing = false;
                }
                samp2.IsRefreshing = false;
                samp2.PropertyChanged += samp2_PropertyChanged;
            }
        }

        public bool IsLVRefreshing
        {
            get { return isLVRefreshing; }
            set { isLVRefreshing = value; }
        }

        private void LoadMoreListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Only the last row appearing starts the load of the next page.
            if (e.Item == TopTJNewss[TopTJNewss.Count - 1])
            {
                a1.IsVisible = true;
                IsLVRefreshing = true;
                ReNewNewsAsync(false);
                IsLVRefreshing = false;
            }
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            return;
        }
        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
            string Id = (sender as Label).ClassId;
            // The label's ClassId holds the headline Id as text. Single needs exactly one headline
            // to match it.
            OutJson one = TopImgNews.Single(o => o.Id.ToString() == Id);
            //传递新闻ID。
            Navigation.PushAsync(new NewsDetail(one.Id, one.S7));
        }
    }
}
