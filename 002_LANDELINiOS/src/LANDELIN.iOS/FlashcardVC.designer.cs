using Foundation;
using System.CodeDom.Compiler;

namespace LANDELIN.iOS
{
	[Register ("FlashcardVC")]
	partial class FlashcardVC
	{
		[Outlet]
		UIKit.UIButton btnAnswer { get; set; }

		[Outlet]
		UIKit.UIButton btnClose { get; set; }

		[Outlet]
		UIKit.UIButton btnCloseDropdown { get; set; }

		[Outlet]
		UIKit.UIButton btnDeleteNotes { get; set; }

		[Outlet]
		UIKit.UIButton btnFavorite { get; set; }

		[Outlet]
		UIKit.UIButton btnGoTo { get; set; }

		[Outlet]
		UIKit.UIButton btnGotoEnd { get; set; }

		[Outlet]
		UIKit.UIButton btnGotoStart { get; set; }

		[Outlet]
		UIKit.UIButton btnHideNotes { get; set; }

		[Outlet]
		UIKit.UIButton btnHints { get; set; }

		[Outlet]
		UIKit.UIButton btnNext { get; set; }

		[Outlet]
		UIKit.UIButton btnNotes { get; set; }

		[Outlet]
		UIKit.UIButton btnPrior { get; set; }

		[Outlet]
		UIKit.UIButton btnRef { get; set; }

		[Outlet]
		UIKit.UIButton btnSaveNotes { get; set; }

		[Outlet]
		UIKit.UIImageView imgHints { get; set; }

		[Outlet]
		UIKit.UIActivityIndicatorView indLoading { get; set; }

		[Outlet]
		UIKit.UIView layDropdown { get; set; }

		[Outlet]
		UIKit.UIView layGoTo { get; set; }

		[Outlet]
		UIKit.UIView layHints { get; set; }

		[Outlet]
		UIKit.UIView layNext { get; set; }

		[Outlet]
		UIKit.UIView layNotes { get; set; }

		[Outlet]
		UIKit.UIView layNotesHolder { get; set; }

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
		UIKit.UILabel lblHints { get; set; }

		[Outlet]
		UIKit.UILabel lblNotesTitle { get; set; }

		[Outlet]
		UIKit.UILabel lblSlide { get; set; }

		[Outlet]
		UIKit.UILabel lblUnit { get; set; }

		[Outlet]
		UIKit.UITableView tvGoTo { get; set; }

		[Outlet]
		UIKit.UITextView txvNotes { get; set; }

		[Outlet]
		WebKit.WKWebView webView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
