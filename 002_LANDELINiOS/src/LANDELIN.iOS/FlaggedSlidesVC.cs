/*
 * Shows the current user's flagged slides as a one-section table and opens the study screen for a
 * tapped row. Refresh builds the Slides list from the business layer, then installs a new table
 * source. The source reads that list back through the controller on every call and keeps no copy
 * of its own. Refresh runs each time the view is about to appear, and again when the app returns
 * to the foreground while this screen is visible. The foreground observer is added in
 * ViewWillAppear and removed in ViewWillDisappear, so each appearance registers once and the next
 * disappearance unregisters it.
 */
using System;
using System.Collections.Generic;
using UIKit;
using Foundation;
using CourseEngine.Core.Models;
using CourseEngine.Core.Interfaces;
using Xamarin.Essentials;

namespace LANDELIN.iOS {
	[Register("FlaggedSlidesVC")]
	public class FlaggedSlidesVC : UIViewController, IRefresh {
		public List<SlideV2> Slides {
			get {
				return _slides;
			}
		}

		public List<ReferenceV2> References {
			get {
				return _refs;
			}
		}

		public List<QuestionV2> Questions {
			get {
				return _questions;
			}
		}

		private List<SlideV2> _slides;
		private List<ReferenceV2> _refs;
		private List<QuestionV2> _questions;
		private NSObject _foregroundObserver;

		/// <summary>
		/// Height of the blank table footer: 80 points on a phone, 100 on any other idiom such as
		/// iPad.
		/// </summary>
		public static int FooterHeight {
			get {
				return UserInterfaceIdiomIsPhone ? 80 : 100;
			}
		}

		private static bool UserInterfaceIdiomIsPhone {
			get {
				return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
			}
		}

		public FlaggedSlidesVC() : base() {

		}

		public override void DidReceiveMemoryWarning() {
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning();
		}

		public override void ViewDidLoad() {
			base.ViewDidLoad();

			InitPadUI();

			this.btnBack.TouchUpInside += BackButtonTouchUpInside;
			// The table source dequeues with this same key, and dequeuing by index path needs the
			// nib to be registered first.
			this.tv.RegisterNibForCellReuse(SlideCellView.Nib, SlideCellView.Key);

			this.lblBack.Text = Resources.ShowLANDELINResources.GetValue("Label_Back");
			this.lblTitle.Text = Resources.ShowLANDELINResources.GetValue("Label_FlaggedSlides");

			// The footer is empty space in the view's own background colour, leaving FooterHeight
			// points below the last row.
			var footerPaddedView = new UIView();
			footerPaddedView.BackgroundColor = this.View.BackgroundColor;
			footerPaddedView.Frame = new CoreGraphics.CGRect(0, 0, this.View.Frame.Width, FooterHeight);
			tv.TableFooterView = footerPaddedView;
		}

		public override void ViewWillAppear(bool animated) {
			base.ViewWillAppear(animated);

			Refresh();

			// The returned token is kept so ViewWillDisappear can remove exactly this
			// registration.
			_foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);
		}

		public override void ViewDidLayoutSubviews() {
			base.ViewDidLayoutSubviews();
		}

		public override void ViewWillDisappear(bool animated) {
			base.ViewWillDisappear(animated);
			// Paired with the AddObserver in ViewWillAppear, so a hidden screen no longer
			// refreshes on foreground.
			NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
		}

		void HandleAppWillEnterForeground(NSNotification notification) {
			this.Refresh();
		}

		/// <summary>
		/// Runs only on iPad and puts a rounded, semi-transparent view behind the rows; alpha 150
		/// of 255 is about 59% opacity.
		/// </summary>
		private void InitPadUI() {
			var isPad = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad;
			if (isPad) {
				// Adding dark blue color
				UIView view = new UIView(new CoreGraphics.CGRect(0, 0, 500, 500));
				view.BackgroundColor = UIColor.FromRGBA(34, 49, 63, 150);
				view.TranslatesAutoresizingMaskIntoConstraints = false;
				view.Layer.CornerRadius = 10;

				tv.BackgroundView = view;
			}
		}

