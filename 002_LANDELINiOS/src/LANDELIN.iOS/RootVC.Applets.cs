using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CoreGraphics;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The applets on the home screen: their buttons in the menu's profile area open them through ShowApplet,
    /// and an applet's home button returns through GoHome.
    /// </summary>
    public partial class RootVC
    {
        void AddApplets()
        {
            // Init runs only while the list is empty, so calling this again adds no applets twice.
            if (AppletManager.Current.Applets.Count == 0)
                AppletManager.Current.Init();

            var applets = AppletManager.Current.Applets;
            // The profile area is split evenly: 300 wide with 3 applets gives buttons 100 wide at
            // x 0, 100 and 200.
            var width = layProfile.Frame.Width / applets.Count;
            for (int i = 0; i < applets.Count; i++)
            {
                var applet = applets[i];
                // Each NavTo gets one controller, and controllers already listed are kept.
                if (!Controller.Controllers.Any(c => c.App == applet.NavTo))
                    Controller.Controllers.Add(new AppletController(applet));

                var button = new UIButton(new CGRect(i * width, 0, width, layProfile.Frame.Height));
                button.SetTitle(applet.Title, UIControlState.Normal);
                // applet is declared inside the loop, so each handler keeps its own applet.
                button.TouchUpInside += (sender, e) => OpenApplet(applet.NavTo);
                layProfile.AddSubview(button);
            }
        }

        /// <summary>
        /// Shows the applet's controller (ShowApplet; a fresh one when its screen was shown before) and presents
        /// its navigation controller
        /// </summary>
        public void OpenApplet(string applet)
        {
            _controllers ??= new List<UINavigationController> { nav_popup };
            var index = Controller.Controllers.FindIndex(c => c.App == applet);
            // A controller holding no child view controllers is replaced at the same index by a
            // new one for the same applet.
            if (Controller.Controllers[index].ChildViewControllers.Length == 0)
                Controller.Controllers[index] = new AppletController(((AppletController)Controller.Controllers[index]).Applet);
            ShowApplet(applet, SafeBottom.ActualSafeAreaInsets.Bottom);
            PresentViewController(_activeNav, true, null);
        }

        /// <summary>
        /// Closes the open applet: back home (GoHome) with its model stopped
        /// </summary>
        public void CloseApplet()
        {
            // The applet is looked up before GoHome and the dismissal. First throws when no
            // controller's App equals _activeApplet.
            var applet = ((AppletController)Controller.Controllers.First(c => c.App == _activeApplet)).Applet;
            GoHome(SafeBottom.ActualSafeAreaInsets.Bottom);
            DismissViewController(true, null);
            // Only the "irpg" content folder stops IrpgModel; every other folder stops
            // ResourceModel.
            if (applet.ContentFolder == "irpg")
                IrpgModel.Current.StopModel();
            else
                ResourceModel.Current.StopModel();
        }
    }
}
