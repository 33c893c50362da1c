/*
 * Page that keeps the given id and shows the given name as its title.
 */
using Xamarin.CommunityToolkit.UI.Views;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Broadcast : ContentPage
    {
        int _id;
        public Broadcast(int Id, string name)
        {
            InitializeComponent();
            _id = Id;
            // Set after InitializeComponent, so this overrides any title the XAML assigns.
            Title = name;


        }
    }
}
