/*
 * Binding context with one command, which pushes a new zc page onto the navigation of the current
 * main page.
 */
using Xamarin.Forms;
using SelmeLio.Views;

namespace SelmeLio.ViewModels
{
    //LoginPage 的绑定上下文
    public class LoginViewModel
    {
        //Login 按钮：打开登录页 zc
        public Command LoginCommand { get; }

        public LoginViewModel()
        {
            LoginCommand = new Command(OnLoginClicked);
        }

        private async void OnLoginClicked(object obj)
        {
            // PushAsync needs MainPage to be a NavigationPage or Shell; otherwise this push fails.
            await Application.Current.MainPage.Navigation.PushAsync(new zc());
        }
    }
}
