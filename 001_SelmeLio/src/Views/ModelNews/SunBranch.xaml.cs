using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SunBranch : ContentView
    {
        private int _id;
        private MainPage _mainPage;
        public ObservableCollection<InnerJson2> Titles { private set; get; }
        private List<InnerJson2> temm = new List<InnerJson2>();

        public SunBranch(int Id, MainPage mainPage)
        {
            _id = Id;
            _mainPage = mainPage;
            InitializeComponent();
            Titles = new ObservableCollection<InnerJson2>();
          
            samp2.ItemsSource = Titles;

            temm = App.FuncList.Where(o => o.LabNew3 == Id.ToString()).ToList();
            if (temm.FirstOrDefault() != null)
            {
                Renews(true);
            }
        }

        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            InnerJson2 tappedItem = e.Item as InnerJson2;
            _mainPage.Running(tappedItem.Id);
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            string Id = (sender as ImageButton).ClassId;
            InnerJson2 UserObj = Titles.SingleOrDefault(o => o.Id.ToString()== Id);
            _mainPage.Running(UserObj.Id);
        }
        private void Renews(bool ren)
        {
            try
            {
                if (ren)
                {
                    Titles.Clear();
                }
                List<InnerJson2> TopAd = App.FuncList.Where(o => o.LabNew3 == _id.ToString()).ToList();
                foreach (var o in TopAd)
                {
                    var y = new InnerJson2();
                    Tools.PCopy(o, y);
                    y.LabNew1 = y.LabNew1?.Length > 32 ? y.LabNew1.Substring(0, 32) + "..." : y.LabNew1;
                    if (y.LabNew4 == null || y.LabNew4 == "")
                    {
                        y.LabNew4 = "Logo0.png";
                    }
                    else if (!y.LabNew4.StartsWith("http"))
                    {
                        y.LabNew4 = "https://www.news.example/media/" + y.LabNew4;
                    }
                    Titles.Add(y);
                }
                a1.IsVisible = false;
            }
            catch
            {
                Application.Current.MainPage.DisplayAlert("", "加载失败！", "确定");
            }
            
        }
    }
}
