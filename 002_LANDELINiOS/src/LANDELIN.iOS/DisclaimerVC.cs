using Foundation;
using System;
using System.CodeDom.Compiler;
using UIKit;
using WebKit;
using CourseEngine.Core;
using CourseEngine.Core.Utilities;

namespace LANDELIN.iOS
{
	[Register ("DisclaimerVC")]
	public class DisclaimerVC : UIViewController
	{
        bool configured;

        [Outlet]
        UIView laySafe { get; set; }

        [Outlet]
        [GeneratedCode ("iOS Designer", "1.0")]
        UIButton btnAccept { get; set; }

        [Outlet]
        [GeneratedCode ("iOS Designer", "1.0")]
        WKWebView webView { get; set; }

        public DisclaimerVC () {
            
        }

        public override void DidReceiveMemoryWarning () {
            base.DidReceiveMemoryWarning ();
        }

        public override void ViewDidLoad () {
            base.ViewDidLoad ();

            btnAccept.TouchUpInside += btnAccept_TouchUpInside;
            webView.LoadHtmlString (ResourceLoader.GetString ("disclaimer.html"), null);
            LayoutSafe();
        }

        public override void ViewDidLayoutSubviews () {
            base.ViewDidLayoutSubviews ();
        }

        private void LayoutSafe () {
            var window = UIApplication.SharedApplication.KeyWindow;
            if (window != null) {
                var top = window.SafeAreaInsets.Top;
                if (top > 0) {
                    var frame = laySafe.Frame;
                    frame.Y = top - 4;
                    laySafe.Frame = frame;
                }
            }
        }

        void ReleaseDesignerOutlets () {
            if (btnAccept != null) {
                btnAccept.Dispose ();
                btnAccept = null;
            }

            if (webView != null) {
                webView.Dispose ();
                webView = null;
            }
        }

        void btnAccept_TouchUpInside (object sender, EventArgs e) {
            DismissViewController (true, null);
        }
    }
}
