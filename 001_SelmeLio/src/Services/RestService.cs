using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelmeLio.Models;
using Xamarin.Essentials;

namespace SelmeLio.Services
{
    public class RestService
    {
        //本地设置文件
        static string SysFile => Path.Combine(FileSystem.AppDataDirectory, "SysSetting.txt");
        //定位结果，天气用
        static Location location;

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
            App.SysSetting = sys?.SysSetting ?? new OutJson();
            App.SysSColors = sys?.SysSColors;
            App.FuncList = sys?.FuncList ?? new List<InnerJson2>();
            App.FuncChk = sys?.FuncChk ?? new List<InnerJson2>();
        }

        //保存本地设置
        public void SetSysTxt()
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            var sys = new SysTxt { SysSetting = App.SysSetting, SysSColors = App.SysSColors, FuncList = App.FuncList, FuncChk = App.FuncChk };
            File.WriteAllText(SysFile, JsonConvert.SerializeObject(sys));
        }

        public async Task ChkLocationAsync()
        {
            try
            {
                location = await Geolocation.GetLastKnownLocationAsync();
            }
            catch { }
        }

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
        public Weather GetWeatherAsync()
        {
            string url = "https://www.newsportal.example/newsapi/Sys/First/Weather";
            if (location != null)
            {
                url += "?Lat=" + location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&Lng=" + location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = httpClient.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Weather>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch { }
            return new Weather { area = "", weather = "", temperature = "" };
        }
    }
}
