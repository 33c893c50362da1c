/*
 * Shows a help and feedback page: a WebView loads a fixed address whose AppId query value comes
 * from App.Func, a header label gets its title, and tapping back returns to the previous page.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppFreQuestion : ContentPage
    {
        public ObservableCollection<OutJson> Ques { get; private set; }

        public AppFreQuestion()
        {
            Ques = new ObservableCollection<OutJson>();

            // InitializeComponent must run before webView and topLab are used, because it creates
            // those XAML-named elements.
            InitializeComponent();

            // App.Func is appended as text without URL encoding.
            webView.Source = "https://news.example/app/Sys/First/AppFreQuestion?AppId=" + App.Func;
            topLab.Text = "帮助与反馈";
        }

        protected override void OnAppearing()
        {
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            // The returned task is not awaited.
            Navigation.PopAsync();
        }
    }
}
