using System;
using UIKit;

namespace CourseEngine.iOS.UI
{
    /// <summary>
    /// Alerts are presented from Messenger.Top. The completion runs after the presentation, as
    /// PresentViewController calls it.
    /// </summary>
    public static class AlertExtensions
    {
        /// <summary>
        /// Presents the alert over the top controller of the key window
        /// </summary>
        public static void ShowFromViewController(this UIAlertController alert, bool animated = true, Action completion = null) =>
            LANDELIN.iOS.Helpers.Messenger.Top.PresentViewController(alert, animated, completion);
    }
}
