/*
 * Picks one gallery image; the platform implementation completes the returned task.
 */
using System.IO;
using System.Threading.Tasks;

namespace SelmeLio
{
    //从图库选一张图片，由 Android 端实现；取消时为空
    public interface IPhotoPickerService
    {
        Task<Stream> GetImageStreamAsync();
    }
}
