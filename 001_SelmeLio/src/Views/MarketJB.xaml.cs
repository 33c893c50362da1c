/*
 * Displays a page titled with the given name whose web view loads a remote detail page for the
 * given Id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    public partial class MarketJB : ContentPage
    {
        public MarketJB( int Id,string TitleName)
        {
            // Must run first, because it creates the XAML-declared webView used below.
            InitializeComponent();
            this.Title=TitleName;
            // Both ids are appended as query parameters, e.g. Id 5 gives "...?Id=5&UserId=" plus
            // SysSetting.Id.
            webView.Source = "https://www.news-portal.example/news/Sys/First/MKDetailPages?Id="+Id.ToString()+ "&UserId=" + SelmeLio.App.SysSetting.Id.ToString ();
        }
    }
}
