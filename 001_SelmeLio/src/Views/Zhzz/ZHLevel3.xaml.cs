/*
 * Loads a list of items from a remote endpoint, reshapes each one for display, and shows them on a
 * list page where tapping an entry opens a detail page. The constructor starts the load without
 * awaiting it, OnAppearing binds the collection, and items that arrive later still appear because
 * the collection raises change notifications.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZHLevel3 : ContentPage
    {
        public ObservableCollection<OutJson> outJsons { get; private set; }

        public ZHLevel3(int Id,string TitleName)
        {
            InitializeComponent();

            Title = TitleName;
            GetDataAsync(Id);
        }
        public async Task GetDataAsync(int Id)
        {
            // This runs before the first await, so the collection already exists when OnAppearing
            // binds it, even while the request is still running.
            outJsons = new ObservableCollection<OutJson>();
            RestService restService = new RestService();
            string url = "https://www.newsportal.example/news/Sys/First/OuterRequest?Nums=8&Dep=0" +
                    "&AppId=" + App.Func + "&Act=0&Func=" + Id + "" +
                    "&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "" +
                    "&EndDate=2000-1-1";
            List<OutJson> events = await restService.GetOutJsonAsync(url);
            foreach (OutJson item in events)
            {
                OutJson outJson = new OutJson();
                Tools.PCopy(item, outJson);
                // A 40-character title keeps its first 32 characters plus "...", giving 35.
                outJson.S1 = outJson.S1.Length > 32 ? outJson.S1.Substring(0, 32) + "..." : outJson.S1;
                // An empty image path falls back to a bundled image, and a relative path gets the
                // site base prepended.
                if (outJson.S4 == null || outJson.S4 == "")
                {
                    outJson.S4 = "BRATEVEX.png";
                }
                else if (!outJson.S4.StartsWith("http"))
                {
                    outJson.S4 = "https://www.newsportal.example/news/" + outJson.S4;
                }
                outJson.S10 = outJson.I6.ToString();
                outJsons.Add(outJson);
            }
        }

        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            activityIndicator.Opacity = 0;
        }
        //选择一个Item项转到显示对应的Detail
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            OutJson KuaiXunSelected = e.Item as OutJson;
            // The detail title is the already shortened S1.
            Navigation.PushAsync(new ZHDetail(KuaiXunSelected.Id, KuaiXunSelected.S1));
        }
    }
}
