/*
 * Shows a filtered, newest-first list of comments for one item and lets the user post a new one.
 * The constructor stores the item id, label text and function code, then starts loading without
 * awaiting it, so rows appear in Top3 as they are added. OnAppearing binds Top3 to samp2.
 * Submitting the entry nc sends the text to the server, and the a1 indicator is shown while that
 * request runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommNewsPage : ContentPage
    {
        private int _id { get; set; }

        private int _func { get; set; }

        public ObservableCollection<OutJson> Top3 { get; private set; }

        private RestService restService = new RestService();

        private string _d5 = "";

        public CommNewsPage(int Id, string d5, int func)
        {
            _id = Id;
            InitializeComponent();
            Top3 = new ObservableCollection<OutJson>();
            _d5 = d5;
            // Zero is kept and every other value becomes 2, so passing 5 sends Func=2.
            _func = func == 0 ? func : 2;
            pl.Text = d5 + "评";
            displayAllAsync();
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async Task displayAllAsync()
        {
            string url = "https://news.example/portal/Sys/First/GetNewsResult?Oid=" + App.SysSetting.Id.ToString()
                + "&NewsId=" + _id.ToString()
                + "&Func=" + _func.ToString()
                + "&StartDate=2000-1-1&EndDate=2000-1-1";

            // Keeps only rows whose I10 is 2 and sorts them by S3 in descending order.
            var items = (await restService.GetOutJsonAsync(url))
                .Where(o => o.I10 == 2)
                .ToList()
                .OrderByDescending(o => o.S3)
                .ToList();

            foreach (OutJson item in items)
            {
                long number = 0;
                // Only an S1 of exactly 11 digits is masked, keeping its first three and last four
                // characters: "12345678901" becomes "123****8901".
                if (long.TryParse(item.S1, out number) && item.S1.Length == 11)
                {
                    item.S1 = item.S1.Substring(0, 3) + "****" + item.S1.Substring(7);
                }

                OutJson copy = new OutJson();
                // B1 on the copy is false when App.SysSetting.Id is 0 and true otherwise, before
                // PCopy runs.
                if (App.SysSetting.Id == 0)
                {
                    copy.B1 = false;
                }
                else
                {
                    copy.B1 = true;
                }

                // An empty or null S15 falls back to the bundled image, and a value not starting
                // with "http" is treated as relative to the portal base.
                if (item.S15 == null || item.S15 == "")
                {
                    item.S15 = "user3.png";
                }
                else if (!item.S15.StartsWith("http"))
                {
                    item.S15 = "https://news.example/portal/" + item.S15;
                }

                Tools.PCopy(item, copy);
                Top3.Add(copy);
            }

            // Sizes the list to exactly its rows, so it does not scroll on its own.
            samp2.HeightRequest = Top3.Count * samp2.RowHeight;
        }

        protected override void OnAppearing()
        {
            a1.Opacity = 0;
            samp2.ItemsSource = Top3;
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;
            }
        }

        private void nc_Completed(object sender, EventArgs e)
        {
            string text = ((Entry)sender).Text;
            // Func 11 is the code sent when posting; the task is not awaited.
            performAsync(text, 11);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Label label = sender as Label;
            // The tapped label's ClassId becomes the placeholder, and "取消" marks this reply state
            // for the other tap handler.
            nc.Placeholder = label.ClassId;
            pl.Text = "取消";
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Restores the default placeholder and label only while in the reply state.
            if (pl.Text == "取消")
            {
                nc.Placeholder = "发表一下你的见解";
                pl.Text = _d5 + "评";
            }
        }

        private async Task performAsync(string txt, int func)
        {
            a1.Opacity = 1;
            string url = "https://news.example/portal/NewsPolitics/NewsMsgs/FuncApp?Id=" + _id.ToString()
                + "&UserId=" + App.SysSetting.Id.ToString()
                + "&Txt=" + Uri.EscapeDataString(txt ?? "")
                + "&Func=" + func.ToString()
                + "&Ot=0";
            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(url);
                a1.Opacity = 0;
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    // Only an InnerJson Id of 0 counts as success; a non-success HTTP status shows
                    // no alert.
                    if (JsonConvert.DeserializeObject<InnerJson>(json).Id == 0)
                    {
                        await DisplayAlert("", "评论成功，等待审核！", "");
                    }
                    else
                    {
                        await DisplayAlert("", "操作失败！", "确定");
                    }
                }
            }
            catch
            {
                await DisplayAlert("", "操作失败！", "确定");
            }
            a1.Opacity = 0;
        }
    }
}
