/*
 * A resource dictionary whose entries come from its paired XAML markup, loaded during
 * construction.
 */
namespace SelmeLio.Themes
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [XamlFilePath("Themes\\SmallFTheme.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmallFTheme : ResourceDictionary {
        
        public SmallFTheme() {
            // Without this call the dictionary stays empty, since its entries exist only in the
            // XAML markup.
            InitializeComponent();
        }
        
        private void InitializeComponent() {
            this.LoadFromXaml(typeof(SmallFTheme));
        }
    }
}
