/*
 * Bootstraps the app: it loads stored system settings through RestService, picks a font-size theme
 * dictionary from two of those settings, starts loading remote configuration and content lists
 * into static fields, and chooses the first page from connectivity and a settings flag.
 * rs.ReadSys() must run before anything reads SysSetting. ReadDataAsync is started without being
 * awaited, so the first page can appear before the static lists are filled. Its requests run one
 * after another, and failures are mostly swallowed so that later steps still run.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelmeLio.Services;
using SelmeLio.ViewModels;
using SelmeLio.Models;
using SelmeLio.Themes;
using Xamarin.Essentials;

namespace SelmeLio
{
    public partial class App : Application
    {
        /// <summary>
        /// Appended as the AppId query value to every request URL built in ReadDataAsync.
        /// </summary>
        public static int Func = 1;
        /// <summary>
        /// This is the default only; ReadDataAsync overwrites it with the Name of the Id 0 item
        /// from the function list, or with an empty string if there is no such item.
        /// </summary>
        public static string AppDisName = "掌上新营口";
        public static string VideoUrl = "";
        public static string CoverUrl = "";
        public static string Appendix = "";
        /// <summary>
        /// FuncList holds every fetched item with a nonzero Id, while FuncChk holds only those
        /// whose LabNew3 is "0"; FuncChk may keep older entry objects across refreshes.
        /// </summary>
        public static List<InnerJson2> FuncList = new List<InnerJson2>();
        public static List<InnerJson2> FuncChk = new List<InnerJson2>();
        public static List<OutJson> PYQ = new List<OutJson>();
        /// <summary>
        /// The constructor dereferences this right after rs.ReadSys(), so that call is expected to
        /// have set it.
        /// </summary>
        public static OutJson SysSetting;
        public static OutJson SysSColors;
        public static List<OutJson> BDBList = new List<OutJson>();
        public static List<OutJson> McList = new List<OutJson>();
        public static List<OutJson> AdList = new List<OutJson>();
        public static List<OutJson> NewsList = new List<OutJson>();
        public static List<OutJson> PicNewsList = new List<OutJson>();
        /// <summary>
        /// Stays null if the request fails or returns a non-success status; an empty result gives a
        /// default item with Id 1 instead.
        /// </summary>
        public static OutJson NewspaperURL;

        public App()
        {
            InitializeComponent();

            DependencyService.Register<MockDataStore>();
            RestService rs = new RestService();
            rs.ReadSys();
            // fp selects the D or F theme family and fz selects the size.
            int fp = SysSetting.I1, fz = SysSetting.I2;
            // When I8 is not 1, the stored values are ignored and fp = 1, fz = 1 picks
            // SmallFTheme; for example, I8 = 0, I1 = 0, I2 = 3 yields SmallFTheme rather than
            // LargeDTheme.
            if (SysSetting.I8 != 1)
            {
                fp = 1; fz = 1;
                rs.SetSysTxt();
            }
            rs.ChkLocationAsync();
            try
            {
                // An out-of-range fz falls back to the Small theme of the chosen family, and an
                // out-of-range fp falls back to SmallDTheme; for example, fp = 0, fz = 2 gives
                // MediumDTheme, and fp = 1, fz = 7 gives SmallFTheme.
                switch (fp)
                {
                    case 0:
                        switch (fz)
                        {
                            case 0:
                                Current.Resources.MergedDictionaries.Add(new TinyDTheme());
                                break;
                            case 1:
                                Current.Resources.MergedDictionaries.Add(new SmallDTheme());
                                break;
                            case 2:
                                Current.Resources.MergedDictionaries.Add(new MediumDTheme());
                                break;
                            case 3:
                                Current.Resources.MergedDictionaries.Add(new LargeDTheme());
                                break;
                            default:
                                Current.Resources.MergedDictionaries.Add(new SmallDTheme());
                                break;
                        }
                        break;

                    case 1:
                        switch (fz)
                        {
                            case 0:
                                Current.Resources.MergedDictionaries.Add(new TinyFTheme());
                                break;
                            case 1:
                                Current.Resources.MergedDictionaries.Add(new SmallFTheme());
                                break;
                            case 2:
                                Current.Resources.MergedDictionaries.Add(new MediumFTheme());
                                break;
                            case 3:
                                Current.Resources.MergedDictionaries.Add(new LargeFTheme());
                                break;
                            default:
                                Current.Resources.MergedDictionaries.Add(new SmallFTheme());
                                break;
                        }
                        break;

                    default:
                        Current.Resources.MergedDictionaries.Add(new SmallDTheme());
                        break;
                }
            }
            catch
            {
                // Any exception while adding a theme still leaves SmallDTheme merged, so the
                // resources are present.
                Current.Resources.MergedDictionaries.Add(new SmallDTheme());
            }

            // This runs synchronously only up to its first network await; the constructor then
            // goes on to set MainPage while the remaining loads finish later.
            ReadDataAsync();

            // Connectivity is checked first, so NoInternet is shown regardless of I8; otherwise I8
            // == 1 selects FirstPage1 and any other value selects FirstPage.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MainPage = new NoInternet(this);
            }
            else if (SysSetting.I8 != 1)
            {
                MainPage = new NavigationPage(new FirstPage(this));
            }
            else
            {
                MainPage = new NavigationPage(new FirstPage1(this));
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }

        private async Task ReadDataAsync()
        {
            RestService rs = new RestService();
            //动态换肤
            string APISys = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=26&Dep=0&AppId=" + Func.ToString() + "&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";

            try
            {
                HttpClient httpClientSys = new HttpClient();
                HttpResponseMessage responseSys = await httpClientSys.GetAsync(APISys);
                if (responseSys.IsSuccessStatusCode)
                {
                    var contentSys = await responseSys.Content.ReadAsStringAsync();
                    var DataSys = JsonConvert.DeserializeObject<List<OutJson>>(contentSys);
                    // The response is applied only when it holds exactly one item; S3 == "0"
                    // becomes the status bar's boolean argument, S4 to S8 must be hex colour
                    // strings, and S7 is used for both the tab foreground and the tab title.
                    if (DataSys != null && DataSys.Count == 1)
                    {
                        App.SysSColors = DataSys.Single();
                        rs.SetSysTxt();
                        DependencyService.Get<IStatusBarColor>().SetColoredStatusBar(SysSColors.S2, SysSColors.S3 == "0");
                        App.Current.Resources["NTopBackgroundColor"] = Color.FromHex(SysSColors.S4);
                        App.Current.Resources["NTopForegroundColor"] = Color.FromHex(SysSColors.S5);
                        App.Current.Resources["TabBarBackgroundColor"] = Color.FromHex(SysSColors.S6);
                        App.Current.Resources["TabBarForegroundColor"] = Color.FromHex(SysSColors.S7);
                        App.Current.Resources["TabBarUnselectedColor"] = Color.FromHex(SysSColors.S8);
                        App.Current.Resources["TabBarTitleColor"] = Color.FromHex(SysSColors.S7);
                    }
                }
            }
            catch { }


            string APINews = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=30&Dep=0&AppId=" + Func.ToString() + "&Act=0&Func=58&StartDate=2000-1-1&EndDate=2000-1-1";
            List<OutJson> newspaperUrls = new List<OutJson>();
            try
            {
                HttpClient httpClientNews = new HttpClient();
                HttpResponseMessage responseNews = await httpClientNews.GetAsync(APINews);
                if (responseNews.IsSuccessStatusCode)
                {
                    var contentNews = await responseNews.Content.ReadAsStringAsync();
                    newspaperUrls = JsonConvert.DeserializeObject<List<OutJson>>(contentNews);
                    // If deserialisation yields null, this line throws, and the catch below leaves
                    // NewspaperURL unchanged.
                    if (newspaperUrls.Count != 0)
                    {
                        NewspaperURL = newspaperUrls[0];
                    }
                    else
                    {
                        NewspaperURL = new OutJson { Id = 1, S1 = "http://www.newspaper.example" };
                    }
                }
            }
            catch { }

            string APIFLists = "https://www.newsportal.example/newsapp/Sys/First/PassFuncLists1?AppId=" + Func.ToString();
            var NList = await rs.GetInnerJsonAsync(APIFLists);
            // A null list skips this whole block, leaving FuncList, FuncChk and the app info
            // fields as they were.
            if (NList != null)
            {
                // The item with Id 0 carries app info, not a function, so it is excluded here and
                // read separately below.
                var dFuncList = NList.Where(o => o.Id != 0).ToList();
                bool md = false;
                bool isNew = true;
                // md becomes true as soon as any fetched item has no entry in the current FuncList
                // matching both Id and Name; for example, a held item (5, "A") against a fetched
                // (5, "B") sets md. Items that were only removed never set md, because only
                // fetched items are checked.
                foreach (var item in dFuncList)
                {
                    isNew = true;
                    foreach (var itemC in FuncList)
                    {
                        if (item.Id == itemC.Id && item.Name == itemC.Name)
                        {
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        md = true;
                        break;
                    }
                }
                if (md)
                {
                    // When the list has changed, FuncChk is rebuilt from scratch from the fresh
                    // list.
                    FuncList = dFuncList;
                    FuncChk = dFuncList.Where(o => o.Id != 0 && o.LabNew3 == "0").ToList();
                    rs.SetSysTxt();
                }
                else
                {
                    FuncList = dFuncList;
                    if (SysSetting.I8 != 1)
                    {
                        FuncChk = NList.Where(o => o.Id != 0 && o.LabNew3 == "0").ToList();
                        rs.SetSysTxt();
                    }
                    else
                    {
                        // When the list is unchanged and I8 is 1, FuncChk is reconciled instead of
                        // replaced: Ids missing from rl1 are removed, and new Ids are appended as
                        // PCopy copies. For example, held Ids {1, 2, 3} and fetched {2, 3, 4} give
                        // {2, 3, 4}, keeping the existing objects for 2 and 3.
                        var rl1 = NList.Where(o => o.Id != 0 && o.LabNew3 == "0").ToList();
                        var vs1 = rl1.Select(o => o.Id).ToList();
                        FuncChk.RemoveAll(o => vs1.Contains(o.Id) == false);

                        var vs2 = FuncChk.Select(o => o.Id).ToList();
                        foreach (var item in rl1.Where(o => vs2.Contains(o.Id) == false).ToList())
                        {
                            InnerJson2 p = new InnerJson2();
                            Services.Tools.PCopy(item, p);
                            FuncChk.Add(p);
                        }
                        rs.SetSysTxt();
                    }
                }

                // SingleOrDefault throws if more than one item has Id 0, and this step is outside
                // any try block.
                var itemAppInfo = NList.SingleOrDefault(o => o.Id == 0);
                AppDisName = itemAppInfo == null ? "" : itemAppInfo.Name;
                VideoUrl = itemAppInfo == null ? "" : itemAppInfo.LabNew1;
                CoverUrl = itemAppInfo == null ? "" : itemAppInfo.LabNew2;
                Appendix = itemAppInfo == null ? "" : itemAppInfo.LabNew3;
            }



            // Unlike the other requests, this one sends SysSetting.Id as the Act value.
            string API1 = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=22&Dep=0&AppId=" + Func.ToString() + "&Act=" + SysSetting.Id.ToString() + "&Func=58&StartDate=2000-1-1&EndDate=2000-1-1";
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(API1);
                if (response.IsSuccessStatusCode)
                {
                    // The sort below compares S2 as strings, so "9" orders before "10" when
                    // descending.
                    var content = await response.Content.ReadAsStringAsync();
                    //同时按序号倒序
                    PYQ = JsonConvert.DeserializeObject<List<OutJson>>(content).OrderByDescending(o => o.S2).ToList();
                }
            }
            catch { }

            //兼容、口播
            string API2 = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=14&Dep=0&AppId=" + Func.ToString() + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
            // This request and the next one pass the current local time as StartDate, while the
            // other requests use a fixed date.
            try
            {
                HttpClient httpClient2 = new HttpClient();
                HttpResponseMessage response2 = await httpClient2.GetAsync(API2);
                if (response2.IsSuccessStatusCode)
                {
                    var content2 = await response2.Content.ReadAsStringAsync();
                    BDBList = JsonConvert.DeserializeObject<List<OutJson>>(content2);
                }
            }
            catch { }
            //滚动新闻
            string API3 = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=3&Dep=0&AppId=" + Func.ToString() + "&Act=0&Func=0&StartDate=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";

            // The result is assigned without a null check, so whatever GetOutJsonAsync returns
            // replaces the previous list; the same holds for PicNewsList and AdList below.
            NewsList = await rs.GetOutJsonAsync(API3);
            //图标新闻
            string API4 = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=18&Dep=0&AppId=" + Func.ToString() + "&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";

            PicNewsList = await rs.GetOutJsonAsync(API4);
            //广告
            string API5 = "https://www.newsportal.example/newsapp/Sys/First/OuterRequest?Nums=28&Dep=0&AppId=" + Func.ToString() + "&Act=0&Func=0&StartDate=2000-1-1&EndDate=2000-1-1";

            AdList = await rs.GetOutJsonAsync(API5);
        }



    }

}
