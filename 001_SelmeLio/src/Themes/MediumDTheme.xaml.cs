/*
 * A Xamarin.Forms resource dictionary filled from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediumDTheme : ResourceDictionary
    {
        public MediumDTheme()
        {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
