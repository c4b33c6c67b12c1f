/*
 * A table cell loaded from the SlideCellView nib, with lesson, unit and slide lines for an
 * assigned slide, reference or question. Each setter writes straight into the nib's labels and
 * flattens CRLF, LF and "<br>" to single spaces. A cell must therefore come from the nib, with its
 * outlets connected, before any setter runs. For main slides the slide line also gets the user's
 * last access time from the business layer's cache.
 */
using System;

using Foundation;
using CoreGraphics;
using UIKit;

using CourseEngine.Core.Models;

namespace LANDELIN.iOS {
	[Register("SlideCellView")]
	public class SlideCellView : UITableViewCell {
		public static readonly UINib Nib;
		public static readonly NSString Key = new NSString("SlideCellView");

		private SlideV2 _slide;
		private ReferenceV2 _reference;
		private QuestionV2 _question;

		private bool _isNotes;

		public bool IsNotes {
			set {
				_isNotes = value;
			}
		}

		/// <summary>
		/// The lesson line falls back to empty for a null slide or a missing or empty lesson name.
		/// The unit line is filled in bold only when the slide has a title, and is otherwise
		/// cleared and set to the regular font.
		/// </summary>
		public SlideV2 Slide {
			set {
				_slide = value;

				if (_slide != null && _slide.localisedLessonNameV2 != null && _slide.localisedLessonNameV2.Length > 0) {
					// CRLF is replaced before LF, so a Windows line break becomes one space, not
					// two.
					this.lblLesson.Text = _slide.localisedLessonNameV2.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
				}
				else {
					this.lblLesson.Text = "";
				}

				if (_slide != null) {
					if (_slide.titleText.Length > 0) {
						this.lblUnit.Text = _slide.localisedLearnBlockNameV2.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
						this.lblUnit.Font = UIFont.BoldSystemFontOfSize(14);
					}
					else {
						this.lblUnit.Text = "";
						this.lblUnit.Font = UIFont.SystemFontOfSize(14);
					}
				}

				if (_slide == null)
					return;
                if (_slide.typeString == "MainSlide") {
                    var user = App.BLL.Slides.GetUserForHighlightedSlides();
                    // Looks up the last access to this slide id for the same user whose
                    // highlighted slides are shown.
                    var slideLastAccess = App.BLL.Slides.CacheImplementation().GetLastAccessDate(user, "Slide", value.id.ToString());

                    // Only the date parts are compared with AccessDates.Never. Example: sortOrder
                    // 4, text Greetings, last access 09:30 local time gives "4. Greetings -
                    // 09:30"; if never accessed it gives "4. Greetings".
                    if (slideLastAccess.Date == AccessDates.Never.Date) {
                        this.lblSlide.Text = (_slide.sortOrder > 0 ? _slide.sortOrder + ". " : "") +
                            _slide.displayedText.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
                    } else {
                        this.lblSlide.Text = (_slide.sortOrder > 0 ? _slide.sortOrder + ". " : "") +
                            _slide.displayedText.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ") + " - " + slideLastAccess.ToLocalTime().ToString("HH:mm");
                    }
                } else {
                    this.lblSlide.Text = (_slide.sortOrder > 0 ? _slide.sortOrder + ". " : "") +
                        _slide.displayedText.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
				}
			}
		}

		/// <summary>
		/// The unit line prefers the learn block name and falls back to the course name when that
		/// is null. The slide line shows the highlighted title.
		/// </summary>
		public ReferenceV2 Reference {
			set {
				_reference = value;

				if (_reference != null && _reference.localisedLessonNameV2 != null && _reference.localisedLessonNameV2.Length > 0)
					this.lblLesson.Text = _reference.localisedLessonNameV2.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
				else
					this.lblLesson.Text = "";

				if (_reference != null && _reference.title.Length > 0) {
					this.lblUnit.Text = _reference.localisedLearnBlockV2!= null ? 
						_reference.localisedLearnBlockV2.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ") : 
						_reference.localisedCourseV2.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
					this.lblUnit.Font = UIFont.BoldSystemFontOfSize(14);
				} else
					this.lblUnit.Font = UIFont.SystemFontOfSize(14);

				if (_reference != null)
					this.lblSlide.Text = _reference.highlightedTitle.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
			}
		}

		/// <summary>
		/// Clears the lesson line and shows the question subject on the slide line. The value must
		/// not be null, because subject is read without a check.
		/// </summary>
		public QuestionV2 Question {
			set {
				_question = value;

				this.lblLesson.Text = "";
				this.lblUnit.Font = UIFont.SystemFontOfSize(14);
				this.lblSlide.Text = _question.subject.Replace("\r\n", " ").Replace("\n", " ").Replace("<br>", " ");
			}
		}

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="LANDELIN.iOS.SlideCellView"/> class.
		/// </summary>
		public SlideCellView() : base() {
			this.Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LANDELIN.iOS.SlideCellView"/> class.
		/// </summary>
		public SlideCellView(IntPtr handle) : base (handle) {

		}
		#endregion

		/// <summary>
		/// Layout the subviews.
		/// </summary>
		public override void LayoutSubviews() {
			base.LayoutSubviews();
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		private void Initialize() {

		}

		[Outlet]
		private UILabel lblLesson { get; set; }

		[Outlet]
		private UILabel lblSlide { get; set; }

		[Outlet]
		private UILabel lblUnit { get; set; }

		/// <summary>
		/// Disposes each label outlet that is set and clears its reference.
		/// </summary>
		private void ReleaseDesignerOutlets() {
			if (lblLesson != null) {
				lblLesson.Dispose();
				lblLesson = null;
			}

			if (lblSlide != null) {
				lblSlide.Dispose();
				lblSlide = null;
			}

			if (lblUnit != null) {
				lblUnit.Dispose();
				lblUnit = null;
			}
		}

		#region Static Constructor
		/// <summary>
		/// Initialize the <see cref="LANDELIN.iOS.SlideCellView"/> class.
		/// </summary>
		static SlideCellView() {
			// The nib is loaded once, the first time the class is used. Controllers register and
			// dequeue it under Key.
			Nib = UINib.FromName("SlideCellView", NSBundle.MainBundle);
		}
		#endregion
	}
}
