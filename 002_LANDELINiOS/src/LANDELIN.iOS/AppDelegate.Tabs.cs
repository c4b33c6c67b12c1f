using System.Linq;
using UIKit;

namespace LANDELIN.iOS
{
    public partial class AppDelegate
    {
        /// <summary>
        /// Shows the tab of the given screen (Study, Test, Audio) in the tab bar controller, pushed on the home
        /// screen's navigation controller; the tab is created the first time it is asked for.
        /// </summary>
        public T ShowTab<T> () where T : UIViewController, new()
        {
            // Created on first use with no tabs, so each screen type is added the first time it is
            // asked for.
            tabBarController ??= new UITabBarController { ViewControllers = new UIViewController [0] };
            var tab = tabBarController.ViewControllers.OfType<T> ().FirstOrDefault ();
            if (tab == null)
            {
                tab = new T ();
                // ViewControllers is an array, so a new one with the tab appended is assigned
                // back.
                tabBarController.ViewControllers = tabBarController.ViewControllers.Append (tab).ToArray ();
            }
            tabBarController.SelectedViewController = tab;
            var nav = vcHome.NavigationController;
            // UIKit rejects pushing a controller already on the stack, so push only when it is not
            // there.
            if (!nav.ViewControllers.Contains (tabBarController))
                nav.PushViewController (tabBarController, true);
            return tab;
        }
    }
}
