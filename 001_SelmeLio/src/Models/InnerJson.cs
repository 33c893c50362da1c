/*
 * Reply object deserialized from action-style endpoints, for example by GetYZMAsync.
 */
namespace SelmeLio.Models
{
    //操作类接口的返回：Id 为结果，Name 为值（验证码、版本号），Appendix 为说明
    public class InnerJson
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Appendix { get; set; }
    }
}
