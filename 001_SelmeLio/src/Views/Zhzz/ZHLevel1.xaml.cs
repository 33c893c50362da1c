/*
 * Fetches items from the portal, lists those with I1 equal to 0, and opens a ZHLevel2 page for the
 * one picked. Every fetched row is kept in ONM and passed on whole, so the next page gets rows
 * this one hides.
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
    public partial class ZHLevel1 : ContentPage
    {
        public ObservableCollection<OutJson> outJsons { get; private set; }
        private List<OutJson> ONM = new List<OutJson>();
        public ZHLevel1()
        {
            InitializeComponent();
            GetDataAsync();
        }

        public async Task GetDataAsync()
        {
            // Created before the first await, so outJsons is non-null when OnAppearing binds it;
            // rows added later still show through collection notifications.
            outJsons = new ObservableCollection<OutJson>();
            RestService restService = new RestService();
            string url = "https://www.newsportal.example/portal/Sys/First/OuterRequest?Nums=7&Dep=0&AppId="+App.Func.ToString()+"&Act=0&Func=0&StartDate="+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"&EndDate=2000-1-1";
            ONM = await restService.GetOutJsonAsync(url);

            foreach (var onm in ONM.Where(o => o.I1 == 0).ToList())
            {
                OutJson outJson = new OutJson();
                Tools.PCopy(onm, outJson);
                if (outJson.S4 == null)
                {
                    outJson.S4 = "YKXWCM.png";
                }
                else if (!outJson.S4.StartsWith("http"))
                {
                    outJson.S4 = "https://www.newsportal.example/portal/"+outJson.S4;
                }
                outJsons.Add(outJson);
            }
        }
        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            activityIndicator.Opacity = 0;
            // Unhooking the handler while clearing the selection keeps the reset from firing a
            // navigation with a null item.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged;
        }

        private void samp_SelectionChanged(object sender , SelectionChangedEventArgs e)
        {
            var selectedItem = samp.SelectedItem as OutJson;
            Navigation.PushAsync(new ZHLevel2(selectedItem.Id,selectedItem.S1,ONM));
        }
        private void ImageButton_Clicked(object sender , EventArgs e)
        {
            // ClassId must hold a numeric Id, and Single needs exactly one matching row.
            int Id = int.Parse((sender as ImageButton).ClassId);
            var outJson = outJsons.Single(o=>o.Id==Id);
            Navigation.PushAsync(new ZHLevel2(outJson.Id , outJson.S1 , ONM));
        }
    }
}
