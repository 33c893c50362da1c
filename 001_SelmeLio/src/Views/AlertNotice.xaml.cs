/*
 * Consent screen: the two links push Notice with argument 1 or 2, and Agree sets I8 to 1, saves
 * the settings and then replaces the app's MainPage with AppShell.
 */
using System;
using SelmeLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    //首次运行：用户协议、隐私政策的同意
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertNotice : ContentPage
    {
        readonly App _app;

        public AlertNotice(App app)
        {
            InitializeComponent();
            _app = app;
            appName.Text = App.AppDisName;
        }

        void OnUserAgreementTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(1));
        }

        void OnPrivacyPolicyTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notice(2));
        }

        void OnAgreeClicked(object sender, EventArgs e)
        {
            // Set before saving so the written file records the agreement before the page changes.
            App.SysSetting.I8 = 1;
            new RestService().SetSysTxt();
            _app.MainPage = new AppShell();
        }
    }
}
