/*
 * Opens a portal web page for one item, titled by the caller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZHDetail : ContentPage
    {
        public ZHDetail(int Id,string TitleName)
        {
            InitializeComponent();
            Title = TitleName;
            // Query holds the item Id plus App.SysSetting.Id, so App.SysSetting must already be
            // set.
            webView.Source = "https://www.newsportal.example/portal/Sys/First/ZHDetailPages?Id=" + Id.ToString()+"&UserId="+App.SysSetting.Id.ToString();
        }
    }
}
