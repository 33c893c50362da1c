using Xamarin.Forms.Xaml;

namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SmallLTheme : Xamarin.Forms.ResourceDictionary
    {
		public SmallLTheme()
		{
			InitializeComponent();
		}
    }
}