		#region Methods
		/// <summary>
		/// Rebuilds Slides from scratch, then replaces the source and reloads. Rows come in two
		/// groups. First come the slide references flagged for the highlighted-slides user, in the
		/// order the business layer returns them. Then comes one extra row per flag folder that
		/// holds bookmarks. Example: 3 references of which 2 are flagged, plus folders with 4 and 0
		/// bookmarks, give 3 rows.
		/// </summary>
		public void Refresh() {
			// The lock serialises overlapping Refresh calls on this instance, so one cannot
			// replace _slides while another is still filling it.
			lock (this) {
				var foldersList = LANDELIN.Common.CoreGlobals.AppManager.BLL.Slides.GetSlideReferencesWithFolders();
				var flagBookmarks = App.BLL.FlaggedSlides.GetAllForUserTreeview();
				var defaultUser = App.BLL.Slides.GetUserForHighlightedSlides();

				_slides = new List<SlideV2>();

				foreach (var slideRef in foldersList) {
					if (App.BLL.FlaggedSlides.Exists(defaultUser, slideRef.slideReferenceId)) {
						_slides.Add(slideRef);
					}
				}

				foreach (var folderFlag in flagBookmarks) {
					if (folderFlag.bookmarks.Count > 0) {
						// A folder row carries the folder name as its text and the id of the
						// folder's first bookmark. A folder with no bookmarks has no such id and
						// is skipped by the check above.
						var folderSlide = new SlideV2();
						folderSlide.slideReferenceId = folderFlag.bookmarks[0].slideReferenceId;
						folderSlide.displayedText = folderFlag.name;

						_slides.Add(folderSlide);
					}
				}
				
				// A new source is created on each refresh; because it reads vc.Slides on every
				// call, it always sees the list just built.
				this.tv.Source = new SlideBookmarksTableSource(this);
				this.tv.ReloadData();
			}
		}
		#endregion

		[Outlet]
		private UIButton btnBack { get; set; }

		[Outlet]
		private UILabel lblBack { get; set; }

		[Outlet]
		private UILabel lblTitle { get; set; }

		[Outlet]
		private UITableView tv { get; set; }

		/// <summary>
		/// Disposes each outlet that is set and clears its reference, so a repeated call skips
		/// outlets already released.
		/// </summary>
		private void ReleaseDesignerOutlets() {
			if (btnBack != null) {
				btnBack.Dispose();
				btnBack = null;
			}

			if (lblBack != null) {
				lblBack.Dispose();
				lblBack = null;
			}

			if (lblTitle != null) {
				lblTitle.Dispose();
				lblTitle = null;
			}

			if (tv != null) {
				tv.Dispose();
				tv = null;
			}
		}

		void BackButtonTouchUpInside (object sender, EventArgs e) {
			this.NavigationController.PopViewController(true);
		}

		#region Table Sources
		/// <summary>
		/// Serves the owning controller's Slides list as one row per slide in the table's single
		/// default section.
		/// </summary>
		private class SlideBookmarksTableSource : UITableViewSource {
			protected string cellIdentifier;
			protected FlaggedSlidesVC vc;

			public SlideBookmarksTableSource(FlaggedSlidesVC c) : base() {
				this.cellIdentifier = SlideCellView.Key;

				this.vc = c;
			}

			public override nint RowsInSection(UITableView tableview, nint section) {
				return vc.Slides.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) {
				return tableView.DequeueReusableCell(cellIdentifier, indexPath);
			}

			/// <summary>
			/// Cells are bound here rather than in GetCell. The cast holds because only
			/// SlideCellView is registered under the key GetCell dequeues.
			/// </summary>
			public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath) {
				switch (indexPath.Section) {
					case (0):
						((SlideCellView) cell).Slide = vc.Slides[indexPath.Row];
						
						break;

					default:
						break;
				}
			}

			public override void RowSelected(UITableView tableView, NSIndexPath indexPath) {
				switch (indexPath.Section) {
					case 0:
						var search = vc.Slides[indexPath.Row];

						// The study screen receives the whole Slides list and the tapped row
						// index, not just the one slide.
						var viewController = new StudySlideVC(vc.Slides, vc, indexPath.Row, true, false, false);

						vc.NavigationController.PushViewController(viewController, true);
						break;

					default:
						break;
				}
			}
		}
		#endregion
	}
}
