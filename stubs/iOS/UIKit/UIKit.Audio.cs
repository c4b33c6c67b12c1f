// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
using Foundation;

namespace UIKit
{
    public partial class UIImage
    {
        /// <summary>An image from its file's bytes: a blank placeholder (no image is decoded), null without data.</summary>
        public static UIImage LoadFromData(NSData data) => data == null ? null : new UIImage();
    }
}
