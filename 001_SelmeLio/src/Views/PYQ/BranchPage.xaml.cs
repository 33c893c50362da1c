/*
 * Shows a page whose label holds the given title, fills its content area with a BPView built from
 * the stored id and title each time it appears, and pops back when the back control is tapped.
 */
using FFImageLoading;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Services;
using SelmeLio.ViewModels;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchPage : ContentPage
    {
        int _id = 0;
        string _title = "";
        public BranchPage(int Id,string tit)
        {
            InitializeComponent();
            _id = Id;
            _title = tit;
            mz.Text = tit;
        }
        void TapGestureRecognizerBack_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, so coming back to this page swaps in a new BPView.
            MainViewF.Content = new BPView(_id,_title);
        }
    }
}
