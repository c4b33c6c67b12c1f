/*
 * Holds an app-wide version string and asks StoreKit to show the App Store review prompt. On iOS
 * 14 and later it uses the scene-based request; on older systems it uses the parameterless one.
 */
using CourseEngine.Core;
using CourseEngine.Core.Utilities;
using Foundation;
using StoreKit;
using UIKit;

namespace LANDELIN.iOS {
    public class AppConfig {
        //
        // Version
        //
        public static string VERSION;


        public static void RequestReview () {
            if (UIDevice.CurrentDevice.CheckSystemVersion (14, 0)) {
                // If the shared application, its key window or that window's scene is null, no
                // review is requested and nothing signals it.
                if (UIApplication.SharedApplication != null && UIApplication.SharedApplication.KeyWindow != null && UIApplication.SharedApplication.KeyWindow.WindowScene != null)
                    SKStoreReviewController.RequestReview (UIApplication.SharedApplication.KeyWindow.WindowScene);
            }
            else {
                SKStoreReviewController.RequestReview ();
            }
        }
    }
}
