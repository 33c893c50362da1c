namespace SelmeLio
{
    //MessagingCenter 消息名：页面发送，Android 端的微信分享处理订阅
    public static class PubSubMessage
    {
        //注册微信（发送 object）
        public const string Register = "Register";
        //注册结果（发送 bool）
        public const string Registered = "Registered";
        //分享给微信好友（发送 InnerJsonShare）
        public const string ShareToFriend = "ShareToFriend";
        //微信收藏（发送 InnerJsonShare）
        public const string ShareToFavourite = "ShareToFavourite";
        //分享到朋友圈（发送 InnerJsonShare）
        public const string ShareToTimeline = "ShareToTimeline";
    }
}
