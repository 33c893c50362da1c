/*
 * A feedback page where the user attaches up to five images and then submits a contact string and
 * message text to a server. Each image is taken with the camera or copied from the picker into a
 * local file. Its path goes into both photoFiles and TopNM, which the page's list shows after
 * OnAppearing binds it. Publishing checks the two text fields, posts them with every file in
 * photoFiles as one multipart request, and reads a JSON reply whose Id decides between closing the
 * page and showing an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using System.IO;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using SelmeLio.Services;
using SelmeLio.Models;
using System.Threading.Tasks;

namespace SelmeLio.Private
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Advices : ContentPage
	{
		/// <summary>
		/// Each entry's Name holds a local image path and its Id is set to 0; this is the list
		/// view's source.
		/// </summary>
		public ObservableCollection<InnerJson> TopNM { get; private set; }

        RestService restService = new RestService();

        /// <summary>
        /// Paths kept in step with TopNM; these are the files uploaded on publish.
        /// </summary>
        List<String> photoFiles = new List<String>();
        public Advices()
        {
            TopNM = new ObservableCollection<InnerJson>();

            InitializeComponent();

        }


        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // With four attachments the check still passes and the count reaches five; with five
            // it fails.
            if (TopNM.Count <= 4)
            {
                try
                {
                    // Errors from the camera, the picker or the file copy become an alert instead
                    // of escaping this async void handler.
                    await selectWayAsync();
                }
                catch
                {
                    await DisplayAlert("", "操作失败！", "确定");
                }
            }
            else
            {
                DisplayAlert("", "文件只能少于5个！", "确定");
            }
        }

        private async Task selectWayAsync()
        {
            // The action sheet returns the tapped button's text, so the branches compare against
            // the same option strings; cancel or dismiss matches neither and adds nothing.
            var action = await DisplayActionSheet("", "取消", null, "相机拍照", "图片选择");
           
            if (action == "相机拍照")
            {
                await PicNewAsync();
            }
            else if (action == "图片选择")
            {
                var stream = await DependencyService.Get<IPhotoPickerService>().GetImageStreamAsync();
                if (stream != null)
                {
                    
                    
                    InnerJson photo = new InnerJson();
                    photo.Id = 0;

                    // A fresh GUID name keeps each copied picture from overwriting an earlier one
                    // in app-local data.
                    string fileName = $"{Guid.NewGuid()}" + ".jpg";
                    String newFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);

                    // The picked stream is written to a file because the upload later reads
                    // attachments by path.
                    using (var newStream = File.OpenWrite(newFile))
                        await stream.CopyToAsync(newStream);

                    photo.Name = newFile;
                    photoFiles.Add(newFile);
                    TopNM.Add(photo);
                }

            }
        }
        private async Task PicNewAsync()
        {
            InnerJson photo = new InnerJson();
            photo.Id = 0;
            // The returned value is stored as a file path, the same as a picked image.
            photo.Name = await restService.TakePhotoAsync();
            photoFiles.Add(photo.Name);
            TopNM.Add(photo); //set img
            

        }

        protected override void OnAppearing()
        {
            // Binding here rather than in the constructor reattaches the list each time the page
            // appears.
            sampUn.ItemsSource = TopNM;
        }

        private async Task<InnerJson> PostToServerAsync(String url, List<String> files, Dictionary<String, String> input)
        {

            
            string res = "";
            
                        
            var httpClient = new HttpClient();
            MultipartFormDataContent postContent = new MultipartFormDataContent();

            var boundary = string.Format("--{0}", DateTime.Now.Ticks.ToString("x"));
            postContent.Headers.Add("ContentType", "multipart/form-data, boundary=" + boundary);
            

            


            //Other Content add 
            foreach (KeyValuePair<string, string> entry in input)
            {
                // Each field name is wrapped in literal quotes before going into the form data.
                postContent.Add(new StringContent(entry.Value), $"\"{entry.Key}\"");

            }
            
            //Image Add
            foreach (String file in files)
            {               
               

                // Every file goes under the same field name, with its full local path as the
                // filename.
                postContent.Add(new ByteArrayContent(await File.ReadAllBytesAsync(file)), "excelfile", file);                
               
            }


            var response = await httpClient.PostAsync(url, postContent);

                        
            

            // On a non-success status res stays empty, the deserialized result is null, and the
            // fallback InnerJson carries the failure text.
            if (response.IsSuccessStatusCode)
            {
                
                res = response.Content.ReadAsStringAsync().Result;
                
                
            }

           
            return JsonConvert.DeserializeObject<InnerJson>(res) ?? new InnerJson { Appendix = "操作失败！" };
            

        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PublishNewsAsync();
            }
            catch
            {
                await DisplayAlert("", "操作失败！", "确定");
            }
        }

        private async Task PublishNewsAsync()
        {
            // Null entries count as empty so the length checks below still work.
            string ph = nc.Text == null ? "" : nc.Text;
            string content = nr.Text == null ? "" : nr.Text;
            // Only length is tested: any seven characters pass.
            if (ph.Length < 7)
            {
                await DisplayAlert("", "请填写联系方式,格式7位以上数字！", "确定");
                return;

            }
            if (content.Length < 2)
            {
                await DisplayAlert("", "请填写内容！", "确定");
                return;

            }

            var url =
                "https://www.newsportal.example/news/Sys/First/ClientAdvicesInfo";


            // Id is always "0" and oid comes from the app's shared settings.
            Dictionary<string, string> input = new Dictionary<string, string>();
            input.Add("Id", "0");
            input.Add("ph", ph);
            input.Add("nc", content);
            input.Add("oid", App.SysSetting.Id.ToString());
            
            InnerJson result = await PostToServerAsync(url, photoFiles, input);
            
            // An Id of 1 means the server accepted the feedback; anything else shows the reply's
            // Appendix, which is the fallback message when the request failed.
            if (result.Id == 1)
            {
                await DisplayAlert("建议反馈", "提交成功，感谢您的反馈！我们研究后一定改进！", "确定");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("", result.Appendix, "确定");
            }
            
        }


    }
}
