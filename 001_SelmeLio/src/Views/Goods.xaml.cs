/*
 * Shows one goods item on a detail page and lets the user order it. The constructor copies the
 * passed item into the page's own `outJson`, fixes its image name and fills the header labels,
 * then `runAsync` turns the HTML in `S9` into native labels, images and video players. Tapping
 * `SC` calls `ordergoodsAsync`, which sends the item and user ids to the server, reports the reply
 * in an alert and returns to the previous page when the order succeeds.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Linq;
using FFImageLoading.Forms;
using SelmeLio.Services;
using SelmeLio.Models;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Goods : ContentPage
    {
        public Goods(OutJson outJson1)
        {
            InitializeComponent();
            // The field initializer on `outJson` runs before this constructor body, so the target
            // object already exists when values are copied into it. Later code reads only the
            // copy, not `outJson1`.
            Tools.PCopy(outJson1, outJson);
            if (outJson.S4 == null || outJson.S4 == "")
            {
                outJson.S4 = "YKXWCM.png";
            }
            else if (outJson.S4.StartsWith("http"))
            {
                outJson.S4 = outJson.S4.LastIndexOf('.') < 2 ? outJson.S4 : outJson.S4.Substring(0, outJson.S4.LastIndexOf('.') - 2) + outJson.S4.Substring(outJson.S4.LastIndexOf('.'));
            }
            img4.Source = outJson.S4;
            l14.Text = outJson.S14;
            l15.Text = outJson.I2.ToString();
            l1.Text = outJson.S1;
            l3.Text = outJson.S3;
            SC.Text = "(使用积分" + outJson.S14 + ")";
            // An `App.SysSetting.Id` of 0 hides the `lyBar` layout. That same id is sent as
            // `UserId` when ordering.
            if (App.SysSetting.Id == 0)
            {
                lyBar.IsVisible = false;
            }
            runAsync();
        }
        RestService restService = new RestService();
        OutJson outJson = new OutJson();
        private void runAsync()
        {
            // Shows `a1` while the content is built and hides it again at the end. The build runs
            // synchronously on the calling thread.
            a1.Opacity = 1.0;

            try
            {
                if (outJson != null)
                {
                    Label l = new Label();
                    l.Text = "商品详情";
                    l.HorizontalOptions = LayoutOptions.StartAndExpand;
                    l.Margin = new Thickness(20, 3, 0, 3);
                    l.FontAttributes = FontAttributes.Bold;
                    l.FontSize = 20;
                    l.TextColor = Color.FromHex("#2F80ED");
                    l.CharacterSpacing = 1;
                    l.LineHeight = 1.2;
                    l.SetDynamicResource(Label.StyleProperty, "MediumLabelStyle");
                    SL.Children.Add(l);
                    // Splitting on "<p" strips that tag prefix from each chunk. The leading chunk
                    // is empty when `S9` starts with "<p", and it is skipped. A chunk that holds
                    // both "<img" and "<video" is handled as images only.
                    foreach (string s0 in outJson.S9.Split(new string[] { "<p" }, StringSplitOptions.None).ToList())
                    {
                        if (s0 != "")
                        {
                            if (s0.Contains("<img"))
                            {
                                foreach (string s1 in s0.Split(new string[] { "<img" }, StringSplitOptions.None).ToList())
                                {
                                    if (s1 != "" && s1.Contains("src"))
                                    {
                                        // The +5 skips the five characters of `src="`, so this
                                        // assumes a double-quoted attribute. For `
                                        // src="/up/a.png">`, the `i2` search starts inside the
                                        // value and `imgUrl` is "/up/a.png".
                                        int i1 = s1.IndexOf("src") + 5;
                                        int i2 = s1.Substring(i1, s1.Length - i1).IndexOf("\"");
                                        string imgUrl = s1.Substring(i1, i2);
                                        // Relative paths are joined to the site base, and absolute
                                        // "http…" URLs pass through unchanged.
                                        if (imgUrl.Substring(0, 4) != "http")
                                        {
                                            imgUrl = "https://www.newsportal.example/portal" + imgUrl;
                                        }
                                        Grid lyo = new Grid
                                        {
                                            RowDefinitions =
                                              {
                                                    new RowDefinition { Height = 200 },
                                              },
                                            ColumnDefinitions =
                                              {
                                                    new ColumnDefinition()
                                              },
                                            Margin = new Thickness(0, 0, 0, 0),
                                        };
                                        CachedImage image = new CachedImage() { CacheType = FFImageLoading.Cache.CacheType.Memory, Margin = new Thickness(0, 0, 0, 0) };
                                        image.Source = imgUrl;
                                        // The row starts at 200 and is resized to keep the image's
                                        // aspect ratio once it loads. An 800×400 image in a
                                        // 360-wide grid gets 360*400/800 = 180. The resize is
                                        // marshalled to the main thread because it changes layout.
                                        image.Success += (sender, e) =>
                                        {
                                            int height = e.ImageInformation.OriginalHeight;
                                            int width = e.ImageInformation.OriginalWidth;
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                lyo.RowDefinitions[0].Height = (height * lyo.Width) / width;
                                            });

                                        };
                                        lyo.Children.Add(image, 0, 0);
                                        SL.Children.Add(lyo);
                                    }

                                }
                            }
                            else if (s0.Contains("<video"))
                            {
                                foreach (string s1 in s0.Split(new string[] { "<video" }, StringSplitOptions.None).ToList())
                                {
                                    if (s1 != "" && s1.Contains("src"))
                                    {
                                        int i1 = s1.IndexOf("src") + 5;
                                        int i2 = s1.Substring(i1, s1.Length - i1).IndexOf("\"");
                                        // Unlike images, every video path is prefixed with the
                                        // site base, whatever the `src` holds.
                                        string videoUrl = "https://www.newsportal.example" + s1.Substring(i1, i2);
                                        MediaElement me = new MediaElement() { Margin = new Thickness(0, 0, 0, 0), Source = videoUrl, ShowsPlaybackControls = true, AutoPlay = true, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, HeightRequest = 300 };
                                        SL.Children.Add(me);
                                    }

                                }
                            }
                            else
                            {
                                Label paragraph = new Label();
                                // The "<p" removed by the split is put back before the text goes
                                // to `NoHTML`, and two spaces are added as an indent.
                                paragraph.Text = "  " + RestService.NoHTML("<p" + s0);
                                paragraph.Margin = new Thickness(0, -10, 0, 0);
                                paragraph.SetDynamicResource(Label.StyleProperty, "SmallTLabelStyle");
                                SL.Children.Add(paragraph);
                            }
                        }

                    }
                }
            }
            catch { }
            // The empty catch above lets an error end the build early, but control still reaches
            // this line, so the indicator is hidden either way.
            a1.Opacity = 0.0;
        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        private async Task ordergoodsAsync()
        {
            // The query carries the goods `Id` and the current user's id.
            string url = "https://www.newsportal.example/portal/sys/first/OrderGoodsApp?Id=" + outJson.Id.ToString() + "&UserId=" + App.SysSetting.Id.ToString();

            InnerJson innerJson = new InnerJson();

            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    innerJson = JsonConvert.DeserializeObject<InnerJson>(await response.Content.ReadAsStringAsync());
                    // An `Id` of 0 in the reply means the order went through. The alert names
                    // `outJson.S3` as the place to collect the goods, and the page is then popped.
                    // Any other `Id` shows the server's `Appendix` text instead.
                    if (innerJson.Id == 0)
                    {
                        await DisplayAlert("订购成功", "请到 " + outJson.S3 + "领取商品！", "确定");
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert("", innerJson.Appendix, "确定");
                    }
                }
            }
            catch
            {
                // A network or JSON error shows a generic failure alert. A reply with a
                // non-success status code shows nothing at all.
                await DisplayAlert("", "操作失败！", "确定");
            }
        }
        private void TapGestureRecognizerSC_Tapped(object sender, EventArgs e)
        {
            // Starts the order request without waiting for it, so the tap handler returns at once.
            // All feedback comes from the alerts inside `ordergoodsAsync`.
            ordergoodsAsync();
        }
    }
}
