/*
 * Lists the units of one lesson with their progress, and opens the study screen on a unit's slides
 * when its row is tapped. The lesson and a first unit list come in through the constructor.
 * Refresh then recomputes each unit's seen percentage, earned score and slides seen, and updates
 * the lesson's completeness. It starts a background save, takes Units from the lesson's own
 * LearnBlocks and rebinds the table. Refresh runs on every ViewWillAppear and on each return to
 * the foreground.
 */
using System;
using System.Collections.Generic;
using UIKit;
using Foundation;
using CourseEngine.Core.Models;
using System.Threading.Tasks;
using CourseEngine.Core.Interfaces;
using Xamarin.Essentials;

namespace LANDELIN.iOS {
	[Register("LessonUnitsVC")]
	public class LessonUnitsVC : UIViewController, IRefresh {
		public LearnBlockV2 Lesson { 
			get {
				return _lesson;
			} 
		}

		public List<LearnBlockV2> Units {
			get {
				return _units;
			}
		}

		private List<LearnBlockV2> _units;
		private LearnBlockV2 _lesson;
		private NSObject _foregroundObserver;

		/// <summary>
		/// The units passed here are shown only until the first Refresh, which replaces them with
		/// Lesson.LearnBlocks.
		/// </summary>
		public LessonUnitsVC(LearnBlockV2 lesson, List<LearnBlockV2> units) : base() {
			_lesson = lesson;
			_units = units;
		}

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
	
		public override void DidReceiveMemoryWarning() {
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning();
		}

		public override void ViewDidLoad() {
			base.ViewDidLoad();

			InitPadUI();

			this.btnBack.TouchUpInside += BackButtonTouchUpInside;
			this.tv.RegisterNibForCellReuse(UnitCellView.Nib, UnitCellView.Key);

			this.lblBack.Text = Resources.ShowLANDELINResources.GetValue("Label_Back");

			// A number prefix appears only for a positive sortOrder: sortOrder 2 with name Verbs
			// gives "2. Verbs", and sortOrder 0 gives "Verbs". Refresh, which runs from
			// ViewWillAppear after this, overwrites the title with the course name.
			this.lblTitle.Text = (this.Lesson.sortOrder > 0 ? this.Lesson.sortOrder + ". " : "") + this.Lesson.nameV2;
			// Lines = 0 lets a long title wrap over as many lines as it needs, and turning off
			// AdjustsFontSizeToFitWidth keeps the 23-point bold font from shrinking.
			this.lblTitle.Lines = 0;
			this.lblTitle.Font = UIFont.BoldSystemFontOfSize(23);
			this.lblTitle.AdjustsFontSizeToFitWidth = false;

			var footerPaddedView = new UIView();
			footerPaddedView.BackgroundColor = this.View.BackgroundColor;
			footerPaddedView.Frame = new CoreGraphics.CGRect(0, 0, this.View.Frame.Width, FooterHeight);
			tv.TableFooterView = footerPaddedView;
			tv.BackgroundColor = UIColor.Clear;

			// This registers once per loaded view, not once per appearance, so the observer stays
			// active while another screen is pushed on top.
			_foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);
		}

		public override void ViewWillAppear(bool animated) {
			base.ViewWillAppear(animated);

			Refresh();
		}

		public override void ViewDidLayoutSubviews() {
			base.ViewDidLayoutSubviews();
		}

		public override void ViewWillDisappear(bool animated) {
			base.ViewWillDisappear(animated);
			// Being covered by a pushed screen keeps the observer. It is removed only when this
			// controller is popped or dismissed.
			if (IsMovingFromParentViewController || IsBeingDismissed)
				NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
		}

		void HandleAppWillEnterForeground(NSNotification notification) {
			this.Refresh();
		}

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
		/// Every child block is refreshed first and the lesson's completeness after them. Then the
		/// save starts, Units is taken from the lesson and the table is rebound.
		/// </summary>
		public void Refresh() {
			lock (this) {
				LANDELIN.Common.CoreGlobals.AppManager.BLL.LearnBlocks.GetLearnBlocks();

				foreach (LearnBlockV2 learnBlock in Lesson.LearnBlocks) {
					learnBlock.RefreshSeenPercentage();
					learnBlock.RefreshMktsEarned();
					learnBlock.RefreshSlidesSeen();
				}

				this.Lesson.RefreshCompleteness();
				// The save runs on a thread-pool task that is not awaited. The reload below does
				// not wait for it, and any exception it throws stays on that task.
				Task.Factory.StartNew(() => {
					Lesson.Save();
				});

				_units = this.Lesson.LearnBlocks;

				// CRLF is replaced before LF, so "a\r\nb" becomes "a b" with one space rather than
				// two.
				this.lblTitle.Text = Lesson.localisedCourseV2.Replace("\r\n", " ").Replace("\n", " ");

				// A fresh source reads vc.Units on every call, so it sees the list assigned just
				// above.
				this.tv.Source = new LessonUnitsTableSource(this);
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
		/// Gives one row per entry in vc.Units; the unit in the tapped row supplies the slides for
		/// the study screen.
		/// </summary>
		private class LessonUnitsTableSource : UITableViewSource {
			protected string cellIdentifier;
			protected LessonUnitsVC vc;

			public LessonUnitsTableSource(LessonUnitsVC c) : base() {
				this.cellIdentifier = UnitCellView.Key;

				this.vc = c;
			}

			public override nint RowsInSection(UITableView tableview, nint section) {
				return vc.Units.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) {
				return tableView.DequeueReusableCell(cellIdentifier, indexPath);
			}

			public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath) {
				switch (indexPath.Section) {
					case 0:
						((UnitCellView) cell).Unit = vc.Units[indexPath.Row];
						break;

					default:
						break;
				}
			}

			public override void RowSelected(UITableView tableView, NSIndexPath indexPath) {
				// The bounds check ignores a tap on a row that no longer exists in Units.
				if (indexPath.Row < vc.Units.Count) {
					var viewController = new StudySlideVC(vc.Units[indexPath.Row].AllSlides, vc);

					vc.NavigationController.PushViewController(viewController, true);
				}
			}
		}
		#endregion
	}
}
