// Stand-in for the WeChat SDK (a sign-in/share service, not rebuilt): records each request for the phone to show.
using System.Collections.Generic;
using Android.Content;
using Com.Tencent.MM.Opensdk.Modelbase;

namespace Com.Tencent.MM.Opensdk.Modelbase
{
    public abstract class BaseReq
    {
        public string Transaction { get; set; }
    }
}

namespace Com.Tencent.MM.Opensdk.Modelmsg
{
    public class WXMediaMessage
    {
        public interface IMediaObject
        {
        }

        public WXMediaMessage(IMediaObject mediaObject)
        {
            MediaObject = mediaObject;
        }

        public IMediaObject MediaObject { get; }
        public string Title { get; set; }
        public string Description { get; set; }
        public byte[] ThumbData { get; set; }
    }

    public class WXWebpageObject : WXMediaMessage.IMediaObject
    {
        public string WebpageUrl { get; set; }
    }

    public class SendMessageToWX
    {
        public class Req : BaseReq
        {
            public const int WXSceneSession = 0;
            public const int WXSceneTimeline = 1;
            public const int WXSceneFavorite = 2;

            public WXMediaMessage Message { get; set; }
            public int Scene { get; set; }

            // One line for the phone's screen.
            public override string ToString()
            {
                string scene = Scene == WXSceneTimeline ? "朋友圈" : Scene == WXSceneFavorite ? "收藏" : "好友";
                string url = (Message?.MediaObject as WXWebpageObject)?.WebpageUrl;
                int thumb = Message?.ThumbData?.Length ?? 0;
                return "微信" + scene + ": " + Message?.Title + " | " + Message?.Description + " | " + url + " | 缩略图 " + thumb + " 字节";
            }
        }
    }
}

namespace Com.Tencent.MM.Opensdk.Openapi
{
    public interface IWXAPI
    {
        bool RegisterApp(string appId);
        bool SendReq(BaseReq req);
    }

    public static class WXAPIFactory
    {
        // Every request the app sent to WeChat, oldest first; the phone prints them.
        public static readonly List<BaseReq> Requests = new List<BaseReq>();

        /// <summary>
        /// Ignores all three arguments and hands back a new recorder each time, while the real
        /// factory binds the API it returns to the given app id.
        /// </summary>
        public static IWXAPI CreateWXAPI(Context context, string appId, bool checkSignature)
        {
            return new Api();
        }

        class Api : IWXAPI
        {
            public bool RegisterApp(string appId)
            {
                return true;
            }

            /// <summary>
            /// Only records the request and always returns true; the real SendReq hands the request
            /// to the WeChat app and can return false.
            /// </summary>
            public bool SendReq(BaseReq req)
            {
                lock (Requests)
                {
                    Requests.Add(req);
                }
                return true;
            }
        }
    }
}
