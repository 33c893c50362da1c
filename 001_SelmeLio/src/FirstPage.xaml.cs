/*
 * Shows a start-up carousel of items fetched from a web endpoint, then replaces the app's main
 * page. OnAppearing starts RunningAsync, which downloads and filters the list and fills the
 * carousel. If loading fails, it shows an alert and leaves at once. When the last item is visible,
 * the skip button appears; if App.SysSetting.I8 is 1, a one-second timer also counts down. The
 * final tick disposes the timer, and its Disposed handler calls LeaveFirstPage, while tapping the
 * button leaves immediately.
 */
using System;
using System.IO;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using SelmeLio.Models;

namespace SelmeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPage : ContentPage
    {
        // Field
        readonly App _app;

        /// <summary>
        /// Carousel items bound to samp, filled only by RunningAsync.
        /// </summary>
        private readonly List<FirstPageDataC> firstPageDataCs = new List<FirstPageDataC>();
        private readonly Timer timer = new Timer();
        /// <summary>
        /// Seconds shown on the skip button: 5 at first, reset to 3 whenever the user swipes off
        /// the last item.
        /// </summary>
        private int countSecond = 5;
        public FirstPage(App app)
        {
            InitializeComponent();
            _app = app;
            // System.Timers.Timer raises Elapsed on a worker thread, so each handler pushes its UI
            // work onto the main thread.
            timer.Interval = 1000;
            timer.Elapsed += Timer_Tick;
            // Disposal is the countdown's exit path: Timer_Tick disposes the timer, which raises
            // Disposed and navigates away.
            timer.Disposed += Timer_Disposed;
        }

        async Task RunningAsync()
        {
            // App.Func is passed as the AppId query value.
            string getUrl = "https://www.news-media.example/newsapp/Sys/First/InnerRequest?Nums=1&Dep=0&AppId=" + App.Func + "&Act=0&Func=1&StartDate=2000-1-1&EndDate=2000-1-1";
            List<OutJson> outJsons = new List<OutJson>();
            try
            {
                using var client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(getUrl);
                if (response.IsSuccessStatusCode)
                {
                    outJsons = JsonConvert.DeserializeObject<List<OutJson>>(await response.Content.ReadAsStringAsync());
                    // Only records whose I1 is 1 are shown.
                    outJsons = outJsons.Where(o => o.I1 == 1).ToList();
                    if (outJsons.Count == 0)
                    {
                        //如果没有设置，则退出程序闪吧
                        _app.MainPage = new NavigationPage(new Views.AlertNotice(_app)) ;
                    }
                    foreach (var outjson in outJsons)
                    {
                        firstPageDataCs.Add(new FirstPageDataC
                        {
                            Id = outjson.Id,
                            Words = outjson.S2,
                            ImageUrl = "https://www.news-media.example/newsapp/" + outjson.S1
                        });
                    }
                    // With a single item the carousel position never changes, so the button and
                    // countdown start here instead of in OnPositionChanged.
                    if (outJsons.Count == 1)
                    {
                        bt.Opacity = 1;
                        if (App.SysSetting.I8 == 1)
                        {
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
            catch
            {
                // Any exception, including network or JSON errors, alerts the user and navigates
                // away.
                await DisplayAlert("", "加载失败！", "确定");
                LeaveFirstPage();
            }

            samp.ItemsSource = firstPageDataCs;
        }
        /// <summary>
        /// Copies the packaged asset named by filename into app data as First.jpg, only when that
        /// file is absent, so an existing copy is never overwritten.
        /// </summary>
        public async static Task CopyImageIfNotExists(string filename)
        {
            string folderPath = FileSystem.AppDataDirectory;
            string targetFile = Path.Combine(folderPath, "First.jpg");

            if (!File.Exists(targetFile))
            {
                using (Stream inputStream = await FileSystem.OpenAppPackageFileAsync(filename))
                using (FileStream outputStream = File.Create(targetFile))
                {
                    await inputStream.CopyToAsync(outputStream);
                }
            }
        }
        private void Timer_Disposed(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LeaveFirstPage();
            });
        }
        /// <summary>
        /// I8 equal to 1 opens the shell; any other value opens AlertNotice.
        /// </summary>
        private void LeaveFirstPage()
        {
            if (App.SysSetting.I8 == 1)
            {
                _app.MainPage = new AppShell();
            }
            else
            {
                _app.MainPage = new NavigationPage(new Views.AlertNotice(_app));
            }
        }

        protected override void OnAppearing()
        {
            a1.Opacity = 0;
            bt.Opacity = 0;
            // The task is discarded; RunningAsync catches its own exceptions.
            _ = RunningAsync();
        }
        private void OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            // True when the last carousel item is showing.
            if (e.CurrentPosition == firstPageDataCs.Count - 1)
            {
                bt.Opacity = 1;
                if (App.SysSetting.I8 == 1)
                {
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
                try
                {
                    timer.Enabled = false;
                    // A later countdown restarts from 3 rather than 5.
                    countSecond = 3;
                    timer.Stop();
                }
                catch { }
            }
        }
        private void OnButtonClicked(object sender, EventArgs e)
        {
            timer.Stop();
            // Unhooking Tick means later Elapsed events can't dispose the timer and trigger a
            // second navigation.
            timer.Elapsed -= Timer_Tick;
            LeaveFirstPage();
        }

        public void Timer_Tick(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                countSecond--;
                bt.Text = "跳过 " + countSecond.ToString() + " 秒";
                // Starting from 5 the button shows 4, 3, 2, 1 and disposes at 1, so about four
                // seconds; starting from 3 it takes two ticks.
                if (countSecond <= 1)
                {
                    timer.Dispose();
                }
            });
        }
    }
}
