/*
 * Shows a sequence of slides fetched from a remote endpoint, then replaces the app's MainPage with
 * an AppShell. OnAppearing hides a1 and bt and starts RunningAsync. RunningAsync downloads a JSON
 * list, keeps entries whose I1 is 4, turns each into a FirstPageDataC and binds the list to samp.
 * On the last slide bt becomes visible: when App.SysSetting.I8 is 1 it shows a skip countdown
 * driven by the one-second timer, otherwise a fixed caption. The page is left by clicking bt, by
 * the countdown disposing the timer, by a load failure, or by an empty list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;

namespace SelmeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPage1 : ContentPage
    {
        /// <summary>
        /// Leaving the page means assigning a new AppShell to this App's MainPage.
        /// </summary>
        private readonly App _app;
        /// <summary>
        /// Filled by RunningAsync; OnPositionChanged also uses its Count to detect the last slide.
        /// </summary>
        private readonly List<FirstPageDataC> firstPageDataCs = new List<FirstPageDataC>();
        /// <summary>
        /// Without a SynchronizingObject, Elapsed fires on a thread-pool thread, so the handlers
        /// marshal their UI work to the main thread.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Seconds shown in the skip caption, starting at 5; Timer_Tick counts it down.
        /// </summary>
        int countSecond = 5;
        public FirstPage1(App app)
        {
            InitializeComponent();
            _app = app;
            timer.Interval = 1000;
            timer.Elapsed += Timer_Tick;
            // Timer_Dispose is not called directly here: disposing the timer at the end of the
            // countdown raises Disposed, which is what leaves the page.
            timer.Disposed += Timer_Disposed;
        }

        private async Task RunningAsync()
        {
            // App.Func is passed as the AppId query value.
            string geturl = "https://www.newsportal.example/portal/Sys/First/InnerRequest?Nums=1&Dep=0&AppId=" + App.Func + "&Act=0&Func=1&StartDate=2000-1-1&EndDate=2000-1-1";
            List<OutJson> outJsons = new List<OutJson>();
            try { using (var client = new HttpClient())
                {

                    HttpResponseMessage response = await client.GetAsync(geturl);
                    if (response.IsSuccessStatusCode)
                    {
                        outJsons = JsonConvert.DeserializeObject<List<OutJson>>(await response.Content.ReadAsStringAsync());
                        // Only entries whose I1 equals 4 become slides.
                        outJsons = outJsons.Where(o => o.I1==4).ToList();
                        if (outJsons.Count == 0)
                        {
                            // MainPage is swapped, but the method keeps running and binds the
                            // empty list below.
                            _app.MainPage = new AppShell();
                        }

                        foreach (OutJson item in outJsons)
                        {
                            FirstPageDataC firstPageDataC = new FirstPageDataC();
                            firstPageDataC.Id = item.Id;
                            firstPageDataC.Words = item.S2;
                            // S1 is appended to the portal base address to form an absolute image
                            // address.
                            firstPageDataC.ImageUrl = "https://www.newsportal.example/portal/" + item.S1;
                            firstPageDataCs.Add(firstPageDataC);
                        }

                        // With one entry, position 0 is already the last slide, so the setup from
                        // OnPositionChanged is done here.
                        if (outJsons.Count == 1)
                        {
                            bt.Opacity = 1;
                            if (App.SysSetting.I8!=1)
                            {
                                bt.Text = "开始体验";
                            }
                            else
                            {
                                //倒计时
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    bt.Text = "跳过 " + countSecond.ToString() + " 秒";
                                });
                                timer.Enabled = true;
                                timer.Start();

                              
                            }
                            
                        }


                    }
                
                }

            }

             
            catch
            {
                // Any exception from the request, the parsing or the UI updates lands here: an
                // alert, then the page is left.
                await DisplayAlert("", "加载失败！", "确定");
                LeaveFirstPage();
            }

            // Runs after success and after failure alike, so samp may receive an empty or partial
            // list.
            samp.ItemsSource = firstPageDataCs;
        }

        /// <summary>
        /// Copies the packaged file to AppDataDirectory only when First.jpg is absent; the target
        /// name is fixed, so a later call with a different filename changes nothing.
        /// </summary>
        public static async Task CopyImageIfNotExists(string filename)
        {

            string folderPath = FileSystem.AppDataDirectory;

            string targetFile = Path.Combine(folderPath, "First.jpg");

            if (!File.Exists(targetFile))
            {
                using (var inputStream = await FileSystem.OpenAppPackageFileAsync(filename))
                using (var outputStream = File.Create(targetFile))
                    await inputStream.CopyToAsync(outputStream);
            }
        }

        /// <summary>
        /// Raised by the Dispose call in Timer_Tick when the countdown ends.
        /// </summary>
        void Timer_Disposed(object sender, EventArgs e)
        {
            //在计时器关闭后调用的
            Device.BeginInvokeOnMainThread(() =>
            {
                LeaveFirstPage();
            });
        }

        private void LeaveFirstPage()
        {
            _app.MainPage = new AppShell();
        }

        protected override void OnAppearing()
        {
            a1.Opacity = 0;
            bt.Opacity = 0;

            // The task is not awaited, so OnAppearing returns before the download completes.
            RunningAsync();
        }

        void OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (e.CurrentPosition == firstPageDataCs.Count - 1)
            {
                bt.Opacity = 1;
                if (App.SysSetting.I8 != 1)
                {
                    bt.Text = "开始体验";
                }
                else
                {
                    //倒计时
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        bt.Text = "跳过 " + countSecond.ToString() + " 秒";
                    });
                    timer.Enabled = true;
                    timer.Start();

                    
                }
            }
            else
            {
                bt.Opacity = 0;
                bt.Text = "";
                try { timer.Enabled = false;
                    // Leaving the last slide stops the countdown and sets it to 3, so returning to
                    // the last slide starts the countdown from 3 rather than 5.
                    countSecond = 3;
                    timer.Stop();
                }
                catch { }

            }
        }

        void OnButtonClicked(object sender, EventArgs e)
        {
            timer.Stop();
            // Unhooking Tick keeps a tick that is already queued from changing the caption or
            // disposing the timer after the page is left.
            timer.Elapsed -= Timer_Tick;
            LeaveFirstPage();
        }

        /// <summary>
        /// Starting from 5, successive ticks show 4, 3, 2 and 1; at 1 the timer is disposed and
        /// Timer_Disposed leaves the page, about four seconds after the start.
        /// </summary>
        public void Timer_Tick(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                countSecond--;
                bt.Text = "跳过 " + countSecond.ToString() + " 秒";
                if (countSecond <= 1)
                {
                    timer.Dispose();
                }
            });

        }
    }
}
