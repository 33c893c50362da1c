namespace SelmeLio.Themes
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Themes\\SmallFTheme.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SmallFTheme : global::Xamarin.Forms.ResourceDictionary {
        
        public SmallFTheme() {
            this.InitializeComponent();
        }
        
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SmallFTheme));
        }
    }
}
