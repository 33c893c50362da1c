namespace SelmeLio.ViewModels
{
    //LoginPage 的绑定上下文
    public class LoginViewModel
    {
    }
}
