/*
 * Builds the tabbed page from XAML, then fetches weather once and shows the condition and
 * temperature with a ℃ suffix.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage1 : TabbedPage
    {

        public TabbedPage1()
        {
            // Must run first, because it creates LabTop1 and LabTop2, which are set below.
            InitializeComponent();


            SelmeLio.Services.RestService rst = new SelmeLio.Services.RestService();

            // The constructor waits for this call to return.
            SelmeLio.Models.Weather model = rst.GetWeather();
            LabTop1.Text = model.weather;
            LabTop2.Text = model.temperature + "℃";
        }
    }

}
