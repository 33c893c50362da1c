/*
 * Xamarin.Forms login page bound to a new LoginViewModel, showing the given name as its title and
 * as the Text of l1.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.ViewModels;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage(string name)
        {
            InitializeComponent();
            BindingContext = new LoginViewModel();
            l1.Text = name;
            Title = name;
        }
    }
}
