using UIKit;

namespace LANDELIN.iOS
{
    public partial class AppDelegate
    {
        /// <summary>
        /// The orientations the screens allow (a test screen puts it back to portrait as it goes)
        /// </summary>
        public UIInterfaceOrientationMask DefaultInterfaceOrientations { get; set; } = UIInterfaceOrientationMask.Portrait;
    }
}
