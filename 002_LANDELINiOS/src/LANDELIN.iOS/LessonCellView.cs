/*
 * Table cell loaded from its own nib that shows one lesson: its title, how much of it has been
 * seen, and when it was last accessed. Nib and Key are created once in the static constructor, and
 * assigning Lesson fills every label in one pass, so the outlets must be connected before it is
 * set.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using CoreGraphics;
using UIKit;
using CourseEngine.Core.Models;
using Xamarin.Essentials;
using CourseEngine.Core.Utilities;
using CourseEngine.Core;

namespace LANDELIN.iOS {
    [Register ("LessonCellView")]
    public class LessonCellView : UITableViewCell {
        public static readonly UINib Nib;
        public static readonly NSString Key;

        private LearnBlockV2 _lesson;

        [Outlet]
        UILabel lblPercent { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UILabel lblAccessDate { get; set; }

        [Outlet]
        UILabel lblSeen { get; set; }

        [Outlet]
        UIProgressView prgProgress { get; set; }

        /// <summary>
        /// Write-only; each assignment rewrites all five outlets, so a reused cell keeps nothing
        /// from its previous lesson.
        /// </summary>
        public LearnBlockV2 Lesson {
            set {
                _lesson = value;

                lblTitle.Text = _lesson.Title;
                int? seenPct = _lesson.PercentSeen;
                // With PercentSeen 40 the label reads "40%", the bar is set to 0.4 without
                // animation and the seen label is cleared.
                if (seenPct != null) {
                    lblPercent.Text = $"{seenPct.ToString ()}%";
                    prgProgress.SetProgress (seenPct.Value / 100.0f, false);
                    prgProgress.Hidden = false;
                    lblSeen.Text = "";
                    lblSeen.TextColor = UIColor.Blue;
                }
                else {
                    lblPercent.Text = "";
                    prgProgress.Hidden = true;
                    lblSeen.Text = "--";
                    lblSeen.TextColor = new UIColor (182.0f / 255.0f, 182.0f / 255.0f, 182.0f / 255.0f, 1);
                }
                lblAccessDate.Text = _lesson.DateAccessed.ToString ();
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so every cell shares the same nib and reuse
        /// key.
        /// </summary>
        static LessonCellView () {
            Nib = UINib.FromName ("LessonCellView", NSBundle.MainBundle);
            Key = new NSString ("LessonCellView");
        }

        /// <summary>
        /// Used when the native runtime creates the cell, as happens when it is dequeued from the
        /// nib.
        /// </summary>
        public LessonCellView (IntPtr handle) : base (handle) {
        }

        public LessonCellView (UITableViewCellStyle style, string identifier) : base (style, identifier) {
        }

        public LessonCellView (UITableViewCellStyle style, string identifier, nint imageInset) : base (style, identifier) {
        }

        public override void LayoutSubviews () {
            base.LayoutSubviews ();
        }

        void ReleaseDesignerOutlets () {
            if (lblPercent != null) {
                lblPercent.Dispose ();
                lblPercent = null;
            }

            if (lblTitle != null) {
                lblTitle.Dispose ();
                lblTitle = null;
            }

            if (lblAccessDate != null) {
                lblAccessDate.Dispose ();
                lblAccessDate = null;
            }

            if (lblSeen != null) {
                lblSeen.Dispose ();
                lblSeen = null;
            }

            if (prgProgress != null) {
                prgProgress.Dispose ();
                prgProgress = null;
            }
        }
    }
}
