/*
 * Lists items fetched from a remote service for the section id given to the constructor, with the
 * current weather at the top. The constructor starts GetDataAsync, which builds a request URL from
 * App.Func and the id, copies each returned item into a new OutJson, adjusts its S4 image path and
 * adds it to outJsons. OnAppearing binds the list to outJsons and clears the selection. Picking an
 * item opens a NewsPage for it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;
namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Videos : ContentPage
    {
        

        public ObservableCollection<OutJson> outJsons { get; private set; }
        int _id = 0;
        public Videos(int Id, string name)
        {
            outJsons = new ObservableCollection<OutJson>();
            InitializeComponent();
            _id = Id;
           GetDataAsync();
            this.Title = name;
            
        }
        public async Task GetDataAsync()
        {
            RestService restService = new RestService();
           var tq = restService.GetWeather();
            LabTop.Text = tq.area + "\n" + tq.temperature + "℃";
            ImgTop.Source = "W"+tq.weather_code;
            outJsons = new ObservableCollection<OutJson>();
            // StartDate is the current local time and EndDate a fixed earlier date.
            string url = "https://news.example/app/Sys/First/OuterRequest?Nums=9&Dep=0&AppId=" + App.Func.ToString() + "&Act=0&Func=" + _id.ToString() + "&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
            var outJsons1 = await restService.GetOutJsonAsync(url);
            foreach (var item in outJsons1)
            {
                var outJson = new OutJson();
                Tools.PCopy(item, outJson);
                if (outJson.S4 == null)
                {
                    outJson.S4 = "YKXWCM.png";
                }
                else if (!outJson.S4.StartsWith("http", StringComparison.Ordinal))
                {
                    outJson.S4 = "https://news.example/app/" + outJson.S4;
                }
                outJsons.Add(outJson);
            }

        }
        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            activityIndicator.Opacity = 0;
            // The handler is detached while the selection is cleared, so the reset doesn't fire
            // samp_SelectionChanged and open a page.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged;

        }

        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutJson current = samp.SelectedItem as OutJson;
            Navigation.PushAsync(new NewsPage(current.I7, current.S8));
        }

       
        public void OnSearchBarButtonPressed(object sender, EventArgs e)
        {
        }
    }
}
