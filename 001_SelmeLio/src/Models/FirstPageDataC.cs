namespace SelmeLio.Models
{
    //引导页、启动广告
    public class FirstPageDataC
    {
        public int Id { get; set; }
        public string Words { get; set; }
        public string ImageUrl { get; set; }
    }
}
