using CourseEngine.Core.Utilities;
using Foundation;
using System;
using System.CodeDom.Compiler;
using UIKit;
using WebKit;

namespace LANDELIN.iOS {
    [Register ("WebViewVC")]
    public class WebViewVC : UIViewController {
        string _path;
        UIImage _image;
        string _title;

        [Outlet]
        UIImageView imageView { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        WKWebView webView { get; set; }

        [Outlet]
        [GeneratedCode ("iOS Designer", "1.0")]
        UIButton btnBack { get; set; }

        public WebViewVC () {
        }

        public WebViewVC (UIImage image, string title) {
            _title = title;
            _image = image;
            _path = null;

        }

        public WebViewVC (string path, string title) {
            _title = title;
            _path = path;
            _image = null;

        }

        public override void DidReceiveMemoryWarning () {
            base.DidReceiveMemoryWarning ();
        }

        public override void ViewDidLoad () {
            base.ViewDidLoad ();
            btnBack.TouchUpInside += btnBack_TouchUpInside;
            if (_image != null) {
                imageView.Image = _image;
                if (imageView.Image.Size.Width < View.Frame.Width)
                    imageView.ContentMode = UIViewContentMode.Center;
                else
                    imageView.ContentMode = UIViewContentMode.ScaleAspectFit;
            } else {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'WKWebViewConfiguration.UserContentController' is unsupported on: 'ios' 14.0 and later
                webView.Configuration.UserContentController.AddScriptMessageHandler (new ScriptMessageHandler (), "iosListener");
#pragma warning restore CA1416
                HidePageNumberView (webView);
                imageView.RemoveFromSuperview ();
                webView.LoadHtmlString (ResourceLoader.GetString (_path), null);
                webView.ScrollView.DraggingStarted += ScrollView_Scrolled;
                webView.ScrollView.Scrolled+= ScrollView_Scrolled;
                webView.ScrollView.Bounces = true;
                webView.ScrollView.PagingEnabled = false;
            }

            lblTitle.Text = _title;
        }

        public override void ViewDidLayoutSubviews () {
            base.ViewDidLayoutSubviews ();
        }

        void ScrollView_Scrolled (object sender, EventArgs e) {
            var scrollView = sender as UIScrollView;
            if (scrollView != null) {
                var yOffset = scrollView.ContentOffset.Y;
                if (yOffset < -30) {
                    DismissViewController (true, null);
                }
            }
        }

        private void HidePageNumberView (UIView v) {
            if (v is UIScrollView) {
                ((UIScrollView)v).PagingEnabled = false;
                ((UIScrollView)v).Bounces = false;
                ((UIScrollView)v).ScrollIndicatorInsets = new UIEdgeInsets (114, 0, 0, 0);
                return;
            }
            if (v.Subviews != null && v.Subviews.Length > 0) {
                foreach (UIView subview in v.Subviews) {
                    HidePageNumberView (subview);
                }
            }
        }

        void ReleaseDesignerOutlets () {
            if (btnBack != null) {
                btnBack.Dispose ();
                btnBack = null;
            }

            if (imageView != null) {
                imageView.Dispose ();
                imageView = null;
            }

            if (lblTitle != null) {
                lblTitle.Dispose ();
                lblTitle = null;
            }

            if (webView != null) {
                webView.Dispose ();
                webView = null;
            }
        }

        void btnBack_TouchUpInside (object sender, EventArgs e) {
            DismissViewController (true, null);
        }
    }
}
