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
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class Advices : global::Xamarin.Forms.ContentPage
	{
		public ObservableCollection<InnerJson> TopNM { get; private set; }

        RestService restService = new RestService();

        List<String> vs = new List<String>();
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
            if (TopNM.Count <= 4)
            {
                try
                {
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
                    
                    
                    InnerJson  i = new InnerJson();
                    i.Id = 0;

                    string msg = $"{Guid.NewGuid()}" + ".jpg";
                    String newFile = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), msg));

                    using (var newStream = File.OpenWrite(newFile))
                        await stream.CopyToAsync(newStream);

                    i.Name = newFile;
                    vs.Add(newFile);
                    TopNM.Add(i);
                }

            }
        }
        private async Task PicNewAsync()
        {
            InnerJson i = new InnerJson();
            i.Id = 0;
            i.Name = await restService.TakePhotoAsync();
            vs.Add(i.Name);
            TopNM.Add(i); //set img
            

        }

        protected override void OnAppearing()
        {
            sampUn.ItemsSource = TopNM;
        }

        private async Task<InnerJson> PostToServerAsync(String url, List<String> files, Dictionary<String, String> input)
        {

            
            string res = "";
            
                        
            var _httpClient = new HttpClient();
            MultipartFormDataContent postContent = new MultipartFormDataContent();

            var time = string.Format("--{0}", DateTime.Now.Ticks.ToString("x"));
            postContent.Headers.Add("ContentType", "multipart/form-data, boundary=" + time);
            
            String requestUri = url;

            


            //Other Content add 
            foreach (KeyValuePair<string, string> entry in input)
            {
                postContent.Add(new StringContent(entry.Value), $"\"{entry.Key}\"");

            }
            
            //Image Add
            foreach (String file in files)
            {               
               

                postContent.Add(new ByteArrayContent(await File.ReadAllBytesAsync(file)), "excelfile", file);                
               
            }


            var response = await _httpClient.PostAsync(requestUri, postContent);

                        
            

            if (response.IsSuccessStatusCode)
            {
                
                res = response.Content.ReadAsStringAsync().Result;
                
                
            }

           
            InnerJson p = JsonConvert.DeserializeObject<InnerJson>(res) ?? new InnerJson { Appendix = "操作失败！" };



            return p;
            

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
            string ph = nc.Text == null ? "" : nc.Text;
            string nc1 = nr.Text == null ? "" : nr.Text;
            if (ph.Length < 7)
            {
                await DisplayAlert("", "请填写联系方式,格式7位以上数字！", "确定");
                return;

            }
            if (nc1.Length < 2)
            {
                await DisplayAlert("", "请填写内容！", "确定");
                return;

            }

            var url =
                "https://www.newsportal.example/news/Sys/First/ClientAdvicesInfo";


            Dictionary<string, string> input = new Dictionary<string, string>();
            input.Add("Id", "0");
            input.Add("ph", ph);
            input.Add("nc", nc1);
            input.Add("oid", App.SysSetting.Id.ToString());
            
            InnerJson s = await(PostToServerAsync(url, vs, input));
            
            if (s.Id == 1)
            {
                await DisplayAlert("建议反馈", "提交成功，感谢您的反馈！我们研究后一定改进！", "确定");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("", s.Appendix, "确定");
            }
            
        }


    }
}
