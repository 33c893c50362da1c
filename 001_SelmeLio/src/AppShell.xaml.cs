/*
 * Shell subclass whose navigation UI is defined in its XAML; each instance creates its own
 * RestService.
 */
using SelmeLio.Services;
using SelmeLio.Views;
using Xamarin.Forms;


namespace SelmeLio
{
    public partial class AppShell : Shell
    {

        RestService restService = new RestService();
        public AppShell()
        {
            InitializeComponent();

        }

        protected override void OnAppearing()
        {

        }
    }
}
