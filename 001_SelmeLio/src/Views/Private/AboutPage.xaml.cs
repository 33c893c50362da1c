/*
 * Shows an about screen whose heading is App.AppDisName and whose web view loads a portal page
 * keyed by App.Func; tapping back pops this page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // This must run first, since it creates topLab and webView from the XAML.
            InitializeComponent();
            topLab.Text = App.AppDisName;
            webView.Source = $"https://www.portal.example/app/Sys/First/AboutUs?AppId={App.Func}";
        }
        
        protected override void OnAppearing()
        {
            
        }

        void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();

        }
    }
}
