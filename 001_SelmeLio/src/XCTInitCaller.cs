using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// This class implicitly calls the initialization of the CommunityToolkit
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Initializes the CommunityToolkit
        /// </summary>
        public void CallInit() => XCT.Init();
    }
}
