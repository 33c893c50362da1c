/*
 * Lists OutJson records fetched from a remote endpoint; the constructor's Func argument picks the
 * page title and is sent as the Func query value on every request. Renews does all loading: it
 * optionally clears TopTJNewss, fetches, skips records whose Id is already listed, caps how many
 * it adds, normalises display fields and appends the rest. Pull-to-refresh and the toolbar item
 * reload from scratch, while the last row appearing appends without clearing. TopTJNewss is bound
 * to samp2 in OnAppearing and shared by every handler, including deletion and navigation to
 * NewsDetail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Func1 : ContentPage
    {
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private const int RefreshDuration = 2;
        /// <summary>
        /// Single backing list for the view; Renews, OnDelete and the navigation handlers all read
        /// or change this same instance.
        /// </summary>
        public ObservableCollection<OutJson> TopTJNewss { get; private set; }
        private int _func;

        private bool isLVRefreshing;
        public bool IsLVRefreshing
        {
            get { return isLVRefreshing; }
            set { isLVRefreshing = value; }
        }

        /// <summary>
        /// Upper limit on records added by one Renews call, regardless of how many the server
        /// returns.
        /// </summary>
        private int SubNums = 20;
        public Func1(int Func)
        {
            TopTJNewss = new ObservableCollection<OutJson>();

            InitializeComponent();

            // Func values other than 1, 2 and 5 leave the title label as the XAML defines it.
            if (Func == 2)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    topLab.Text = "收藏";
                });
            }
            else if (Func == 1)
            {
                topLab.Text = "历史";
            }
            else if (Func == 5)
            {
                topLab.Text = "评价";
            }

            _func = Func;
            // Starts the first load immediately, before the page appears; the ItemsSource binding
            // happens later in OnAppearing.
            Renews(true);
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        protected override void OnAppearing()
        {
            samp2.ItemsSource = TopTJNewss;
            a1.IsVisible = false;
        }
        private async Task Renews(bool ren)
        {
            try
            {

                // True replaces the list (refresh); false appends to it (load more).
                if (ren)
                {
                    TopTJNewss.Clear();
                }
                var dataService = new RestService();

                var url1 = "https://www.news-portal.example/newsapp/Sys/First/OuterRequest?Nums=4&Dep=0&AppId="
                    + App.Func.ToString() + "&Act=" + App.SysSetting.Id.ToString() + "&Func=" + _func.ToString() + "&StartDate=2000-1-1&EndDate=2000-1-1";

                
                var data = await dataService.GetOutJsonAsync(url1);
                int s = 0;
                foreach (var one in data)
                {
                    // Adds a record only if its Id is not already listed and fewer than SubNums
                    // were added in this call; with 25 new records and SubNums 20, the last 5 are
                    // dropped.
                    if ((TopTJNewss.Count == 0 ? 0 : TopTJNewss.Count(o => o.Id == one.Id)) == 0 && s < SubNums)
                    {
                        var newOne = new OutJson();

                        Tools.PCopy(one, newOne);

                        // Shortens long text for display, e.g. a 40-character S1 becomes its first
                        // 32 characters plus "...".
                        newOne.S1 = (newOne.S1.Length > 32 ? newOne.S1.Substring(0, 32) + "..." : newOne.S1);
                        // An empty image path falls back to a bundled image, and a relative one
                        // gets the site's base address so it can load over the network.
                        if (newOne.S4 == null || newOne.S4 == "")
                        {
                            newOne.S4 = "Logo0.png";
                        }

                        else if (!newOne.S4.StartsWith("http"))
                        {
                            newOne.S4 = "https://www.news-portal.example/newsapp/" + newOne.S4;
                        }
                        // Stores the numeric I6 as text in S10.
                        newOne.S10 = newOne.I6.ToString();

                        TopTJNewss.Add(newOne);
                        s++;
                    }
                }

                a1.IsVisible = false;

            }
            catch
            {
                await DisplayAlert("", "加载失败！", "确定");
            }
        }
        void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var evs = e.SelectedItem;
        }

        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var ov = e.Item as OutJson;

            Navigation.PushAsync(new NewsDetail(ov.Id, ov.S7));
        }
        private void LoadMoreListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Reaching the final row triggers an append-only load.
            if (e.Item == TopTJNewss[TopTJNewss.Count - 1])
            {
                a1.IsVisible = true;
                IsLVRefreshing = true;
                Renews(false);
                IsLVRefreshing = false;
            }
        }

        private void samp2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRefreshing")
            {
                // Detaching first stops the handler from running again when it resets IsRefreshing
                // below, which raises this same event.
                samp2.PropertyChanged -= samp2_PropertyChanged;
                if (samp2.IsRefreshing)
                {
                    IsLVRefreshing = true;
                    Renews(true);
                    IsLVRefreshing = false;
                }
                samp2.IsRefreshing = false;
                samp2.PropertyChanged += samp2_PropertyChanged;
            }
        }
        private void TapGestureRecognizerTop_Tapped(object sender, EventArgs e)
        {
        }
        public void OnDelete(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);

            // Matches the record by comparing Id text with the menu item's CommandParameter; it
            // removes the record only from the local list.
            var Del = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == mi.CommandParameter.ToString());

            if (Del != null)
            {
                TopTJNewss.Remove(Del);
            }

            return;
        }
        protected override void OnDisappearing()
        {

        }
        void OnItemClicked(object sender, EventArgs e)
        {

            a1.IsVisible = true;
            Renews(true);
        }
        void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The button's ClassId carries the record Id, which is used to find the record to
            // open.
            var Id = (sender as ImageButton).ClassId;

            var ov = TopTJNewss.SingleOrDefault(o => o.Id.ToString() == Id);

            Navigation.PushAsync(new NewsDetail(ov.Id, ov.S7));
        }
    }
}
