// Stand-in for Apple's StoreKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// There is no App Store here: a review request shows nothing.
using UIKit;

namespace StoreKit
{
    public static class SKStoreReviewController
    {
        public static void RequestReview()
        {
        }

        public static void RequestReview(UIWindowScene windowScene)
        {
        }
    }
}
