/*
 * Android gallery picker. GetImageStreamAsync opens a chooser for any image type and returns a
 * task. OnPickImageResult completes that task when MainActivity passes back a result with
 * PickImageId. The pending source is static, so only one pick is tracked at a time.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(SelmeLio.Droid.PhotoPickerService))]

namespace SelmeLio.Droid
{
    //从图库选图：启动选图的 Activity，结果由 MainActivity.OnActivityResult 交回
    public class PhotoPickerService : IPhotoPickerService
    {
        public const int PickImageId = 1000;
        static TaskCompletionSource<Stream> pickImageTaskCompletionSource;

        public Task<Stream> GetImageStreamAsync()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);

            pickImageTaskCompletionSource = new TaskCompletionSource<Stream>();
            CrossCurrentActivity.Current.Activity.StartActivityForResult(Intent.CreateChooser(intent, "选择图片"), PickImageId);
            return pickImageTaskCompletionSource.Task;
        }

        //选图的结果：选中时读出图片，取消时为空
        public static void OnPickImageResult(Activity activity, Result resultCode, Intent data)
        {
            // Taken into a local and cleared before completing, so a late or repeated result finds
            // nothing and is ignored.
            TaskCompletionSource<Stream> tcs = pickImageTaskCompletionSource;
            if (tcs == null)
            {
                return;
            }
            pickImageTaskCompletionSource = null;
            if (resultCode == Result.Ok && data != null && data.Data != null)
            {
                // The caller receives the open stream and is responsible for disposing it.
                tcs.SetResult(activity.ContentResolver.OpenInputStream(data.Data));
            }
            else
            {
                // A cancelled pick or one with no data completes with null.
                tcs.SetResult(null);
            }
        }
    }
}
