/*
 * Resource dictionary filled from its compiled XAML markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmallITheme : ResourceDictionary
    {
        public SmallITheme()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
