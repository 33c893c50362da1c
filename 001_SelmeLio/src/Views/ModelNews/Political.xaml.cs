/*
 * Shows the entries of App.FuncList whose LabNew3 equals the given Id as a list bound to MenuSc,
 * with a content pane below it. The constructor filters that list once into subFuncs and selects
 * the first entry. Each later tap selects the entry whose Id is held in the tapped layout's
 * ClassId. RunFunc rebuilds Titles from subFuncs, marks the selected entry through LabNew1–LabNew3
 * and Chk, and puts the matching view into MainViewF.
 */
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
        List<InnerJson2> subFuncs = new List<InnerJson2>();
        public Political(int Id)
        {
            _id = Id;
            InitializeComponent();
            Titles = new ObservableCollection<InnerJson2>();
            MenuSc.ItemsSource = Titles;
            // ToList takes a snapshot, so RunFunc works from it and later additions to
            // App.FuncList are not shown. If nothing matches, no entry is selected and MainViewF
            // keeps its initial content.
            subFuncs = App.FuncList.Where(o => o.LabNew3 == Id.ToString()).ToList();
            var first = subFuncs.FirstOrDefault();
            if (first != null)
            {
                RunFunc(first.Id);
            }
        }

        public void RunFunc(int Id)
        {
            
            try
            {
                Titles.Clear();
                int ii = 0;
               
                foreach (var item in subFuncs)
                {
                    var title = new InnerJson2();
                    // The styling below is set on this new object, so the entries in subFuncs keep
                    // the LabNew3 values the filter matched on.
                    Tools.PCopy(item, title);
                    if (Id == item.Id)
                    {
                       
                        title.Id = item.Id;
                        title.LabNew3 = "#000000";
                        title.LabNew2 = "Bold";
                        title.LabNew1 = "3";
                        title.Chk = false;

                        // Id 75 gets a DBView; every other selected Id gets a BranchViews built
                        // for that Id.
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
                        title.Id = item.Id;
                        title.LabNew3 = "#BF000000";
                        title.LabNew2 = "none";
                        title.LabNew1 = "0";
                        title.Chk = true;

                    }
                    ii++;
                    Titles.Add(title);
                }
              




            }
            catch { }

        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            StackLayout stackLayout = sender as StackLayout;
            // The sender must be a StackLayout whose ClassId holds an integer, or this line
            // throws.
            int Id = int.Parse(stackLayout.ClassId);
            _id = Id;
            Device.BeginInvokeOnMainThread(async () =>
            {
                RunFunc(Id);
            });
        }
    }
}
