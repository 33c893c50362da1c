/*
 * Page that registers a callback on hybridWebView to show an alert greeting each forwarded string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HybridWebViewPage : ContentPage
    {
        public HybridWebViewPage()
        {
            InitializeComponent();

            hybridWebView.RegisterAction(data => DisplayAlert("Alert", "Hello " + data, "OK"));
        }
    }
}
