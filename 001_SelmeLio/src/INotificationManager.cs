/*
 * Contract for local notifications and its event payload: ReceiveNotification turns a
 * notification's data string into NotificationReceived, with that string passed as the Id of the
 * event args.
 */
using System;

namespace SelmeLio
{
    //本地通知，由 Android 端实现；点开通知时触发 NotificationReceived
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;
        void Initialize();
        void SendNotification(string title, string message, string data);
        void ReceiveNotification(string data);
    }

    //通知带回的数据：“类别,新闻Id”
    public class NotificationEventArgs : EventArgs
    {
        public string Id { get; set; }
    }
}
