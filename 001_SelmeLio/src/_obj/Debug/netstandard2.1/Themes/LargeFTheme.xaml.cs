using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
namespace SelmeLio.Themes {
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Themes\\LargeFTheme.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LargeFTheme : global::Xamarin.Forms.ResourceDictionary {
        
        public LargeFTheme() {
            this.InitializeComponent();
        }
    }
}
