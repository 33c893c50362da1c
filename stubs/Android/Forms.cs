// Stand-in for Xamarin.Forms.Platform.Android, which no registry or host here serves: only the members this app calls.
using Android.App;
using Android.Content;
using Android.OS;
using System.Threading;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            IsInitialized = true;
            Device.MainThreadContext = SynchronizationContext.Current ?? Device.MainThreadContext;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        // The Forms application this activity hosts; the phone shows its MainPage.
        public Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application = application;
            application.SendStart();
        }
    }
}
