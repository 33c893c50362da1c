/*
 * Loads a filtered list of items from a web endpoint, groups them by S7 and shows the groups in
 * the samp list. Selecting an item opens DSOnline with a copy of it. An image button first sends a
 * request for the item's Id and opens DSOnline only if the reply's Id is 0.
 */
using FFImageLoading.Svg.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DSViews : ContentView
    {
        public ObservableCollection<OutJson> outJsons { get; private set; }
        /// <summary>
        /// The constructor binds samp to this collection, so groups added to it later show up in
        /// the list.
        /// </summary>
        public ObservableCollection<FuncGroup> OutJsongs { get; private set; } = new ObservableCollection<FuncGroup>();

        private RestService restService = new RestService();
        public DSViews()
        {
            InitializeComponent();
            // This call is not awaited, so the constructor returns before the data arrives and
            // groups appear as they are added.
            GetDataAsync();
            samp.ItemsSource = OutJsongs;
            activityIndicator.Opacity = 0;

            // The handler is detached while the selection is cleared, so clearing it does not
            // trigger navigation.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged;
        }

        public async Task GetDataAsync()
        {
            outJsons = new ObservableCollection<OutJson>();
            var url = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=17&Dep=0&AppId="   + App.Func.ToString() + "&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";

            var items = new ObservableCollection<OutJson>(await restService.GetOutJsonAsync(url));
            // Only entries with I1 below 2 are kept, and outJsons holds these originals.
            items = new ObservableCollection<OutJson>(items.Where(o=>o.I1<2).ToList());
            outJsons = items;

            // Group names are collected in the order they first appear, so groups keep that order.
            List<String> groupNames = new List<string>();
            foreach (OutJson o1 in items) {
                if (!groupNames.Contains(o1.S7))
                {
                    groupNames.Add(o1.S7);
                }
            }

            foreach (var oneS in groupNames)
            {
                var outJsonsInnner = new List<OutJson>();
                foreach (OutJson o2 in items.Where(o => o.S7 == oneS).ToList())
                {
                    // Each entry is copied, so rewriting S4 does not change the entry stored in
                    // outJsons.
                    OutJson o3 = new OutJson();
                    Tools.PCopy(o2, o3);

                    if (o3.S4 == null || o3.S4 == "")
                    {
                        o3.S4 = "BRATEVEX.png";
                    }
                    else
                        if (!o3.S4.StartsWith("http"))
                    {
                        // A relative path is prefixed with the site root, and the two characters
                        // before its last dot are dropped. For example, "/img/pic_s.jpg" (dot at
                        // index 10) becomes "/img/pic.jpg". Paths whose last dot is before index 2
                        // are kept as they are.
                        o3.S4 = "https://www.newsportal.example/newsapp" + (o3.S4.LastIndexOf('.') < 2 ? o3.S4 : o3.S4.Substring(0, o3.S4.LastIndexOf('.') - 2) + o3.S4.Substring(o3.S4.LastIndexOf('.')));
                    }

                    outJsonsInnner.Add(o3);
                }
                FuncGroup funcGroup = new FuncGroup(oneS, outJsonsInnner);
                OutJsongs.Add(funcGroup);
            }

        }

        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = samp.SelectedItem as OutJson;
            if (samp.SelectedItem != null)
            {
                OutJson copy = new OutJson();
                Tools.PCopy(selected, copy);
                Navigation.PushAsync(new DSOnline(copy));
                // Clearing the selection raises SelectionChanged again, and the null check above
                // ends that second call.
                samp.SelectedItem = null;
            }
        }

        public void OnSearchBarButtonPressed(Object sender, EventArgs e)
        {
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The button's ClassId carries the item's Id as text.
            int Id = int.Parse((sender as ImageButton).ClassId);
            // Single needs exactly one match in outJsons, and this lookup runs before the try
            // block.
            OutJson outJson1 = outJsons.Single(o => o.Id == Id);

            try
            {
                // Network and parsing errors raised in sendvisitAsync reach the catch below, which
                // shows an alert.
                await sendvisitAsync(outJson1);
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("", "操作失败！", "确定");
            }
        }

        private async Task sendvisitAsync(OutJson outJson1)
        {
            var url = "https://www.newsportal.example/newsapp/NewsPolitics/NewsMsgs/VideoFuncApp?Id=" + outJson1.Id.ToString() + "&UserId=" + App.SysSetting.Id.ToString()
            + "&Txt=&Func=9&Ot=0";

            InnerJson innerJson = new InnerJson();
            var client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(url);

            // If the status is not a success, nothing happens and no alert is shown.
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();
                innerJson = Newtonsoft.Json.JsonConvert.DeserializeObject<InnerJson>(json);
                if (innerJson.Id == 0)
                {
                    await Navigation.PushAsync(new DSOnline(outJson1));
                }
            }
        }

    }

}
