/*
 * Fetches remote JSON records, reshapes each into display text, an image URL and a colour, and
 * lists them. The constructor starts the unawaited fetch, which fills a shared collection.
 * OnAppearing binds that collection to the list and hides the activity indicator. The back tap
 * pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoodsOrdersList : ContentPage
    {
        public ObservableCollection<OutJson> outJsons { get; private set; }
        public GoodsOrdersList()
        {

            InitializeComponent();
            Title = "积分商城购物列表";
            // Not awaited, so the constructor returns at the first await and rows arrive later.
            GetDataAsync();

        }
        public async Task GetDataAsync()
        {
            // Set before the first await, so OnAppearing already finds it; later Adds reach the
            // view through change notifications.
            outJsons = new ObservableCollection<OutJson>();
            RestService rs = new RestService();
            string url = "https://www.newsportal.example/app/Sys/First/OuterRequest?Nums=16&Dep=0&AppId="
                + App.Func.ToString()
                + "&Act=" + App.SysSetting.Id.ToString() + "&Func=0"
                + "&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1"
             ;
            List<OutJson> outJsons1 = await rs.GetOutJsonAsync(url);

            foreach (var item in outJsons1)
            {
                OutJson outJson = new OutJson();
                Tools.PCopy(item, outJson);
                // A 40-character S1 shows as its first 32 characters plus "...".
                outJson.S1 = outJson.S1.Length > 32 ? outJson.S1.Substring(0, 32) + "..." : outJson.S1;
                // An empty image gets the bundled picture, and a relative path gets the site base
                // prefixed.
                if (outJson.S4 == null || outJson.S4 == "")
                {
                    outJson.S4 = "BRATEVEX.png";
                }
                else if (!outJson.S4.StartsWith("http"))
                {
                    outJson.S4 = "https://www.newsportal.example/app/" + outJson.S4;
                }
                // The cast drops any fractional part of D1.
                outJson.S14 = "单价:" + ((int)outJson.D1).ToString() + "积分";
                outJson.S15 = "当前剩余：" + outJson.I2.ToString();
                outJson.S13 = "购买：" + outJson.I4.ToString() + "份";
                // An I5 of 1 picks blue; any other value picks orange.
                outJson.S12 = outJson.I5 == 1 ? "#005AFF" : "#FF5A00";
                outJsons.Add(outJson);
            }

        }
        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            activityIndicator.Opacity = 0.0;
        }
        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
