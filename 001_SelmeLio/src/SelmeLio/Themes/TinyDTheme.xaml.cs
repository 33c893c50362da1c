using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TinyDTheme : ResourceDictionary
    {
        public TinyDTheme()
        {
            InitializeComponent();
        }
    }
}
