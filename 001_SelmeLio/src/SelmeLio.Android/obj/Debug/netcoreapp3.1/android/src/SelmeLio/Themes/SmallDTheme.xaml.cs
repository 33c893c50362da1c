namespace SelmeLio.Themes {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Themes\\SmallDTheme.xaml")]
    public partial class SmallDTheme : global::Xamarin.Forms.ResourceDictionary {
        
        public SmallDTheme() {
            this.InitializeComponent();
        }
    }
}
