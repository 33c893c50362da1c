/*
 * Lets the user write a text post, pick a category and attach up to five photos from the camera or
 * the gallery, then uploads them as a multipart form. Each attached image's local path goes into
 * both TopNM, which feeds the on-screen list, and imageFiles, which is uploaded. PublishNewsAsync
 * checks the text, builds the form fields and calls PostToServerAsync. It closes the page only
 * when the server's JSON reply has Id 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.IO;
using SelmeLio.Services;
using SelmeLio.Models;
using System.Threading.Tasks;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommPage : ContentPage
    {
        /// <summary>
        /// Each item has Id 0 and a local file path as Name; sampUn is bound to this collection in
        /// OnAppearing, so later additions show in the list.
        /// </summary>
        public ObservableCollection<InnerJson> TopNM { get; private set; }
        private RestService restService = new RestService();
        private int _idd;
        /// <summary>
        /// Holds the same paths as TopNM, in the same order; these are the files sent on publish.
        /// </summary>
        List<string> imageFiles = new List<string>();
        
        public CommPage(string qz, int Idd)
        {
            this.TopNM = new ObservableCollection<InnerJson>();
            InitializeComponent();
            // Fills the picker with S1 of each App.PYQ entry whose D6 is 2 or 3, keeping App.PYQ
            // order.
            foreach (var h in App.PYQ.Where(o => o.D6 == 2 || o.D6 == 3).Select(o => o.S1).ToList())
                ztp.Items.Add(h);
            if (qz != "")
                ztp.SelectedItem = qz;
            _idd = Idd;
        }

        void TapGestureRecognizerBack_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // A pick is allowed while 0 to 4 images are attached, which caps the total at five;
            // the alert says files must be fewer than 5.
            if (TopNM.Count <= 4) selectWayAsync();
            else DisplayAlert("", "文件只能少于5个！", "确定");
        }
        
        private async Task selectWayAsync() {
            string select = await DisplayActionSheet("", "取消", null, "相机拍照", "图片选择");
            if (select == "相机拍照") await PicNewAsync();
            else if (select == "图片选择") {
                Stream stream = await DependencyService.Get<IPhotoPickerService>().GetImageStreamAsync();
                if (stream != null) { 
                   InnerJson noe = new InnerJson();
                   noe.Id = 0;
                   // A fresh GUID name gives each gallery image its own copy in local app data, so
                   // picking the same image twice gives two files.
                   string fz = string.Format("{0}", Guid.NewGuid()) + ".jpg";
                   string newFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fz);
                   using (var newStream = System.IO.File.OpenWrite(newFile)) { await stream.CopyToAsync(newStream); }
                   noe.Name = newFile;
                   imageFiles.Add(newFile);
                   TopNM.Add(noe);
                }
            }
        }
        
        private async Task PicNewAsync() {
            var n = new InnerJson();
            n.Id = 0;
            n.Name = await restService.TakePhotoAsync();
            // A null path means no photo came back, so nothing is attached.
            if (n.Name == null) return;
            imageFiles.Add(n.Name);
            TopNM.Add(n);
        }
        
        protected override void OnAppearing()
        {
            sampUn.ItemsSource = TopNM;
        }

        private async Task <InnerJson> PostToServerAsync(string url, List<string> files, Dictionary<string, string> input)
        {
            string res = "";
            HttpClient httpClient = new HttpClient();
            var postContent = new MultipartFormDataContent();
            // The boundary is the current tick count in hexadecimal, prefixed with two dashes.
            var boundary = String.Format("--{0}", DateTime.Now.Ticks.ToString("x"));
            postContent.Headers.Add("ContentType", "multipart/form-data, boundary=" + boundary);
            foreach (var item in input)
            {
                postContent.Add(new StringContent(item.Value), String.Format("\"{0}\"", item.Key));
            }
            foreach (var file in files)
            {
                // Every image uses the same form field name, with its full local path as the file
                // name.
                postContent.Add(new ByteArrayContent(await File.ReadAllBytesAsync(file)), "excelfile", file);
            }
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(url, postContent);
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                res = httpResponseMessage.Content.ReadAsStringAsync().Result;
            }
            return JsonConvert.DeserializeObject<InnerJson>(res);
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            PublishNewsAsync();
        }

        private async Task PublishNewsAsync()
        {
            // Null text counts as empty, and at least two characters are required, so a single
            // character is rejected.
            string fc = nr.Text == null ? "" : nr.Text;
            if (fc.Length < 2)
            {
                await DisplayAlert("", "请填写内容！", "确定");
                return;
            }

            string url = "https://www.newsportal.example/news/Sys/First/ClientNewsInfo";
            Dictionary<string, string> dField = new Dictionary<string, string>();
            // Id carries the value passed to the constructor, nc the post text and oid the Id from
            // App.SysSetting.
            dField.Add("Id", _idd.ToString());
            dField.Add("nc", fc);
            dField.Add("oid", App.SysSetting.Id.ToString());
            InnerJson j = await PostToServerAsync(url, imageFiles, dField);
            // Only a reply with Id 1 counts as success; otherwise the reply's Appendix is shown,
            // or a generic failure message when the reply is null.
            if (j != null && j.Id == 1) {
                await DisplayAlert("", "更新成功！", "确定");
                await Navigation.PopAsync();
            }
            else {
                await DisplayAlert("", j == null ? "更新失败！" : j.Appendix, "确定");
            }
        }
    }
}
