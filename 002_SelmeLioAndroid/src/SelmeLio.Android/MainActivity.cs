/*
 * Single Android activity that hosts the Forms app. OnCreate sets up Essentials, the
 * current-activity plugin and Forms, subscribes the WeChat bridge, loads App and then handles any
 * notification data in the launch intent. Because the activity is SingleTop, a tap while it is on
 * top arrives through OnNewIntent instead, and both routes pass the data extra to the notification
 * manager. Pages talk to the WeChat SDK over MessagingCenter: Register registers the app id and
 * replies on Registered, and three share messages send a webpage to a chat, the timeline or
 * favourites. Gallery results come back through OnActivityResult to PhotoPickerService.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Com.Tencent.MM.Opensdk.Modelmsg;
using Com.Tencent.MM.Opensdk.Openapi;
using Plugin.CurrentActivity;
using SelmeLio.Models;
using Xamarin.Forms;

namespace SelmeLio.Droid
{
    [Activity(Label = "掌上新营口", Icon = "@mipmap/icon", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        //微信开放平台的应用 AppID
        const string WXAppId = "wxCHANGEME";
        IWXAPI wxApi;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Must come before any photo pick, since PhotoPickerService starts the chooser from
            // CrossCurrentActivity's activity.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Subscribed before LoadApplication, so messages sent while App is being built are
            // received.
            SubscribeWeChat();
            LoadApplication(new App());
            // Runs after LoadApplication, so whatever App set up is in place when a cold start
            // from a tap raises the event.
            CreateNotificationFromIntent(Intent);
        }

        //点开通知：已在运行时由 OnNewIntent 带回
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CreateNotificationFromIntent(intent);
        }

        void CreateNotificationFromIntent(Intent intent)
        {
            // An intent without the data extra, such as a normal launch, is ignored, and the
            // null-conditional also covers a null intent.
            string data = intent?.GetStringExtra(AndroidNotificationManager.DataKey);
            if (data != null)
            {
                // DependencyService.Get returns one shared instance by default, so this reaches
                // the same manager every other caller gets.
                DependencyService.Get<INotificationManager>().ReceiveNotification(data);
            }
        }

        //选图等 Activity 的结果
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Results for other request codes are left alone.
            if (requestCode == PhotoPickerService.PickImageId)
            {
                PhotoPickerService.OnPickImageResult(this, resultCode, data);
            }
        }

        //微信：页面发来的注册与分享
        void SubscribeWeChat()
        {
            wxApi = WXAPIFactory.CreateWXAPI(this, WXAppId, true);
            MessagingCenter.Subscribe<object>(this, PubSubMessage.Register, (sender) =>
            {
                // Replies on Registered with the SDK's boolean result.
                bool registered = wxApi.RegisterApp(WXAppId);
                MessagingCenter.Send<object, bool>(this, PubSubMessage.Registered, registered);
            });
            MessagingCenter.Subscribe<InnerJsonShare>(this, PubSubMessage.ShareToFriend, (share) =>
            {
                ShareToWeChat(share, SendMessageToWX.Req.WXSceneSession);
            });
            MessagingCenter.Subscribe<InnerJsonShare>(this, PubSubMessage.ShareToTimeline, (share) =>
            {
                ShareToWeChat(share, SendMessageToWX.Req.WXSceneTimeline);
            });
            MessagingCenter.Subscribe<InnerJsonShare>(this, PubSubMessage.ShareToFavourite, (share) =>
            {
                ShareToWeChat(share, SendMessageToWX.Req.WXSceneFavorite);
            });
        }

        //以网页形式分享到微信好友、朋友圈或收藏
        void ShareToWeChat(InnerJsonShare share, int scene)
        {
            WXWebpageObject webpage = new WXWebpageObject
            {
                WebpageUrl = share.Url
            };
            WXMediaMessage message = new WXMediaMessage(webpage)
            {
                Title = share.Title,
                Description = share.Description
            };
            if (share.ThumbData != null && share.ThumbData.Count != 0)
            {
                // A thumbnail is attached only when bytes exist; otherwise the share has none.
                message.ThumbData = share.ThumbData.ToArray();
            }
            // The transaction id is "webpage" followed by the current tick count, which keeps
            // successive requests distinct.
            SendMessageToWX.Req req = new SendMessageToWX.Req
            {
                Transaction = "webpage" + DateTime.Now.Ticks.ToString(),
                Message = message,
                Scene = scene
            };
            wxApi.SendReq(req);
        }
    }
}
