/*
 * Registers an Android implementation of IStatusBarColor with the Xamarin.Forms dependency
 * service. On API 23 and later it posts work to the UI thread, prepares the current activity's
 * window and sets the status bar to the parsed color string.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(SelmeLio.Droid.SetStatusBarColorImplementation))]

namespace SelmeLio.Droid
{
    class SetStatusBarColorImplementation : IStatusBarColor
    {

        [System.Obsolete]
        public void SetColoredStatusBar(string color, bool dark)
        {
            // Below API 23 (M) the call does nothing at all.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Window window = GetCurrentWindow(dark);
                    window.SetStatusBarColor(Android.Graphics.Color.ParseColor(color));
                });
            }
        }
        [System.Obsolete]
        private Window GetCurrentWindow(bool dark)
        {
            Window window = CrossCurrentActivity.Current.Activity.Window;

            // Translucent bars are cleared and DrawsSystemBarBackgrounds is added below, so the
            // window paints its own status bar in the chosen color.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus | WindowManagerFlags.TranslucentNavigation);
            if (dark)//深色就 dark = true
            {
                window.DecorView.SystemUiVisibility = (StatusBarVisibility)0x00000100;
            }
            else
            {
                window.DecorView.SystemUiVisibility = (StatusBarVisibility)0x00000100 | (StatusBarVisibility)0x00002000;
            }
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            return window;
        }

    }

}
