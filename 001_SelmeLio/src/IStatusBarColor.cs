namespace SelmeLio
{
    //状态栏颜色，由 Android 端实现
    public interface IStatusBarColor
    {
        void SetColoredStatusBar(string color, bool dark);
    }
}
