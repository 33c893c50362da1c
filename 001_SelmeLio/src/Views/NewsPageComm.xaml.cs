/*
 * Loads the entries for the id passed to the constructor from a REST endpoint, keeps those whose
 * I10 is 2, masks 11-digit numeric S1 values, and shows them in the samp2 list. The constructor
 * starts the load without awaiting it, and OnAppearing binds samp2 to Top3, so rows appear as Top3
 * fills.
 */
using System;
using SelmeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPageComm : ContentPage
    {
        private int _id { get; set; }
        public ObservableCollection<OutJson> Top3 { get; private set; }
        RestService restService = new RestService();
        public NewsPageComm(int Id)
        {
            _id = Id;
            InitializeComponent();
            Top3 = new ObservableCollection<OutJson>();

            // Not awaited, so the constructor returns before any data arrives.
            displayAllAsync();
        }
        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        async Task displayAllAsync()
        {
            var url = "https://news.example/melretro/Sys/First/GetNewsResult?Oid=" + App.SysSetting.Id + "&NewsId=" + _id + "&Func=0&StartDate=" + "2000-1-1" + "&EndDate=" + "2000-1-1";
            var results = await restService.GetOutJsonAsync(url);
            var comments = results.Where(o => o.I10 == 2).ToList();
            foreach (var p in comments)
            {
                long k = 0;
                // Masks only when S1 is all digits and exactly 11 long, keeping the first 3 and
                // last 4, e.g. "13812345678" becomes "138****5678".
                if (long.TryParse(p.S1, out k) && p.S1.Length == 11)
                {
                    p.S1 = p.S1.Substring(0, 3) + "****" + p.S1.Substring(7);
                }
                var comment = new OutJson();
                Tools.PCopy(p, comment);
                Top3.Add(comment);
            }
            // Sizes the list to fit every row, e.g. 3 entries with a RowHeight of 40 give 120.
            samp2.HeightRequest = Top3.Count * samp2.RowHeight;
        }
        protected override void OnAppearing()
        {
            samp2.ItemsSource = Top3;
        }
    }
}
