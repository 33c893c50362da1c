/*
 * Backs a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Themes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TinyDTheme : ResourceDictionary
	{
		public TinyDTheme ()
		{
			// Fills the dictionary from its XAML; skipping this leaves it empty.
			InitializeComponent ();
		}
	}
}
