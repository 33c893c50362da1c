/*
 * Displays a page that loads a caller-supplied URL into the web view declared in its XAML.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageShare : ContentPage
    {
        public PageShare(string url)
        {
            // This must run first, because it creates the webView field that the next line uses.
            InitializeComponent();

            // The string converts implicitly to a URL-based web view source.
            webView.Source = url;
        }
    }
}
