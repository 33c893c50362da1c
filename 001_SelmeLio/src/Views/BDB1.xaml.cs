/*
 * Shows a page that loads items, groups them by their S5 value and lets the user open a detail
 * page for one. On appearing, GetDataAsync fills the shared App.BDBList from an HTTP request only
 * when that list is empty, and otherwise reuses it. Either way, it copies each item, fixes its S2
 * image path and builds FuncGroup groups in first-seen S5 order. OnAppearing then binds those
 * groups to samp, and picking an item or tapping its image button pushes a BDBDetail page built
 * from the item's S1 and S3.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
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
    public partial class BDB1 : ContentPage
    {
        List<OutJson> BDBList = new List<OutJson>();

        RestService restService = new RestService();

        public ObservableCollection<OutJson> outJsons { get; private set; }
        /// <summary>
        /// GetDataAsync replaces this collection instead of filling it, so samp only shows new
        /// groups once OnAppearing assigns ItemsSource again.
        /// </summary>
        public ObservableCollection<FuncGroup> OutJsongs { get; private set; }


        public BDB1()
        {
            InitializeComponent();
            OutJsongs = new ObservableCollection<FuncGroup>();
        }

        public async Task GetDataAsync()//输出json数据
        {
            try
            {

            outJsons = new ObservableCollection<OutJson>();
            var groupedData = new List<FuncGroup>();


                // App.BDBList is app-wide, so once any load succeeds, later appearances skip the
                // network and regroup the cached list.
                if (App.BDBList.Count == 0)
                {
                    // The query sends App.Func as AppId and the current local time, formatted
                    // yyyy-MM-dd HH:mm:ss, as StartDate.
                    string url = "https://www.newsportal.example/portal/Sys/First/OuterRequest?Nums=14&Dep=0&AppId="
        + App.Func.ToString() + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";


            HttpClient client = new HttpClient();
                    HttpResponseMessage response = await client.GetAsync(url);
                    // On a non-success status, App.BDBList stays empty and OutJsongs keeps its
                    // previous value with no alert, so the next appearance tries the request
                    // again.
                    if (response.IsSuccessStatusCode)
                    {
                        App.BDBList = JsonConvert.DeserializeObject<List<OutJson>>(await response.Content.ReadAsStringAsync());
                        
                        // Collects distinct S5 keys in first-seen order: items with S5 A, B, A
                        // give keys [A, B], so group A comes first and each item lands in exactly
                        // one group.
                        List<string> oneSs = new List<string>();
                        foreach (OutJson item in App.BDBList)
                        {

                            if (!oneSs.Contains(item.S5))
                            {
                                oneSs.Add(item.S5);
                            }
                        }
                        foreach (string oneS in oneSs)
                        {
                            List<OutJson> sondata = new List<OutJson>();
                            foreach (var s in App.BDBList.Where(o => o.S5 == oneS).ToList())
                            {
                                OutJson outJson = new OutJson();
                                // The S2 rewrite below is applied to this new object rather than
                                // to s, so the cached items keep their raw S2 and the prefix is
                                // not added again on a later visit.
                                Tools.PCopy(s, outJson);
                                // A null S2 gets the local placeholder image, and a relative path
                                // such as img/a.jpg becomes the portal address plus img/a.jpg.
                                // Values starting with http are kept.
                                if (outJson.S2 == null)
                                {
                                    outJson.S2 = "BRATEVEX.png";
                                }
                                else if (!outJson.S2.StartsWith("http"))
                                {
                                    outJson.S2 = "https://www.newsportal.example/portal/"+outJson.S2;
                                }
                                sondata.Add(outJson);

                                
                            }
                            FuncGroup funcGroup = new FuncGroup(oneS, sondata);
                            groupedData.Add(funcGroup);
                        }
                        OutJsongs = new ObservableCollection<FuncGroup>(groupedData);
                    }
                }
                else
                {

                    // Same grouping and S2 handling as the download branch, run on the cached
                    // list.
                    List<string> oneSs = new List<string>();
                    foreach (OutJson item in App.BDBList)
                    {

                        if (!oneSs.Contains(item.S5))
                        {
                            oneSs.Add(item.S5);
                        }
                    }
                    foreach (string oneS in oneSs)
                    {
                        List<OutJson> sondata = new List<OutJson>();
                        foreach (var s in App.BDBList.Where(o => o.S5 == oneS).ToList())
                        {
                            OutJson outJson = new OutJson();
                            Tools.PCopy(s, outJson);
                            if (outJson.S2 == null)
                            {
                                outJson.S2 = "BRATEVEX.png";
                            }
                            else if (!outJson.S2.StartsWith("http"))
                            {
                                outJson.S2 = "https://www.newsportal.example/portal/" + outJson.S2;
                            }
                            sondata.Add(outJson);


                        }
                        FuncGroup funcGroup = new FuncGroup(oneS, sondata);
                        groupedData.Add(funcGroup);
                    }
                    OutJsongs = new ObservableCollection<FuncGroup>(groupedData);
                }
            }
            catch
            {
                // Any exception while requesting, parsing or grouping ends up here, leaving
                // OutJsongs as it was.
                await DisplayAlert("", "加载失败！", "确定");
            }

            
        }
        protected override async void OnAppearing()
        {
            

            await GetDataAsync();
            samp.ItemsSource = OutJsongs;
            activityIndicator.Opacity = 0;
            // The handler is detached while the selection is cleared, so setting SelectedItem to
            // null does not run samp_SelectionChanged with a null tag.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged;

        }

        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutJson tag = samp.SelectedItem as OutJson;

            Navigation.PushAsync(new BDBDetail(tag.S1,tag.S3));
        }

        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {
            
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // ClassId must hold the item's Id as integer text. Single then requires exactly one
            // item across all groups with that Id, or it throws.
            int Id = int.Parse((sender as ImageButton).ClassId);
            OutJson outJson = OutJsongs.SelectMany(g => g).Single(o => o.Id == Id);

            
            Navigation.PushAsync(new BDBDetail(outJson.S1,outJson.S3));
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {

            // The back tap removes this page from the navigation stack.
            Navigation.PopAsync();
        }
    }
}
