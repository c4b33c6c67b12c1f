// WARNING
//
// This file has been generated automatically by Visual Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;

namespace LANDELIN.iOS
{
	[Register ("AudioFlashcardVC")]
	partial class AudioFlashcardVC
	{
		[Outlet]
		UIKit.UIButton btnClose { get; set; }

		[Outlet]
		UIKit.UIButton btnGotoEnd { get; set; }

		[Outlet]
		UIKit.UIButton btnGotoStart { get; set; }

		[Outlet]
		UIKit.UIButton btnNext { get; set; }

		[Outlet]
		UIKit.UIButton btnPlay { get; set; }

		[Outlet]
		UIKit.UIButton btnPrior { get; set; }

		[Outlet]
		UIKit.UIButton btnShuffle { get; set; }

		[Outlet]
		UIKit.UIActivityIndicatorView indLoading { get; set; }

		[Outlet]
		UIKit.UIView layNext { get; set; }

		[Outlet]
		UIKit.UIView layPrior { get; set; }

		[Outlet]
		UIKit.UIScrollView layScroll { get; set; }

		[Outlet]
		UIKit.UIView layScrollContainer { get; set; }

		[Outlet]
		UIKit.UIView laySlides { get; set; }

		[Outlet]
		UIKit.UIView laySwipe { get; set; }

		[Outlet]
		UIKit.UILabel lblChapter { get; set; }

		[Outlet]
		UIKit.UILabel lblSection { get; set; }

		[Outlet]
		UIKit.UILabel lblSlide { get; set; }

		[Outlet]
		WebKit.WKWebView webView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (btnClose != null) {
				btnClose.Dispose ();
				btnClose = null;
			}

			if (btnGotoEnd != null) {
				btnGotoEnd.Dispose ();
				btnGotoEnd = null;
			}

			if (btnGotoStart != null) {
				btnGotoStart.Dispose ();
				btnGotoStart = null;
			}

			if (btnNext != null) {
				btnNext.Dispose ();
				btnNext = null;
			}

			if (btnPlay != null) {
				btnPlay.Dispose ();
				btnPlay = null;
			}

			if (btnPrior != null) {
				btnPrior.Dispose ();
				btnPrior = null;
			}

			if (btnShuffle != null) {
				btnShuffle.Dispose ();
				btnShuffle = null;
			}

			if (indLoading != null) {
				indLoading.Dispose ();
				indLoading = null;
			}

			if (layNext != null) {
				layNext.Dispose ();
				layNext = null;
			}

			if (layPrior != null) {
				layPrior.Dispose ();
				layPrior = null;
			}

			if (layScroll != null) {
				layScroll.Dispose ();
				layScroll = null;
			}

			if (layScrollContainer != null) {
				layScrollContainer.Dispose ();
				layScrollContainer = null;
			}

			if (laySlides != null) {
				laySlides.Dispose ();
				laySlides = null;
			}

			if (laySwipe != null) {
				laySwipe.Dispose ();
				laySwipe = null;
			}

			if (lblChapter != null) {
				lblChapter.Dispose ();
				lblChapter = null;
			}

			if (lblSection != null) {
				lblSection.Dispose ();
				lblSection = null;
			}

			if (lblSlide != null) {
				lblSlide.Dispose ();
				lblSlide = null;
			}

			if (webView != null) {
				webView.Dispose ();
				webView = null;
			}
		}
	}
}
