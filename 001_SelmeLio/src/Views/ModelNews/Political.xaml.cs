using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    public partial class Political : ContentView
    {
        public ObservableCollection<InnerJson2> Titles { get; private set; }
        private int _id = 0;
        List<InnerJson2> temm = new List<InnerJson2>();
        public Political(int Id)
        {
            _id = Id;
            InitializeComponent();
            Titles = new ObservableCollection<InnerJson2>();
            MenuSc.ItemsSource = Titles;
            temm = App.FuncList.Where(o => o.LabNew3 == Id.ToString()).ToList();
            var v1 = temm.FirstOrDefault();
            if (v1 != null)
            {
                runfuncAsync(v1.Id);
            }
        }

        public void runfuncAsync(int Id)
        {
            
            try
            {
                Titles.Clear();
                int ii = 0;
               
                foreach (var item in temm)
                {
                    var v = new InnerJson2();
                    Tools.PCopy(item, v);
                    if (Id == item.Id)
                    {
                       
                        v.Id = item.Id;
                        v.LabNew3 = "#000000";
                        v.LabNew2 = "Bold";
                        v.LabNew1 = "3";
                        v.Chk = false;

                        if (Id == 75)
                        {
                            this.MainViewF.Content = new DBView();
                        }
                        else
                        {
                           
                            this.MainViewF.Content = new BranchViews(Id);
                        }
                        
                        
                    }
                    else
                    {
                        v.Id = item.Id;
                        v.LabNew3 = "#BF000000";
                        v.LabNew2 = "none";
                        v.LabNew1 = "0";
                        v.Chk = true;

                    }
                    ii++;
                    Titles.Add(v);
                }
              




            }
            catch { }

        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            StackLayout stackLayout = sender as StackLayout;
            int Id = int.Parse(stackLayout.ClassId);
            _id = Id;
            Device.BeginInvokeOnMainThread(async () =>
            {
                runfuncAsync(Id);
            });
        }
    }
}
