/*
 * Builds a tappable list of entries from the app-wide App.FuncList whose LabNew3 equals the given
 * id, reshaping each copy for display before adding it to the bound Titles collection. Tapping a
 * row or an image button hands the chosen entry's Id to MainPage.Running.
 */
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
        private List<InnerJson2> subFuncs = new List<InnerJson2>();

        public SunBranch(int Id, MainPage mainPage)
        {
            _id = Id;
            _mainPage = mainPage;
            InitializeComponent();
            Titles = new ObservableCollection<InnerJson2>();
          
            samp2.ItemsSource = Titles;

            // Renews runs only when at least one entry matches; otherwise Titles stays empty and
            // a1's visibility is left as it was.
            subFuncs = App.FuncList.Where(o => o.LabNew3 == Id.ToString()).ToList();
            if (subFuncs.FirstOrDefault() != null)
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
            // ClassId carries the Id as text, so the match compares string forms; SingleOrDefault
            // throws if two titles share that Id.
            InnerJson2 tapped = Titles.SingleOrDefault(o => o.Id.ToString()== Id);
            _mainPage.Running(tapped.Id);
        }
        private void Renews(bool clear)
        {
            try
            {
                if (clear)
                {
                    Titles.Clear();
                }
                List<InnerJson2> funcs = App.FuncList.Where(o => o.LabNew3 == _id.ToString()).ToList();
                foreach (var o in funcs)
                {
                    var title = new InnerJson2();
                    // Editing a copy keeps the shared App.FuncList entries unchanged.
                    Tools.PCopy(o, title);
                    // A 40-character text becomes its first 32 characters plus "...", 35 in all;
                    // null stays null because the null comparison is false.
                    title.LabNew1 = title.LabNew1?.Length > 32 ? title.LabNew1.Substring(0, 32) + "..." : title.LabNew1;
                    // Null or empty means the bundled default image, a value starting with "http"
                    // is kept as is, and any other value is taken as relative and given the base
                    // address.
                    if (title.LabNew4 == null || title.LabNew4 == "")
                    {
                        title.LabNew4 = "Logo0.png";
                    }
                    else if (!title.LabNew4.StartsWith("http"))
                    {
                        title.LabNew4 = "https://www.news.example/media/" + title.LabNew4;
                    }
                    Titles.Add(title);
                }
                // The a1 view is hidden only after every entry was added without an exception.
                a1.IsVisible = false;
            }
            catch
            {
                Application.Current.MainPage.DisplayAlert("", "加载失败！", "确定");
            }
            
        }
    }
}
