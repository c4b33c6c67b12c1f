using Foundation;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    [Register("ReferenceSlideVC")]
    partial class ReferenceSlideVC
    {
        [Outlet]
        UIButton btnClose { get; set; }

        [Outlet]
        UIButton btnDeleteNotes { get; set; }

        [Outlet]
        UIButton btnFavorite { get; set; }

        [Outlet]
        UIButton btnGotoEnd { get; set; }

        [Outlet]
        UIButton btnGotoStart { get; set; }

        [Outlet]
        UIButton btnHideNotes { get; set; }

        [Outlet]
        UIButton btnNext { get; set; }

        [Outlet]
        UIButton btnNotes { get; set; }

        [Outlet]
        UIButton btnPrior { get; set; }

        [Outlet]
        UIButton btnSaveNotes { get; set; }

        [Outlet]
        UIActivityIndicatorView indLoading { get; set; }

        [Outlet]
        UIView layNext { get; set; }

        [Outlet]
        UIView layNotes { get; set; }

        [Outlet]
        UIView layNotesHolder { get; set; }

        [Outlet]
        UIView layPrior { get; set; }

        [Outlet]
        UIScrollView layScroll { get; set; }

        [Outlet]
        UIView layScrollContainer { get; set; }

        [Outlet]
        UIView laySlides { get; set; }

        [Outlet]
        UIView laySwipe { get; set; }

        [Outlet]
        UILabel lblNotesTitle { get; set; }

        [Outlet]
        UILabel lblSlide { get; set; }

        [Outlet]
        UILabel lblUnit { get; set; }

        [Outlet]
        UITextView txvNotes { get; set; }

        [Outlet]
        WKWebView webView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (btnClose != null)
            {
                btnClose.Dispose();
                btnClose = null;
            }

            if (btnDeleteNotes != null)
            {
                btnDeleteNotes.Dispose();
                btnDeleteNotes = null;
            }

            if (btnFavorite != null)
            {
                btnFavorite.Dispose();
                btnFavorite = null;
            }

            if (btnGotoEnd != null)
            {
                btnGotoEnd.Dispose();
                btnGotoEnd = null;
            }

            if (btnGotoStart != null)
            {
                btnGotoStart.Dispose();
                btnGotoStart = null;
            }

            if (btnHideNotes != null)
            {
                btnHideNotes.Dispose();
                btnHideNotes = null;
            }

            if (btnNext != null)
            {
                btnNext.Dispose();
                btnNext = null;
            }

            if (btnNotes != null)
            {
                btnNotes.Dispose();
                btnNotes = null;
            }

            if (btnPrior != null)
            {
                btnPrior.Dispose();
                btnPrior = null;
            }

            if (btnSaveNotes != null)
            {
                btnSaveNotes.Dispose();
                btnSaveNotes = null;
            }

            if (indLoading != null)
            {
                indLoading.Dispose();
                indLoading = null;
            }

            if (layNext != null)
            {
                layNext.Dispose();
                layNext = null;
            }

            if (layNotes != null)
            {
                layNotes.Dispose();
                layNotes = null;
            }

            if (layNotesHolder != null)
            {
                layNotesHolder.Dispose();
                layNotesHolder = null;
            }

            if (layPrior != null)
            {
                layPrior.Dispose();
                layPrior = null;
            }

            if (layScroll != null)
            {
                layScroll.Dispose();
                layScroll = null;
            }

            if (layScrollContainer != null)
            {
                layScrollContainer.Dispose();
                layScrollContainer = null;
            }

            if (laySlides != null)
            {
                laySlides.Dispose();
                laySlides = null;
            }

            if (laySwipe != null)
            {
                laySwipe.Dispose();
                laySwipe = null;
            }

            if (lblNotesTitle != null)
            {
                lblNotesTitle.Dispose();
                lblNotesTitle = null;
            }

            if (lblSlide != null)
            {
                lblSlide.Dispose();
                lblSlide = null;
            }

            if (lblUnit != null)
            {
                lblUnit.Dispose();
                lblUnit = null;
            }

            if (txvNotes != null)
            {
                txvNotes.Dispose();
                txvNotes = null;
            }

            if (webView != null)
            {
                webView.Dispose();
                webView = null;
            }
        }
    }
}
