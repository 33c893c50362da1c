/*
 * Loads items from a web endpoint, keeps those with I1 below 2, and groups them by S7 into
 * FuncGroup entries bound to the page's collection view. Each grouped item gets its S4 image path
 * rewritten. Selecting an item opens DSOnline, while an image button first sends a visit request
 * and opens DSOnline only when the reply's Id is 0.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
using Newtonsoft.Json;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DSList : ContentPage
    {
        /// <summary>
        /// Flat filtered list that the image button handler searches by Id.
        /// </summary>
        public ObservableCollection<OutJson> outJsons { get; private set; }
        public ObservableCollection<FuncGroup> OutJsongs { get; private set; } = new ObservableCollection<FuncGroup>();
        RestService restService = new RestService();
        public DSList()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before data arrives; groups added later
            // still reach the view because OutJsongs is observable.
            GetDataAsync();
            this.Title = "看电视";
        }

        public async Task GetDataAsync()
        {

            #region 从服务器数据库获取数据
            outJsons = new ObservableCollection<OutJson>();
            String url = "https://www.newsmedia.example/melretro/Sys/First/OuterRequest?Nums=17&Dep=0&AppId="
                + App.Func.ToString() + "&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";
            var outJsons1 = new ObservableCollection<OutJson>(await restService.GetOutJsonAsync(url));
            // Both the flat list and the groups are built from this subset.
            outJsons1 = new ObservableCollection<OutJson>(outJsons1.Where(o => o.I1 < 2).ToList());
            outJsons = outJsons1;

           
            // Collects each distinct S7 once, in first-seen order, which sets the order of the
            // groups.
            List<string> oneS = new List<string>();
            foreach(OutJson outJson in outJsons1)
            {
                if (!oneS.Contains(outJson.S7))
                {
                    oneS.Add(outJson.S7);
                }
            }
            foreach( string one in oneS)
            {
                List<OutJson> outJsons2 =new List<OutJson>();
                foreach (OutJson outJson in outJsons1.Where(o => o.S7==one).ToList())
                {
                    OutJson outJson3 = new OutJson();
                    Tools.PCopy(outJson, outJson3);
                    // An empty or missing S4 falls back to a bundled image name, and values
                    // starting with http stay as they are.
                    if(outJson3.S4 == null || outJson3.S4 == "") { outJson3.S4 = "YKXWCM.png"; }
                    else if (!outJson3.S4.StartsWith("http"))
                    {
                        // Relative paths lose the two characters before the last dot and get the
                        // site prefix, so "/img/ab12.png" becomes prefix + "/img/ab.png". A path
                        // with no dot, or whose last dot is at index 0 or 1, is kept whole.
                        outJson3.S4 = "https://www.newsmedia.example/melretro" + (outJson3.S4.LastIndexOf('.') < 2 ? outJson3.S4 : outJson3.S4.Substring(0, outJson3.S4.LastIndexOf('.') - 2) + outJson3.S4.Substring(outJson3.S4.LastIndexOf('.')));
                    }
                    outJsons2.Add(outJson3);
                }
                var funcGroup = new FuncGroup(one, outJsons2);
                OutJsongs.Add(funcGroup);
            }
            #endregion
        }
        protected override void OnAppearing()
        {
            samp.ItemsSource = OutJsongs;
            activityIndicator.Opacity = 0;
            // Detaching the handler while the selection is cleared keeps the reset from firing
            // navigation with a null item.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged;
        }

        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var outjson = (sender as CollectionView).SelectedItem as OutJson;
            Navigation.PushAsync(new DSOnline(outjson));
        }
        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {

        }
        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // ClassId must hold the item Id as an integer, and Single then needs exactly one
            // matching entry in outJsons.
            var id = int.Parse(((sender as ImageButton).ClassId));
            var outJson = outJsons.Single(o => o.Id == id);
            try
            {
                await sendvisitAsync(outJson);
            }
            catch
            {
                await DisplayAlert("", "操作失败！", "确定");
            }
        }
        private async Task sendvisitAsync(OutJson outJson1)
        {

            String url = "https://www.newsmedia.example/melretro/NewsPolitics/NewsMsgs/VideoFuncApp?Id=" + outJson1.Id.ToString()
                + "&UserId=" + App.SysSetting.Id.ToString()
                + "&Txt=&Func=9&Ot=0";

            InnerJson inn = new InnerJson();

            var httpClient = new HttpClient();
            HttpResponseMessage response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                inn = JsonConvert.DeserializeObject<InnerJson>(content);
                // Navigation happens only when the request succeeds and the returned Id is 0;
                // otherwise the tap has no visible effect.
                if (inn.Id == 0)
                {
                    await Navigation.PushAsync(new DSOnline(outJson1));

                }
            };
        }
    }
}
