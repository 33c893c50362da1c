/*
 * Shows the current weather in two labels, keeps a tab strip (Titles) built from a fixed leading
 * entry with Id 0 plus each App.FuncChk item, and swaps MainViewF's content to match the selected
 * Id. RunFunc is the central path: the constructor, row taps and swipes all call it, and each call
 * rebuilds Titles and may replace the content view. raId holds the current selection and is shared
 * by the swipe and search handlers. Titles reaches the screen only once OnAppearing assigns it to
 * MenuSc.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Services;
using System.Linq;
using System;
using SelmeLio.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Rebuilt in place on every RunFunc call, so the bound MenuSc follows Clear and Add
        /// without being reassigned.
        /// </summary>
        public ObservableCollection<InnerJson2> Titles { get; private set; }
        RestService restService = new RestService();
        /// <summary>
        /// Id of the current selection; OnSwiped uses it to find neighbours and the search handler
        /// passes it to SearchNews.
        /// </summary>
        public int raId;
        /// <summary>
        /// Created the first time Id 0 is selected and reused after that, so going back to the
        /// leading entry keeps the same view instance.
        /// </summary>
        MainView mainView;
        public MainPage()
        {
            InitializeComponent();
            // GetWeather returns its result directly, so the labels are filled before the tabs are
            // built.
            var weather = restService.GetWeather();
            this.LabTop1.Text = weather.weather;
            this.LabTop2.Text = weather.temperature + "℃";
            Titles = new ObservableCollection<InnerJson2>();
            // Starts on the leading entry, which shows mainView.
            RunFunc(0);
        }
        public void RunFunc(int Id)
        {
            // Stored before the try block, so raId keeps the new selection even if the rebuild
            // fails.
            this.raId = Id;
            try
            {
                // The selected row gets S7, "Bold" and Chk true and every other row gets S8 and
                // "none", so the highlight comes from these fields alone.
                this.Titles.Clear();
                var Items = App.FuncChk.ToList();
                var i = 0;

                var one0 = new InnerJson2();
                one0.Id = 0;
                one0.Name = "推荐";
                if (Id == 0)
                {
                    one0.LabNew3 = App.SysSColors.S7;
                    one0.LabNew2 = "Bold";
                    one0.LabNew1 = "16";
                    one0.Chk = true;
                    try
                    {
                        if (mainView == null)
                        {
                            mainView = new MainView(this);
                        }
                        MainViewF.Content = mainView;
                    }
                    catch { }
                }
                else
                {

                    one0.LabNew3 = App.SysSColors.S8;
                    one0.LabNew2 = "none";
                    one0.LabNew1 = "16";
                    one0.Chk = false;

                }

                this.Titles.Add(one0);

                foreach (var one in Items)
                {
                    // Counts the FuncList entries whose LabNew3 equals this item's Id as a string;
                    // zero leads to BranchViews and any other count to Political.
                    var funcCount = App.FuncList.Count(o => o.LabNew3 == one.Id.ToString());
                    var one1 = new InnerJson2();
                    Services.Tools.PCopy(one, one1);

                    if (Id == one.Id)
                    {
                        one1.Id = one.Id;
                        one1.LabNew3 = App.SysSColors.S7;
                        one1.LabNew2 = "Bold";
                        one1.LabNew1 = "16";
                        one1.Chk = true;
                        // For Id 0 or -1 the row is styled as selected but neither the scroll
                        // position nor the content changes.
                        if (Id != 0 && Id != -1)
                        {


                            // i counts the FuncChk items before this one, and the +1 skips the
                            // leading entry at row 0; for example, the third item (i = 2) is row 3
                            // of Titles.
                            this.MenuSc.ScrollTo(i + 1, -1, ScrollToPosition.MakeVisible, true);
                            // These fixed Ids get their own views and are checked before funcCount
                            // is considered.
                            if (Id == 47)
                            {

                                this.MainViewF.Content = new BPView(59, "我要爆料");
                            }
                            else if (Id == 53)
                            {

                                this.MainViewF.Content = new DSViews();
                            }
                            else if (Id == 75)
                            {


                                this.MainViewF.Content = new DBView();
                            }
                            else if (funcCount == 0)
                            {

                                this.MainViewF.Content = new BranchViews(Id);
                            }
                            else
                            {

                                this.MainViewF.Content = new Political(Id);
                            }
                        }
                    }
                    else
                    {
                        one1.Id = one.Id;
                        one1.LabNew3 = App.SysSColors.S8;
                        one1.LabNew2 = "none";
                        one1.LabNew1 = "16";
                        one1.Chk = false;
                    }
                    i++;
                    this.Titles.Add(one1);

                }
            }
            catch { }
        }

        /// <summary>
        /// Left moves to the next FuncChk entry and Right to the previous one; NewId stays 0 when
        /// there is no neighbour, which selects the leading entry.
        /// </summary>
        private void OnSwiped(object sender, SwipedEventArgs e)
        {
            int preId = 0;
            int NewId = 0;
            switch (e.Direction)
            {

                case SwipeDirection.Left:
                    preId = this.raId;
                    if (preId == 0)
                    {
                        if (App.FuncChk.Count > 0)
                            NewId = App.FuncChk[0].Id;
                    }
                    else
                    {
                        // If two FuncChk entries share the same Id, SingleOrDefault throws inside
                        // this handler.
                        var o = App.FuncChk.SingleOrDefault(o => o.Id == preId);
                        if (o != null)
                        {
                            // On the last entry NewId stays 0, so swiping left from the end goes
                            // back to the leading entry.
                            if (App.FuncChk.IndexOf(o) < App.FuncChk.Count - 1)
                                NewId = App.FuncChk[App.FuncChk.IndexOf(o) + 1].Id;
                        }
                    }
                    if (NewId != preId)
                    {
                        RunFunc(NewId);
                    }


                    break;

                case SwipeDirection.Right:
                    preId = this.raId;
                    // From the leading entry o1 is null unless FuncChk contains Id 0, so NewId
                    // equals preId and nothing happens; from the first FuncChk item it goes back
                    // to Id 0.
                    var o1 = App.FuncChk.SingleOrDefault(o => o.Id == preId);

                    if (o1 != null)
                    {
                        if (App.FuncChk.IndexOf(o1) > 0)
                            NewId = App.FuncChk[App.FuncChk.IndexOf(o1) - 1].Id;

                    }
                    if (NewId != preId)
                    {

                        RunFunc(NewId);
                    }

                    break;
            }
        }
        public void OnSearchBarButtonPressed(object sender, System.EventArgs e)
        {
            // Null text counts as empty, and an empty keyword leaves the content unchanged.
            var keyword = nc.Text == null ? "" : nc.Text;
            if (keyword != "")
            {

                this.MainViewF.Content = new SearchNews(raId, keyword);
            }
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new FuncListCont(this));
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            // Each row carries its Id as a string in ClassId, and int.Parse throws if that string
            // is not numeric.
            var sl = sender as StackLayout;
            var Id = int.Parse(sl.ClassId);
            Device.BeginInvokeOnMainThread(() => RunFunc(Id));

        }
        public void DA(string word)
        {
            DisplayAlert("", word, "确定");
        }
        /// <summary>
        /// Running and Running1 replace the content directly, without touching Titles or raId.
        /// </summary>
        public void Running(int Id)
        {

            this.MainViewF.Content = new BranchViews(Id);
        }
        public void Running1(int Id)
        {

            this.MainViewF.Content = new Political(Id);
        }


        protected override void OnAppearing()
        {
            // Assigned on each appearance, so the strip is bound again whenever the page becomes
            // visible.
            this.MenuSc.ItemsSource = this.Titles;
        }

        async Task ChkVerAsync()
        {
            string Url = "https://app.example/newsapi/Sys/First/ChkVer?AppId=1";
            var res1 = await restService.GetYZMAsync(Url);
            if (res1.Id == 1)
            {
                if (Xamarin.Essentials.AppInfo.VersionString.Trim() != res1.Name.Trim())
                {
                    await DisplayAlert("", "当前不是最新版，请您到对应的应用宝或应用商城升级为" + res1.Name.Trim() + "！", "确定");

                }
            }
            else
                await DisplayAlert("", res1.Appendix, "确定");


        }
    }
}
