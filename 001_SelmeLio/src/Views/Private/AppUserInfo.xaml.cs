/*
 * Lets the signed-in user view and edit their profile. Each time the page appears it loads the
 * user record through RestService, fills the form, copies the values into App.SysSetting and saves
 * them with SetSysTxt. Tapping the avatar opens the platform photo picker and copies the chosen
 * image to a local file; that file's path is kept in the static txfile. Both submit handlers
 * validate the form, read the picked file's bytes and post everything as multipart form data. If
 * the server answers with Id 1, the settings are updated and saved, and the page closes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using SelmeLio.Models;
using SelmeLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;
using Xamarin.Essentials;
using System.Net.Http;
using Newtonsoft.Json;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUserInfo : ContentPage
    {
        /// <summary>
        /// Static, so the picked path outlives this page instance and a later instance uploads it
        /// again unless a new pick replaces or clears it.
        /// </summary>
        private static string txfile = "";
        RestService restService = new RestService();

        public AppUserInfo()
        {
            InitializeComponent();
            topLab.Text = "个人资料";
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// Any exception from reading the file, the network call or deserialization ends in the
        /// same failure alert as a rejected update.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await SubmitDataAsync();
            }
            catch
            {
                await DisplayAlert("", "更新失败！", "确定");
            }
        }

        async Task SubmitDataAsync()
        {
            // Stays empty when no avatar was picked; PostToServerAsync still sends a file part in
            // that case.
            List<byte> ysFile = new List<byte>();
            if (!string.IsNullOrEmpty(txfile)) { ysFile = RestService.File_To_Byte(txfile).ToList(); }
            string p1 = nc.Text == null ? "" : nc.Text;
            string p2 = mm.Text==null?"":mm.Text;
            string p3 = qrmm.Text == null ? "" : qrmm.Text;


            // The checks run in order: nickname, password not blank, password length 6 to 20
            // inclusive, then a matching confirmation. The first failure shows an alert and
            // returns without posting; for example, a five-character password stops at the length
            // check.
            if (p1 == "") { await DisplayAlert("", "昵称不可以为空白！", "确定"); return; }
            if (p2 == "") { await DisplayAlert("", "密码不可以为空白！", "确定"); return; }
            if (p2.Length<6 || p2.Length>20) { await DisplayAlert("", "密码长度在6-20位之间！", "确定"); return; }
            if (p2!=p3) { await DisplayAlert("", "密码不匹配！", "确定"); return; }

            string p4 = styleSwitch1.IsToggled ? "男" : "女";
            string p5 = tg.Text == null ? "" : tg.Text;
            string p6 = jj.Text == null ? "" : jj.Text;

            string serviceUrl = "https://www.news-portal.example/newsapp/Sys/First/RenewUserTXInfo";
            Dictionary<string, string> input = new Dictionary<string, string>();
            input.Add("Id", App.SysSetting.Id.ToString());
            input.Add("nc", p1);    //昵称
            input.Add("mm", p2);    //密码
            input.Add("styleSwitch1", p4);  //性别
            // The binding field is always sent with this fixed value.
            input.Add("styleSwitch2", "未绑定");  //绑定
            input.Add("tg", p5);            //推广
            input.Add("jj", p6);            //简介
            InnerJson res = await PostToServerAsync(serviceUrl, ysFile, input);
            // Only Id 1 counts as success; any other Id shows the failure alert and leaves
            // App.SysSetting unchanged.
            if (res.Id == 1)
            {
                App.SysSetting.S1 = p1;     //昵称
                App.SysSetting.S3 = p2;     //密码
                // S2 and S4 both take the phone field's text, which is never sent in the request.
                App.SysSetting.S2 = sjhm.Text==null?"":sjhm.Text;     //联系电话
                App.SysSetting.S4 = sjhm.Text == null ? "" : sjhm.Text;     //登录帐号
                // The avatar path comes from the server's Appendix, not from the local file path.
                App.SysSetting.S6 = res.Appendix;   //头像
                restService.SetSysTxt();
                await DisplayAlert("", "更新成功！", "确定");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("", "更新失败！", "确定");
            }
        }

        /// <summary>
        /// Runs on every appearance, so any unsaved edits in the fields are overwritten by the
        /// server's values.
        /// </summary>
        protected override async void OnAppearing()
        {
            // StartDate carries the current local time in yyyy-MM-dd HH:mm:ss format, appended to
            // the URL as it is.
            string myurl = "https://www.news-portal.example/newsapp/Sys/First/OuterRequest?Nums=11&Dep=0&AppId=" +
                App.Func.ToString() + "&Act=" + App.SysSetting.Id.ToString() + "&Func=0&StartDate=" +
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&EndDate=2000-1-1";
            IList<OutJson> hh = await restService.GetOutJsonAsync(myurl);
            // On an empty result, the fields and App.SysSetting keep their previous values.
            if (hh.Count == 0)
            {
                await DisplayAlert("", "加载失败！", "确定");
                return;
            }
            nc.Text= hh[0].S1;
            mm.Text = hh[0].S3;
            // The password also fills the confirmation field, so submitting without edits passes
            // the match check.
            qrmm.Text = hh[0].S3;
            styleSwitch1.IsToggled = hh[0].B2;
            tg.Text = hh[0].S8;
            sjhm.Text= hh[0].S2;
            jj.Text = hh[0].S12;
            // An empty S10 shows the bundled default image; otherwise the relative path is
            // appended to the server base address.
            tx.Source = hh[0].S10 == ""? "user1.png":"https://www.news-portal.example/newsapp/" + hh[0].S10;

            //SysReset
            App.SysSetting.S1 = hh[0].S1;      //昵称
            App.SysSetting.S2 = hh[0].S2;      //联系电话
            App.SysSetting.S3 = hh[0].S3;      //密码
            App.SysSetting.S4 = hh[0].S2;      //登录账户
            App.SysSetting.S6 = hh[0].S10;     //头像
            restService.SetSysTxt();
        }

        private async void OnItemClicked(object sender, EventArgs e)
        {
            try
            {
                await SubmitDataAsync();
            }
            catch
            {
                await DisplayAlert("", "更新失败！", "确定");
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The task is not awaited, so exceptions from the picker or the file copy are not
            // observed here.
            getTXAsync();
        }

        async Task getTXAsync()
        {
            var stream = await DependencyService.Get<IPhotoPickerService>().GetImageStreamAsync();
            if (stream != null)
            {
                // A GUID file name keeps each pick from overwriting an earlier copy.
                string fileName = string.Format("{0}", Guid.NewGuid())+".jpg";
                string newFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
                using (var newStream = File.OpenWrite(newFile))
                {
                    await stream.CopyToAsync(newStream);
                }
                // The page previews the local copy at once; the image is uploaded only on submit.
                tx.Source = newFile;
                txfile = newFile;
            }
            else
            {
                txfile = "";
            }
        }

        /// <summary>
        /// Adds each input pair as a string part whose name is the key wrapped in quotes. A file
        /// part named excelfile is always added, and only its file name shows whether bytes are
        /// present. Returns a new InnerJson when the response cannot be read.
        /// </summary>
        async Task<InnerJson> PostToServerAsync(string url, List<byte> file, Dictionary<string, string> input)
        {
            string json = "";

            HttpClient httpClient = new HttpClient();
            MultipartFormDataContent content = new MultipartFormDataContent();
            // The boundary is the current tick count in hexadecimal.
            var boundary = string.Format("--{0}", DateTime.Now.Ticks.ToString("x"));
            content.Headers.Add("ContentType", "multipart/form-data, boundary=" + boundary);

            foreach (var item in input)
            {
                content.Add(new StringContent(item.Value), String.Format("\"{0}\"", item.Key));
            }
            if (file.Count != 0)
            { content.Add(new ByteArrayContent(file.ToArray()), "excelfile", "123.png"); }
            else
            { content.Add(new ByteArrayContent(file.ToArray()), "excelfile", "124.png"); }

            HttpResponseMessage res= await httpClient.PostAsync(url, content);

            if (res.IsSuccessStatusCode)
            {
                // Calling .Result blocks until the whole body has been read.
                json = res.Content.ReadAsStringAsync().Result;
            }

            // A failed status leaves json empty; Json.NET returns null for an empty string, so the
            // ?? supplies an empty InnerJson.
            return JsonConvert.DeserializeObject<InnerJson>(json) ?? new InnerJson();
        }


        /// <summary>
        /// Builds the multipart body by hand into a MemoryStream: first the file part if there are
        /// bytes, then each input field, then the closing boundary. The response body is decoded
        /// with the encoding the caller passes in.
        /// </summary>
        public static string PostResponse(string url, List<byte> file, Dictionary<string, string>
        input, Encoding encoding)
        {
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;
            request.Expect = "";

            Stream postStream = new MemoryStream();

            byte[] boundaryBytes = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            byte[] endBytes = Encoding.ASCII.GetBytes("\r\n");


            if (file.Count!=0)
            {
                string st = "Content-Disposition:form-data; name=\"{0}\";filename=\"{1}\"\r\nContent-Type:{2}\r\n\r\n";
                postStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                // 发送文件同时发送文件名称
                string header = string.Format(st, txfile, txfile, "image/jpeg");
                byte[] headerBytes = Encoding.UTF8.GetBytes(header);
                postStream.Write(headerBytes, 0, headerBytes.Length);

                postStream.Write(file.ToArray(), 0, file.Count);
                postStream.Write(endBytes, 0, endBytes.Length);
            }

            // A null input sends only the file part, if any, and the closing boundary.
            if (input != null)
            {
                string st = "--" + boundary + "\r\nContent-Disposition:form-data;name=\"{0}\"\r\n\r\n{1}\r\n";
                foreach (string key in input.Keys)
                {
                    string formItem = string.Format(st, key, input[key]);
                    byte[] formItemBytes = Encoding.UTF8.GetBytes(formItem);
                    postStream.Write(formItemBytes, 0, formItemBytes.Length);
                }
            }
            byte[] endBoundaryBytes = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
            postStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            // The length must be known before GetRequestStream, because the headers go out when
            // that stream is opened.
            request.ContentLength = postStream.Length;

            Stream requestStream = request.GetRequestStream();
            // Writing left the position at the end, so it is rewound before the copy or nothing
            // would be sent.
            postStream.Position = 0;
            postStream.CopyTo(requestStream);
            postStream.Close();
            requestStream.Close();
            try
            {
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using (Stream stream = response.GetResponseStream())     //从响应中取出内容
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        return encoding.GetString(memoryStream.ToArray());
                    }
                }
            }
            catch (WebException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
