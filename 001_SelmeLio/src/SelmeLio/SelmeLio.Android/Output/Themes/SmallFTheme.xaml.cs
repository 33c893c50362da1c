using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmallFTheme : ResourceDictionary
    {
        public SmallFTheme()
        {
            InitializeComponent();
        }
    }
}
