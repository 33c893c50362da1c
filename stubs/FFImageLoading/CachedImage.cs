// Stand-in for FFImageLoading, which no registry here serves: only the members this app calls; an image view that loads its source as Image does.
using System;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}

namespace FFImageLoading.Forms
{
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
    }

    public class SuccessEventArgs : EventArgs
    {
        public ImageInformation ImageInformation { get; set; }
    }

    public class CachedImage : Xamarin.Forms.Image
    {
        /// <summary>
        /// Only stored in this stub; FFImageLoading uses it to choose memory or disk caching.
        /// </summary>
        public FFImageLoading.Cache.CacheType? CacheType { get; set; }

        // Never raised: the phone decodes no image, so no size is ever known.
        public event EventHandler<SuccessEventArgs> Success
        {
            add
            {
            }
            remove
            {
            }
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}

namespace FFImageLoading.Transformations
{
    // Imported by the 活动秀 page (Views/PYQ), which calls nothing in it: an internal type keeps the namespace in being.
    static class Imported
    {
    }
}

namespace FFImageLoading.Extensions
{
    // Imported by MainView, which calls nothing in it: an internal type keeps the namespace in being.
    internal static class Unused
    {
    }
}
