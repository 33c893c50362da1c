/*
 * Opens a page titled from the tapped item, whose web view loads either the item's own address or
 * a portal ad page built from the item and user ids.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;


namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ads : ContentPage
    {

        public Ads(OutJson tappedItem)
        {
            InitializeComponent();

            Title = tappedItem.S1;

            if (tappedItem.S6 != "")
            {
                webView.Source = tappedItem.S6;
            }
            else
            {
                // The fallback page is chosen by the item Id and the current user's Id from
                // App.SysSetting.
                webView.Source = "https://news-portal.example/news/Sys/First/AdsPages?Id=" + tappedItem.Id + "&UserId=" + App.SysSetting.Id;
            }
        }
    }
}
