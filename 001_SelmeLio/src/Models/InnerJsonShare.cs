/*
 * Share payload that MainActivity receives over MessagingCenter and turns into a WeChat webpage
 * message.
 */
using System.Collections.Generic;

namespace SelmeLio.Models
{
    //微信分享内容：链接、标题、描述、缩略图
    public class InnerJsonShare
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<byte> ThumbData { get; set; }
    }
}
