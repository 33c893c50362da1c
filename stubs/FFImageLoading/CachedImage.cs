// Stand-in for FFImageLoading, which no registry here serves: only the members this app calls; an image view that loads its source as Image does.
namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
