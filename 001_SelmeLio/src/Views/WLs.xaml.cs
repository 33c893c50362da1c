/*
 * Shows a page titled by the caller, its web view loading whatever URL string the caller supplies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WLs : ContentPage
    {
        public WLs(string TitleName,string Url)
        {
            InitializeComponent();
            Title = TitleName;
            webView.Source = Url;
        }
    }
}
