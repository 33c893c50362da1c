using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#region Test

namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediumFTheme : ResourceDictionary
    {
        public MediumFTheme()
        {
            InitializeComponent();
        }
    }
}

#endregion
