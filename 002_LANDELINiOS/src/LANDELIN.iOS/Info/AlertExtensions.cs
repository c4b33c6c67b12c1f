using System;
using UIKit;

namespace CourseEngine.iOS.UI
{
    public static class AlertExtensions
    {
        /// <summary>
        /// Presents the alert over the top controller of the key window
        /// </summary>
        public static void ShowFromViewController(this UIAlertController alert, bool animated = true, Action completion = null)
        {
            var top = UIApplication.SharedApplication.KeyWindow.RootViewController;
            while (true)
            {
                if (top.PresentedViewController != null)
                    top = top.PresentedViewController;
                else if (top is UINavigationController nav && nav.TopViewController != null)
                    top = nav.TopViewController;
                else if (top is UITabBarController tabs && tabs.SelectedViewController != null)
                    top = tabs.SelectedViewController;
                else
                    break;
            }
            top.PresentViewController(alert, animated, completion);
        }
    }
}
