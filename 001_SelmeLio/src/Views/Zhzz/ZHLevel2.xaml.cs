/*
 * Shows a second-level list: the constructor keeps the entries of the passed-in OutJson list whose
 * I1 equals Id, copies each and normalizes its S4 image path, and OnAppearing binds them to samp.
 * Selecting an item or tapping its image button opens ZHLevel3 with that item's Id and S1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelmeLio.Models;
using SelmeLio.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class ZHLevel2 : ContentPage
    {        
        public ObservableCollection<OutJson> outJsons { get; private set; }
        private List<OutJson> ONM = new List<OutJson>();
        public ZHLevel2(int Id,string TitleName, List<OutJson> ONM1)
        {
            InitializeComponent();
            Title = TitleName;
            ONM = ONM1;            
            GetDataAsync(Id);
        }
        public void GetDataAsync(int Id)
        {
            outJsons = new ObservableCollection<OutJson>();            
            foreach (OutJson o in ONM
                        .Where(o => o.I1 == Id)
                        .ToList())
            {
                OutJson item = new OutJson();
                Tools.PCopy(o, item);
                if (item.S4 == null)
                {
                    item.S4 = "BRATEVEX.png";
                }
                else if (!item.S4.StartsWith("http", StringComparison.Ordinal))
                {
                    item.S4 = "https://news.example/news/" + item.S4;
                }
                outJsons.Add(item);
            }
        }

        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            activityIndicator.Opacity = 0;
            // Detaching the handler while resetting the selection stops the reset from navigating,
            // and lets the same item be chosen again later.
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged; //Stop selectionchanged being fired again
        }
        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutJson selected = samp.SelectedItem as OutJson;
            OutJson copy = new OutJson();
            Tools.PCopy(selected, copy);
            Navigation.PushAsync(new ZHLevel3(copy.Id, copy.S1));
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as ImageButton;
            // int.Parse throws if ClassId is not numeric, and Single throws unless exactly one
            // entry has that Id.
            int Id = int.Parse(button.ClassId);
            var item = outJsons.Single(o => o.Id == Id);
            Navigation.PushAsync(new ZHLevel3(item.Id, item.S1));
        }
    }
}
