/*
 * Code-behind for the login page; its constructor only builds the page from XAML.
 */
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace SelmeLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeLoginPage : ContentPage {
        public MeLoginPage() {
            // Compiled XAML means markup errors surface at build time rather than runtime.
            InitializeComponent();
        }
    }
}
