/*
 * Filled by RestService.GetWeather; its failure value has empty strings and a null weather_code.
 */
namespace SelmeLio.Models
{
    //天气
    public class Weather
    {
        public string area { get; set; }
        public string weather { get; set; }
        public string temperature { get; set; }
        public string weather_code { get; set; }
    }
}
