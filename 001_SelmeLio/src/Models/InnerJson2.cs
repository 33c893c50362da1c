/*
 * Channel row that comes from server JSON and is also stored in the local settings file as
 * FuncList and FuncChk.
 */
namespace SelmeLio.Models
{
    //频道（栏目）；Id 为 0 的一行是应用信息
    public class InnerJson2
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string LabNew1 { get; set; }
        public string LabNew2 { get; set; }
        public string LabNew3 { get; set; }
        public string LabNew4 { get; set; }
        public bool Chk { get; set; }
    }
}
