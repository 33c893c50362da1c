/*
 * Android implementation of INotificationManager, registered for DependencyService.
 * SendNotification posts a notification whose tap intent opens MainActivity with title, message
 * and data extras. MainActivity reads the data extra back and calls ReceiveNotification, which
 * raises NotificationReceived. Initialize creates the channel once and caches the system
 * NotificationManager; both the constructor and each send call it, so callers need not run it
 * first.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Xamarin.Forms;
using AndroidApp = Android.App.Application;

[assembly: Dependency(typeof(SelmeLio.Droid.AndroidNotificationManager))]

namespace SelmeLio.Droid
{
    //本地通知：发出 Android 通知；点开通知回到 MainActivity，由它交回 ReceiveNotification
    public class AndroidNotificationManager : INotificationManager
    {
        /// <summary>
        /// Notifications are posted on this channel id; from Android O the channel must exist first
        /// or the notification is not shown.
        /// </summary>
        const string channelId = "default";
        const string channelName = "新闻通知";
        const string channelDescription = "掌上新营口的新闻通知";

        /// <summary>
        /// Extra keys shared with MainActivity, which reads DataKey to get the payload back.
        /// </summary>
        public const string TitleKey = "title";
        public const string MessageKey = "message";
        public const string DataKey = "data";

        bool channelInitialized = false;
        /// <summary>
        /// Both counters rise on each send. Distinct notification ids keep earlier notifications
        /// visible instead of replacing them. Distinct request codes keep each PendingIntent
        /// separate, since with UpdateCurrent a matching one would have its extras overwritten.
        /// </summary>
        int messageId = 0;
        int pendingIntentId = 0;

        NotificationManager manager;

        public event EventHandler NotificationReceived;

        public AndroidNotificationManager()
        {
            Initialize();
        }

        public void Initialize()
        {
            if (channelInitialized)
            {
                return;
            }
            manager = (NotificationManager)AndroidApp.Context.GetSystemService(Context.NotificationService);
            // Notification channels exist only from API 26, so older versions skip creating one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(channelId, channelName, NotificationImportance.Default)
                {
                    Description = channelDescription
                };
                manager.CreateNotificationChannel(channel);
            }
            channelInitialized = true;
        }

        public void SendNotification(string title, string message, string data)
        {
            Initialize();
            Intent intent = new Intent(AndroidApp.Context, typeof(MainActivity));
            intent.PutExtra(TitleKey, title);
            intent.PutExtra(MessageKey, message);
            intent.PutExtra(DataKey, data);

            // Android 12 and later require each PendingIntent to state whether it is mutable,
            // which is why Immutable is set.
            PendingIntent pendingIntent = PendingIntent.GetActivity(AndroidApp.Context, pendingIntentId++, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(AndroidApp.Context, channelId)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetAutoCancel(true);

            // With AutoCancel set, the notification is removed once it is tapped.
            manager.Notify(messageId++, builder.Build());
        }

        public void ReceiveNotification(string data)
        {
            var args = new NotificationEventArgs()
            {
                Id = data
            };
            // The sender is null; handlers get the data only through args.Id.
            NotificationReceived?.Invoke(null, args);
        }
    }
}
