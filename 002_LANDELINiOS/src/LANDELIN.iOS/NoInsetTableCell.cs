/*
 * Defines a registered table view cell that can be built from a native handle, or from a style and
 * reuse identifier with an optional image inset; layout is left entirely to the base cell.
 */
using Foundation;
using System;
using UIKit;

namespace LANDELIN.iOS {
    [Register ("NoInsetTableCell")]
    public class NoInsetTableCell : UITableViewCell {
        public static readonly UINib Nib;
        public static readonly NSString Key;

        /// <summary>
        /// Only the three-argument constructor sets this; the other constructors leave it at zero.
        /// </summary>
        public nint ImageInset;

        public NoInsetTableCell(IntPtr handle) : base (handle) {
        }

        public NoInsetTableCell (UITableViewCellStyle style, string identifier) : base (style, identifier) {
        }

        public NoInsetTableCell (UITableViewCellStyle style, string identifier, nint imageInset) : base (style, identifier) {
            this.ImageInset = imageInset;
        }

        public override void LayoutSubviews () {
            base.LayoutSubviews ();
        }

        void ReleaseDesignerOutlets () {
        }
    }
}
