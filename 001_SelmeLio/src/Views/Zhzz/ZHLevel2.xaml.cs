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
                OutJson Ai = new OutJson();
                Tools.PCopy(o, Ai);
                if (Ai.S4 == null)
                {
                    Ai.S4 = "BRATEVEX.png";
                }
                else if (!Ai.S4.StartsWith("http", StringComparison.Ordinal))
                {
                    Ai.S4 = "https://news.example/news/" + Ai.S4;
                }
                outJsons.Add(Ai);
            }
        }

        protected override void OnAppearing()
        {
            samp.ItemsSource = outJsons;
            activityIndicator.Opacity = 0;
            samp.SelectionChanged -= samp_SelectionChanged;
            samp.SelectedItem = null;
            samp.SelectionChanged += samp_SelectionChanged; //Stop selectionchanged being fired again
        }
        private void samp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutJson Ai = samp.SelectedItem as OutJson;
            OutJson i1 = new OutJson();
            Tools.PCopy(Ai, i1);
            Navigation.PushAsync(new ZHLevel3(i1.Id, i1.S1));
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var t1 = sender as ImageButton;
            int Id = int.Parse(t1.ClassId);
            var t2 = outJsons.Single(o => o.Id == Id);
            Navigation.PushAsync(new ZHLevel3(t2.Id, t2.S1));
        }
    }
}
