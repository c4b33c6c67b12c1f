/*
 * A table cell for one learning unit, loaded from the UnitCellView nib, showing its numbered
 * title, when the user last opened it and its progress. Setting Unit fills every label at once. It
 * reads the unit's precomputed SeenPercentage, MktsEarned and SlidesSeen, plus first and last
 * access dates from the business layer's cache.
 */
using System;

using Foundation;
using UIKit;

using CourseEngine.Core.Models;

namespace LANDELIN.iOS {
	[Register("UnitCellView")]
	public class UnitCellView : UITableViewCell {
		public static readonly UINib Nib;
		public static readonly NSString Key = new NSString("UnitCellView");

		private LearnBlockV2 _unit;

		/// <summary>
		/// This constructor is used when the cell is created from the nib, which connects the
		/// outlets that the Unit setter writes to.
		/// </summary>
		public UnitCellView(IntPtr handle) : base (handle) {

		}

		public UnitCellView(UITableViewCellStyle style, string identifier)	: base(style, identifier) {

		}

		public UnitCellView(UITableViewCellStyle style, string identifier, nint imageInset) : base(style, identifier) {

		}

		public LearnBlockV2 Unit {
			set {
				_unit = value;

				if (string.IsNullOrEmpty(_unit.nameV2)) {
					this.lblTitle.Text = "";
				}
				else
				{
					this.lblTitle.Text = (_unit.sortOrder > 0 ? _unit.sortOrder + ". " : "") +
						_unit.nameV2.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
				}

				var user = App.BLL.Slides.GetUserForHighlightedSlides();
				var unitLastAccess = App.BLL.Slides.CacheImplementation().GetLastAccessDate(user, "LearnUnit", value.id.ToString());

				// The date line stays empty unless both the first and the last access dates differ
				// in date from AccessDates.Never. Otherwise it reads like "5 Mar at 14:07",
				// formatted with the current culture.
				if (App.BLL.Slides.CacheImplementation().GetFirstAccessDate(user, "LearnUnit", value.id.ToString()).Date == AccessDates.Never.Date ||
					unitLastAccess.Date == AccessDates.Never.Date)
					this.lblAccessDate.Text = "";
				else
					this.lblAccessDate.Text = unitLastAccess.ToString("d MMM") + " at " + unitLastAccess.ToString("HH:mm");

				// Adding 0.5 before truncating rounds to the nearest whole percent: 66.5 shows 67%
				// and 66.4 shows 66%. The bar takes a fraction, so 66.4 becomes 0.664.
				this.lblPercent.Text = ((int)(value.SeenPercentage + 0.5)) + "%";
				this.prgProgress.SetProgress(value.SeenPercentage / 100.0f, false);
				// Shows two decimals against a fixed 200, so 12.5 shows as 12.50/200.
				this.lblMkts.Text = value.MktsEarned.ToString("N2") + "/200";
				this.lblSeen.Text = value.SlidesSeen.ToString(""); ;
			}
		}

		/// <summary>
		/// Layout the subviews.
		/// </summary>
		public override void LayoutSubviews() {
			base.LayoutSubviews();
		}

		[Outlet]
		private UILabel lblPercent { get; set; }

		[Outlet]
		private UILabel lblTitle { get; set; }

		[Outlet]
		private UILabel lblAccessDate { get; set; }

		[Outlet]
		private UILabel lblSeen { get; set; }

		[Outlet]
		private UILabel lblMkts { get; set; }

		[Outlet]
		private UIProgressView prgProgress { get; set; }

		private void ReleaseDesignerOutlets() {
			if (lblPercent != null) {
				lblPercent.Dispose();
				lblPercent = null;
			}

			if (lblTitle != null) {
				lblTitle.Dispose();
				lblTitle = null;
			}

			if (lblAccessDate != null) {
				lblAccessDate.Dispose();
				lblAccessDate = null;
			}

			if (lblSeen != null) {
				lblSeen.Dispose();
				lblSeen = null;
			}

			if (lblMkts != null) {
				lblMkts.Dispose();
				lblMkts = null;
			}

			if (prgProgress != null) {
				prgProgress.Dispose();
				prgProgress = null;
			}
		}

		#region Static Constructor
		/// <summary>
		/// Initialize the <see cref="LANDELIN.iOS.UnitCellView"/> class.
		/// </summary>
		static UnitCellView() {
			// The nib is loaded once, the first time the class is used; LessonUnitsVC registers it
			// under Key.
			Nib = UINib.FromName("UnitCellView", NSBundle.MainBundle);
		}
		#endregion
	}
}
