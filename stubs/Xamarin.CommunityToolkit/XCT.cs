// Stand-in for Xamarin.CommunityToolkit, which no registry here serves: only the members this app calls.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public abstract class ObservableObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
