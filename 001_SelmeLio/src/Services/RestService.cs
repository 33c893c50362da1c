/*
 * Collects the app's I/O helpers. ReadSys and SetSysTxt move four App static fields to and from
 * one JSON file in the app data folder. The HTTP helpers send GET requests and deserialize JSON
 * with Newtonsoft; each catches all exceptions and returns a fallback value instead of throwing.
 * ChkLocationAsync fills the static location that GetWeather later adds as coordinates. ReadNews
 * and CancelSpeech share one static cancellation source, and the rest are small text, crypto,
 * file, share and camera utilities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelmeLio.Models;
using Xamarin.Essentials;

namespace SelmeLio.Services
{
    public class RestService
    {
        //朗读的取消
        static CancellationTokenSource speechCts;
        //本地设置文件
        static string SysFile => Path.Combine(FileSystem.AppDataDirectory, "SysSetting.txt");
        //定位结果，天气用
        static Location location;

        /// <summary>
        /// Shape of the settings file; its four properties mirror the App statics one to one, so
        /// SetSysTxt writes exactly what ReadSys reads back.
        /// </summary>
        class SysTxt
        {
            public OutJson SysSetting { get; set; }
            public OutJson SysSColors { get; set; }
            public List<InnerJson2> FuncList { get; set; }
            public List<InnerJson2> FuncChk { get; set; }
        }

        //读本地设置；没有时为首次运行（I8 = 0）
        public void ReadSys()
        {
            SysTxt sys = null;
            try
            {
                if (File.Exists(SysFile))
                {
                    sys = JsonConvert.DeserializeObject<SysTxt>(File.ReadAllText(SysFile));
                }
            }
            catch { }
            // A missing file, an unreadable file, bad JSON or a body of null all leave sys null,
            // so each field falls back: a new OutJson, null colours and empty lists.
            App.SysSetting = sys?.SysSetting ?? new OutJson();
            App.SysSColors = sys?.SysSColors;
            App.FuncList = sys?.FuncList ?? new List<InnerJson2>();
            App.FuncChk = sys?.FuncChk ?? new List<InnerJson2>();
        }

        //保存本地设置
        public void SetSysTxt()
        {
            // Needed because File.WriteAllText does not create missing directories.
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            var sys = new SysTxt { SysSetting = App.SysSetting, SysSColors = App.SysSColors, FuncList = App.FuncList, FuncChk = App.FuncChk };
            // Replaces the whole file; unlike ReadSys, write errors are not caught and reach the
            // caller.
            File.WriteAllText(SysFile, JsonConvert.SerializeObject(sys));
        }

        /// <summary>
        /// Uses only the cached last-known fix, which can be null; an exception leaves the earlier
        /// location in place.
        /// </summary>
        public async Task ChkLocationAsync()
        {
            try
            {
                location = await Geolocation.GetLastKnownLocationAsync();
            }
            catch { }
        }

        /// <summary>
        /// Gives null on a non-success status, on an exception or on a JSON body of null, so
        /// callers need a null check, unlike with GetOutJsonAsync.
        /// </summary>
        public async Task<List<InnerJson2>> GetInnerJsonAsync(string url)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<List<InnerJson2>>(await response.Content.ReadAsStringAsync());
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Does not return null: failures and a null body both give an empty list, so an error
        /// looks the same as having no rows.
        /// </summary>
        public async Task<List<OutJson>> GetOutJsonAsync(string url)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<List<OutJson>>(await response.Content.ReadAsStringAsync()) ?? new List<OutJson>();
                }
            }
            catch { }
            return new List<OutJson>();
        }

        //定位处的天气；同步调用
        public Weather GetWeather()
        {
            string url = "https://www.newsportal.example/newsapi/Sys/First/Weather";
            if (location != null)
            {
                // The invariant culture keeps the decimal point as '.', so a latitude is sent as
                // 40.5 and not 40,5 under locales that use commas.
                url += "?Lat=" + location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&Lng=" + location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            try
            {
                HttpClient httpClient = new HttpClient();
                // Synchronous: waits on Result, and the AggregateException that a failed request
                // throws there is caught below.
                HttpResponseMessage response = httpClient.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    // A body of literal null returns null here, not the fallback below.
                    return JsonConvert.DeserializeObject<Weather>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch { }
            // weather_code is left null, unlike the other three fields.
            return new Weather { area = "", weather = "", temperature = "" };
        }

        //返回一个 InnerJson 的请求（验证码、版本、设置等）
        public async Task<InnerJson> GetYZMAsync(string url)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var inner = JsonConvert.DeserializeObject<InnerJson>(await response.Content.ReadAsStringAsync());
                    if (inner != null)
                    {
                        return inner;
                    }
                }
            }
            catch { }
            // A failed request or a body that deserializes to null both give Id 0 with a failure
            // message in Appendix, so a failure looks like an ordinary reply.
            return new InnerJson { Id = 0, Name = "", Appendix = "网络连接失败，请稍后再试！" };
        }

        //DES 加密（CBC，PKCS7），密钥与向量都取密钥串的前 8 个字节，输出 Base64
        public static string DesEncrypt(string key, string text)
        {
            byte[] k = new byte[8];
            byte[] kb = Encoding.UTF8.GetBytes(key);
            // Bytes past the eighth are dropped and a shorter key is padded with zeros, so "abc"
            // becomes 61 62 63 00 00 00 00 00; a multi-byte UTF-8 character can be cut at byte 8.
            Array.Copy(kb, k, Math.Min(8, kb.Length));
            using (DES des = DES.Create())
            {
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                des.Key = k;
                des.IV = k;
                using (ICryptoTransform enc = des.CreateEncryptor())
                {
                    // Null text is encrypted as empty input; PKCS7 still adds a full 8-byte block,
                    // which gives 12 Base64 characters.
                    byte[] input = Encoding.UTF8.GetBytes(text ?? "");
                    return Convert.ToBase64String(enc.TransformFinalBlock(input, 0, input.Length));
                }
            }
        }

        //去掉 HTML 标签与字符实体，留下文字
        public static string NoHTML(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            // Script and style blocks are removed together with their content before the general
            // tag strip, or their code would remain as text; Singleline lets '.' match across line
            // breaks.
            string s = Regex.Replace(html, @"<script[^>]*?>.*?</script>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"<style[^>]*?>.*?</style>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"<!--.*?-->", "", RegexOptions.Singleline);
            // Removes each remaining tag, so "<p class=x>Hi</p>" becomes "Hi".
            s = Regex.Replace(s, @"<[^>]*>", "");
            // Decoding comes after stripping, so an encoded "&lt;b&gt;" becomes "<b>" here and the
            // next line reduces it to "b".
            s = WebUtility.HtmlDecode(s);
            // A non-breaking space from &nbsp; is changed to a normal space, and any angle
            // brackets that decoding produced are removed.
            s = s.Replace('\u00A0', ' ').Replace("<", "").Replace(">", "");
            return s.Trim();
        }

        //同步下载一个文件（分享缩略图）；失败时为空
        public static byte[] Url_To_Byte(string url)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // Every failure gives an empty array, not null.
                return httpClient.GetByteArrayAsync(url).Result;
            }
            catch { }
            return new byte[0];
        }

        //读出一个本地文件（上传头像）；失败时为空
        public static byte[] File_To_Byte(string path)
        {
            try
            {
                // Same empty-array result for a path that is missing or unreadable.
                return File.ReadAllBytes(path);
            }
            catch { }
            return new byte[0];
        }

        //系统分享面板分享一个链接
        public async Task ShareUri(string uri)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = uri,
                Title = "分享到"
            });
        }

        //朗读一段文字；没有文字时为 false
        public bool ReadNews(string words)
        {
            if (string.IsNullOrWhiteSpace(words))
            {
                return false;
            }
            // Cancels any speech that is still running first, so only the newest text is spoken.
            CancelSpeech();
            speechCts = new CancellationTokenSource();
            // The task is not awaited, so true means that speech started, not that it finished;
            // the token lets CancelSpeech stop it.
            TextToSpeech.SpeakAsync(words, speechCts.Token);
            return true;
        }

        //相机拍照，照片存到本地，返回其路径；取消时为空
        public async Task<string> TakePhotoAsync()
        {
            try
            {
                FileResult photo = await MediaPicker.CapturePhotoAsync();
                if (photo == null)
                {
                    return null;
                }
                // Saved under the picker's file name in app data; File.Create truncates, so an
                // earlier photo with the same name is overwritten.
                string newFile = Path.Combine(FileSystem.AppDataDirectory, photo.FileName);
                using (Stream stream = await photo.OpenReadAsync())
                using (FileStream newStream = File.Create(newFile))
                {
                    await stream.CopyToAsync(newStream);
                }
                return newFile;
            }
            catch { }
            // Errors end in the same null as a cancelled capture.
            return null;
        }

        //停止朗读
        public void CancelSpeech()
        {
            // Does nothing when no source exists yet or the current one is already cancelled.
            if (speechCts != null && !speechCts.IsCancellationRequested)
            {
                speechCts.Cancel();
            }
        }
    }
}
