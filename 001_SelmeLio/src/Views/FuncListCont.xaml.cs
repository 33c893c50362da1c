/*
 * Lets the user arrange channels: the constructor splits entries whose LabNew3 is "0" into Funcl1
 * (those already in App.FuncChk) and Funcl2 (the rest of App.FuncList), skipping a fixed set of
 * Ids. OnAppearing binds the two lists to sampUn and sampUn1. Tapping a label moves a copy between
 * the lists and rebuilds App.FuncChk from Funcl1 after each move. Closing through
 * TapGestureRecognizer_Tapped saves via RestService.SetSysTxt, runs function 0 on the main page
 * and pops this page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FuncListCont : ContentPage {
        public ObservableCollection<InnerJson2> Funcl { get; private set; }
        public ObservableCollection<InnerJson2> Funcl1 { get; private set; } // 选定头条栏目
        public ObservableCollection<InnerJson2> Funcl2 { get; private set; } // 可选头条栏目
        private MainPage _mainPage { get; set; }
        RestService restService = new RestService();
        public FuncListCont(MainPage mainPage) {
            InitializeComponent();
            this._mainPage = mainPage;
            a1.IsVisible = false;
            Funcl = new ObservableCollection<InnerJson2>();
            Funcl1 = new ObservableCollection<InnerJson2>();
            Funcl2 = new ObservableCollection<InnerJson2>();
            List<InnerJson2> chosen = App.FuncChk.Where(o => o.LabNew3 == "0").ToList();
            List<int> ids = chosen.Select(o => o.Id).ToList();
            // Ids already chosen are excluded here, so no channel appears in both lists.
            List<InnerJson2> optional = App.FuncList.Where(o => o.LabNew3 == "0" && !ids.Contains(o.Id)).ToList();
            foreach (InnerJson2 o in chosen) {
                // Ids 3 to 7, 15 and 42 to 44 are left out of both lists, so the user can neither
                // see nor move them.
                if ((o.Id > 2 && o.Id < 8) || o.Id == 15 || (o.Id > 41 && o.Id < 45)) continue;
                InnerJson2 item = new InnerJson2();
                Tools.PCopy(o, item);
                // These four Ids get Chk false, which TapGestureRecognizer_Tapped_2 checks to
                // refuse moving them out of the chosen list.
                if (o.Id == 13 || o.Id == 22 || o.Id == 57 || o.Id == 65)
                    item.Chk = false;
                else
                    item.Chk = true;
                Funcl1.Add(item);
            }
            // The row fits four items per line, rounded up, at 50 each plus 10; for example, 9
            // items give (9+3)/4 = 3 lines, so 160.
            TopG1.RowDefinitions[2].Height = new GridLength(((Funcl1.Count + 3) / 4) * 50 + 10);
            foreach (InnerJson2 o in optional) {
                if ((o.Id > 2 && o.Id < 8) || o.Id == 15 || (o.Id > 41 && o.Id < 45)) continue;
                InnerJson2 item = new InnerJson2();
                Tools.PCopy(o, item);
                Funcl2.Add(item);
            }
            topLab.Text = "全部频道";
        }
        protected override void OnAppearing() {
            sampUn.ItemsSource = Funcl1;
            sampUn1.ItemsSource = Funcl2;
            sampUn.SelectedItem = null;
            sampUn1.SelectedItem = null;
        }
        void Button_Clicked(System.Object sender, System.EventArgs e) {
            RestService restService = new RestService();            
            // App.FuncChk is refilled from the Chk items of Funcl here, not from Funcl1.
            App.FuncChk.Clear();
            foreach (InnerJson2 o in Funcl) {
                if (o.Chk) {
                    InnerJson2 item = new InnerJson2();
                    Tools.PCopy(o, item);
                    App.FuncChk.Add(item);
                }
            }
            restService.SetSysTxt();
            Navigation.PopAsync();
        }
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e) {
            a1.IsVisible = true;

            // App.FuncChk is replaced by Funcl1, so entries dropped by the constructor's filters
            // are not carried over.
            App.FuncChk.Clear();
            foreach (InnerJson2 o in Funcl1) {
                InnerJson2 item = new InnerJson2();
                Tools.PCopy(o, item);
                App.FuncChk.Add(item);
            }

            restService.SetSysTxt();
            // RunFunc(0) is called on the main page before this page is popped.
            _mainPage.RunFunc(0);
            Navigation.PopAsync();
            a1.IsVisible = false;
        }
        private void Button_Clicked_1(System.Object sender, System.EventArgs e) {
            Button button = sender as Button;
            // Toggles between black and #BDBDBD, storing the new color as a hex string in LabNew1
            // of the Funcl item whose Id matches the button's ClassId.
            Funcl.SingleOrDefault(o => o.Id.ToString() == button.ClassId).LabNew1 = button.TextColor == Color.Black ? "#BDBDBD" : "#000000";
            button.TextColor = button.TextColor == Color.Black ? Color.FromHex("#BDBDBD") : Color.Black;
        }
        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e) {
            string Id = (sender as Label).ClassId;
            // Single throws unless exactly one item matches the label's ClassId.
            InnerJson2 tapped = Funcl2.Single(o => o.Id.ToString() == Id);
            InnerJson2 item = new InnerJson2();
            Tools.PCopy(tapped, item);
            Funcl1.Add(item);
            Funcl2.Remove(tapped);
            TopG1.RowDefinitions[2].Height = new GridLength(((Funcl1.Count + 3) / 4) * 50 + 10);

            // App.FuncChk is updated at once, but SetSysTxt is only called when the page is closed
            // through TapGestureRecognizer_Tapped.
            App.FuncChk.Clear();
            foreach (InnerJson2 o in Funcl1) {
                InnerJson2 item1 = new InnerJson2();
                Tools.PCopy(o, item1);
                App.FuncChk.Add(item1);
            }
        }
        void TapGestureRecognizer_Tapped_2(System.Object sender, System.EventArgs e) {
            string Id = (sender as Label).ClassId;
            InnerJson2 tapped = Funcl1.Single(o => o.Id.ToString() == Id);
            // Items with Chk false stay in the chosen list; tapping them does nothing.
            if (tapped.Chk) {
                InnerJson2 item = new InnerJson2();
                Tools.PCopy(tapped, item);
                Funcl2.Add(item);
                Funcl1.Remove(tapped);
                TopG1.RowDefinitions[2].Height = new GridLength(((Funcl1.Count + 3) / 4) * 50 + 10);

                App.FuncChk.Clear();
                foreach (InnerJson2 o in Funcl1) {
                    InnerJson2 item1 = new InnerJson2();
                    Tools.PCopy(o, item1);
                    App.FuncChk.Add(item1);
                }
            }
        }
    }
}
