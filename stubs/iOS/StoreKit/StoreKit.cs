// Stand-in for Apple's StoreKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// There is no App Store here: a review request is counted and nothing is shown.
using UIKit;

namespace StoreKit
{
    public static class SKStoreReviewController
    {
        /// <summary>How many times the app asked for a review.</summary>
        public static int Requests { get; private set; }

        public static void RequestReview() => Requests++;

        public static void RequestReview(UIWindowScene windowScene) => Requests++;
    }
}
