/*
 * Defines a table cell loaded from the AudioCell nib that exposes its one title label so a table
 * source can fill it. The static constructor loads the nib once per type, and the nib is paired
 * with Key for registering and dequeuing the cell.
 */
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using System;
using UIKit;

namespace LANDELIN.iOS
{
    [Register ("AudioCell")]
    public class AudioCell : UITableViewCell
    {
        public static readonly UINib Nib;
        public static readonly NSString Key = new NSString("AudioCell");
        // note: don't change this identifier, it has to match Interface Builder.

        [Outlet]
        private UILabel lblTitle { get; set; }

        static AudioCell()
        {
            Nib = UINib.FromName("AudioCell", NSBundle.MainBundle);
        }
        public AudioCell() : base ()
        {
        }

        public AudioCell(IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Read-only access to the private outlet. The outlet is connected only when the cell comes
        /// from the nib, so a cell made with the parameterless constructor has no label here.
        /// </summary>
        public UILabel TitleLabel
        {
            get { return lblTitle; }
        }
        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
        }

        private void Initialize()
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
