/*
 * Shows a page that downloads a list of records, keeps those with I1 equal to 2, and groups them
 * by S7 for a collection view. The constructor starts the download, and each group is added to
 * OutJsongs as it is built. OnAppearing binds the view to that same collection, so groups added
 * later still appear. Choosing an item or pressing an image button opens a DSOnline page for that
 * record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DSZB : ContentPage
    {
        public ObservableCollection<OutJson> outJsons { get;private set; }
        public ObservableCollection<FuncGroup> OutJsongs { get; private set; } = new ObservableCollection<FuncGroup>() { };
        private RestService restService = new RestService();
        public DSZB()
        {
            InitializeComponent();
            // The download is started without being awaited, so the constructor returns before any
            // data arrives.
            GetDataAsync();
        }

        /// <summary>
        /// 异步下载数据并进行分析
        /// </summary>
        public async Task GetDataAsync()
        {
            string url = @"https://news.example/app/Sys/First/OuterRequest?Nums=17&Dep=0&AppId=" + App.Func + @"&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";
            var outJsons = new ObservableCollection<OutJson>(await restService.GetOutJsonAsync(url));
            outJsons = new ObservableCollection<OutJson>(outJsons.Where(o => o.I1 == 2).ToList());
            // The local variable hides the property, so this line is what publishes the filtered
            // list for ImageButton_Clicked.
            this.outJsons = outJsons;


            // Group names are kept in the order they first appear.
            List<string> groupNames = new List<string>();
            foreach (OutJson outJson in outJsons)
            {
                if (!groupNames.Contains(outJson.S7))
                {
                    groupNames.Add(outJson.S7);
                }
            }
            foreach (string oneS in groupNames)
            {
                List<OutJson> listRes = new List<OutJson>();
                foreach (OutJson item in outJsons.Where(o => o.S7 == oneS).ToList())
                {
                    OutJson outJson = new OutJson();
                    // The record is copied so that rewriting S4 leaves the entry in outJsons
                    // unchanged.
                    Tools.PCopy(item, outJson);
                    if (outJson.S4 == null || outJson.S4 == "")
                    {
                        outJson.S4 = "YKXWCM.png";
                    }
                    else if (!outJson.S4.StartsWith("http"))
                    {
                        // A relative path drops the two characters before its extension and gets
                        // the site prefix, so "/p/x12.png" becomes "/p/x.png" after the prefix.
                        outJson.S4 = @"https://news.example/app" + (outJson.S4.LastIndexOf('.') < 2 ? outJson.S4 : outJson.S4.Substring(0, outJson.S4.LastIndexOf('.') - 2) + outJson.S4.Substring(outJson.S4.LastIndexOf('.')));
                    }
                    listRes.Add(outJson);
                }
                FuncGroup funcGroup = new FuncGroup(oneS, listRes);
                OutJsongs.Add(funcGroup);
            }
        }

        protected override void OnAppearing()
        {
            samp.ItemsSource = OutJsongs;
            activityIndicator.Opacity = 0;
            // The handler is detached while the selection is cleared, so clearing it does not open
            // a page.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged;
        }
        void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutJson outJson = samp.SelectedItem as OutJson;
            Navigation.PushAsync(new DSOnline(outJson));
        }
        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {

        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            int Id = int.Parse((sender as ImageButton).ClassId);
            // Single throws unless exactly one filtered record has this Id.
            OutJson outJson = outJsons.Single(o => o.Id == Id);
            Navigation.PushAsync(new DSOnline(outJson));
        }
    }
}
