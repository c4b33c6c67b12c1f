/*
 * Shows an announcement page in a web view, loading either a remote http or https address or a
 * local file, with close and reload buttons. The address given to the constructor is only stored;
 * ViewDidLoad wires the buttons, moves the safe-area strip, picks the load path and, on non-phone
 * idioms, sizes the web view. While the view is on screen a foreground observer redoes the
 * safe-area and iPad layout, and a failed provisional load replaces the page with a short message.
 */
using CoreGraphics;
using CourseEngine.Core;
using Foundation;
using System;
using UIKit;
using WebKit;

namespace LANDELIN.iOS {
    [Register ("GenAnnouncementVC")]
    public class GenAnnouncementVC : UIViewController, IWKNavigationDelegate {
        string _url;
        NSObject _foregroundObserver;

        [Outlet]
        UIButton btnClose { get; set; }

        [Outlet]
        UIButton btnRefresh { get; set; }

        [Outlet]
        UIView laySafe { get; set; }

        [Outlet]
        WKWebView webView { get; set; }

        /// <summary>
        /// Height reserved for a footer: 45 points on phones, 65 on any other idiom.
        /// </summary>
        public static int FooterHeight {
            get {
                return UserInterfaceIdiomIsPhone ? 45 : 65;
            }
        }

        private static bool UserInterfaceIdiomIsPhone {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        /// <summary>
        /// Only stores the address; nothing loads until ViewDidLoad, which reads it with
        /// StartsWith, so it must not be null by then.
        /// </summary>
        public GenAnnouncementVC (string url) : base () {
            _url = url;
        }

        public override void DidReceiveMemoryWarning () {
            base.DidReceiveMemoryWarning ();
        }

        public override void ViewDidLoad () {
            base.ViewDidLoad ();
            btnRefresh.TouchUpInside += btnRefresh_TouchUpInside;
            btnClose.TouchUpInside += btnClose_TouchUpInside;
            LayoutSafe ();
            // A prefix of "http" covers both http and https; anything else is treated as a file
            // path.
            if (_url.StartsWith ("http"))
                webView.LoadRequest (new NSUrlRequest (new NSUrl (_url)));
            else {
                // A path containing any backslash is split on backslashes, otherwise on slashes.
                char dlm = _url.Contains ("\\") ? '\\' : '/';
                // Keeps everything up to and including the last delimiter, so "/x/news/a.htm"
                // gives "/x/news/".
                string folder = _url.Substring (0, _url.LastIndexOf (dlm) + 1);
                NSUrl uri = NSUrl.FromFilename (_url);
                NSUrl folderUri = NSUrl.FromFilename (folder);
                // The folder URL grants the web view read access to the page's directory, so
                // relative images or style sheets beside the file can load.
                webView.LoadFileUrl (uri, folderUri);
            }
            if (!UserInterfaceIdiomIsPhone)
                InitPadUI ();
        }

        public override void ViewWillAppear (bool animated) {
            base.ViewWillAppear (animated);
            // Added on each appearance and removed in ViewWillDisappear, so one observer is live
            // while the view is shown.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver (new NSString ("UIApplicationWillEnterForegroundNotification"), HandleAppWillEnterForeground);
        }

        public override void ViewDidLayoutSubviews () {
            base.ViewDidLayoutSubviews ();
        }

        public override void ViewWillDisappear (bool animated) {
            base.ViewWillDisappear (animated);
            NSNotificationCenter.DefaultCenter.RemoveObserver (_foregroundObserver);
        }

        /// <summary>
        /// Moves the safe strip to 4 points above the key window's top inset; with a top inset of
        /// 47 it lands at Y 43. Nothing moves when there is no key window or the inset is 0.
        /// </summary>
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

        /// <summary>
        /// apparently the x screen jumps around when app goes into background and resumes
        /// </summary>
        private void HandleAppWillEnterForeground (NSNotification notification) {

            // Runs on every return to the foreground, before the layout is redone.
            AppConfig.RequestReview ();

            // when the app goes in the background, setBounds gets called
            // and may cause some iPad screens to jump horizontally:
            LayoutSafe ();
            // Phones stop after the review request and the safe-area move; only other idioms redo
            // the frame and the reload check.
            if (UserInterfaceIdiomIsPhone) return;
            InitPadUI ();
            // Reload happens only if a load was still in progress when the app came back.
            if (webView.Loading)
                InvokeOnMainThread (() => webView.Reload ());

            if (webView != null)
                webView.SetNeedsLayout ();
        }

        /// <summary>
        /// Sizes the web view from the screen bounds, leaving a footer-height strip free at the
        /// right edge.
        /// </summary>
        private void InitPadUI () {
            var dispBounds = UIScreen.MainScreen.Bounds;
            var height = dispBounds.Size.Height;

            // bounds calculated without regard to device tilt, so need to swap them here.
            var isInPort = this.InterfaceOrientation.IsPortrait ();
            // Portrait bounds taller than 760 and all landscape bounds get width and height
            // swapped: a portrait 768 x 1024 rect becomes 1024 wide and 768 high.
            if (height > 760.0 && isInPort) {
                dispBounds = new CGRect (dispBounds.X, dispBounds.Y, dispBounds.Height, dispBounds.Width);
                height = dispBounds.Size.Height;
            }
            if (!isInPort) {
                dispBounds = new CGRect (dispBounds.X, dispBounds.Y, dispBounds.Height, dispBounds.Width);
                height = dispBounds.Size.Height;
            }
            // Continuing the example on a non-phone idiom, 1024 - 65 gives a width of 959.
            var width = dispBounds.Size.Width - StudyVC.FooterHeight;
            var xPos = dispBounds.Location.X;
            var yPos = dispBounds.Location.Y;

            var topLayoutGuide = this.TopLayoutGuide;
            // Null-propagation yields 0 when there is no navigation controller or bar, so only the
            // top layout guide is subtracted.
            nfloat navBarHeight = this.NavigationController?.NavigationBar?.Frame.Height ?? 0;
            yPos = topLayoutGuide.Length + navBarHeight;
            // With a 20-point guide and no bar, the view starts at Y 20 and is 768 - 20 = 748
            // high.
            height = height - topLayoutGuide.Length - navBarHeight;
            webView.Frame = new CoreGraphics.CGRect (xPos, yPos, width, height);
            webView.SetNeedsLayout ();
        }

        /// <summary>
        /// Left empty, as are the failure and start callbacks below; only a failed provisional load
        /// gets handled.
        /// </summary>
        [Export ("webView:didFinishNavigation:")]
        public void DidFinishNavigation (WKWebView webView, WKNavigation navigation) {

        }

        [Export ("webView:didFailNavigation:withError:")]
        public void DidFailNavigation (WKWebView webView, WKNavigation navigation, NSError error) {

        }

        [Export ("webView:didFailProvisionalNavigation:withError:")]
        public void DidFailProvisionalNavigation (WKWebView webView, WKNavigation navigation, NSError error) {
            // Builds a centered grey message from two dialog texts looked up by key, separated by
            // a blank line, and shows it in place of the page.
            var msg = String.Format ("<font color='#AAAAAA'><div style='text-align:center;'>{0}<br />&nbsp;<br />{1}</div></font>", Course.DialogText ("XDLG_UNAB"), Course.DialogText ("XDLG_TRYL"));
            webView.LoadHtmlString (msg, null);
        }

        [Export ("webView:didStartProvisionalNavigation:")]
        public void DidStartProvisionalNavigation (WKWebView webView, WKNavigation navigation) {

        }

        /// <summary>
        /// Disposes each outlet and nulls it, so a repeated call skips them.
        /// </summary>
        void ReleaseDesignerOutlets () {
            if (btnClose != null) {
                btnClose.Dispose ();
                btnClose = null;
            }

            if (btnRefresh != null) {
                btnRefresh.Dispose ();
                btnRefresh = null;
            }

            if (laySafe != null) {
                laySafe.Dispose ();
                laySafe = null;
            }

            if (webView != null) {
                webView.Dispose ();
                webView = null;
            }
        }

        /// <summary>
        /// Fetches the current page again, remote or local.
        /// </summary>
        void btnRefresh_TouchUpInside (object sender, EventArgs e) {
            webView.Reload ();
        }

        void btnClose_TouchUpInside (object sender, EventArgs e) {
            DismissViewController (true, null);
        }
    }
}
