namespace SelmeLio.Services
{
    //App 注册，无人读取
    public class MockDataStore
    {
    }
}
