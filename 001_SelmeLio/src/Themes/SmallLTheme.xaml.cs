/*
 * A XAML resource dictionary whose markup is compiled at build time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Themes
{
    /// <summary>
    /// 小
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmallLTheme : ResourceDictionary
    {
        public SmallLTheme()
        {
            // Fills the dictionary from its paired XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
