using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio
{
    //无网络；网络恢复后重试，继续启动
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternet : ContentPage
    {
        readonly App _app;

        public NoInternet(App app)
        {
            InitializeComponent();
            _app = app;
        }

        void OnRetryClicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }
            if (App.SysSetting.I8 != 1)
            {
                _app.MainPage = new NavigationPage(new FirstPage(_app));
            }
            else
            {
                _app.MainPage = new NavigationPage(new FirstPage1(_app));
            }
        }
    }
}
