/*
 * Loads a web page for the given id in a page, sets a black status bar while it is shown, and
 * restores the app's colours when it goes away.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DSOnlineNew : ContentPage
    {
        public DSOnlineNew(int Id)
        {
            InitializeComponent();
            DependencyService.Get<IStatusBarColor>().SetColoredStatusBar("#000000", true);

            // The integer id is appended to the query string, so an id of 7 ends the address with
            // "?Id=7".
            webView.Source = "https://www.citynews.example/app/sys/first/DSOnlinenew?Id=" + Id;
        }

        protected override void OnAppearing()
        {
        }

        void TapGestureRecognizerBack_Tapped(object sender,EventArgs e)
        {

            webView.Source = "https://www.citynews.example/app/sys/first/DSOnlineNew?Id=0";

            this.Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // The second argument is true only when S3 is the string "0".
            DependencyService.Get<IStatusBarColor>().SetColoredStatusBar(App.SysSColors.S2, App.SysSColors.S3 == "0");
        }
    }
}
