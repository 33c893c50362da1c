/*
 * Page that assigns a caller-supplied URL to xm's Source and a title to til's Text, and returns to
 * the previous page when the tap handler fires.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Services;
using SelmeLio.Models;
using SelmeLio.ViewModels;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage1 : ContentPage
    {
        readonly RestService restService = new RestService();

        public NewsPage1(string url,string title)
        {
            InitializeComponent();

            // xm and til are created by InitializeComponent, so these assignments must come after
            // it.
            xm.Source = url;
            til.Text = title;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Removes this page from the navigation stack, so it relies on the page having been
            // pushed.
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {

        }
    }
}
