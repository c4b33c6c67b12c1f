/*
 * Defines two table cell types with the same six outlets and behaviour; they differ only in the
 * nib and reuse key they use. Each type loads its nib once in a static constructor. A table source
 * registers Nib under Key, dequeues a cell and then assigns Unit. Assigning Unit stores the learn
 * block and passes it, with every outlet, to AudioProgress.Show for display. Because the outlets
 * must already be connected, Unit is meant for cells that were loaded from the nib.
 */
using CourseEngine.Core.Models;
using Foundation;
using System;
using UIKit;

namespace LANDELIN.iOS
{
    [Register ("AudioUnitCellView")]
    public class AudioUnitCellView : UITableViewCell
    {
        public static readonly UINib Nib;
        public static readonly NSString Key = new NSString("AudioUnitCellView");

        /// <summary>
        /// Kept only as the last unit assigned; nothing in these classes reads it back.
        /// </summary>
        LearnBlockV2 _unit;

        [Outlet]
        UILabel lblPercent { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UILabel lblAccessDate { get; set; }

        [Outlet]
        UILabel lblSeen { get; set; }

        [Outlet]
        UILabel lblMkts { get; set; }

        [Outlet]
        UIProgressView prgProgress { get; set; }

        /// <summary>
        /// Write-only. Every assignment calls AudioProgress.Show again with the new unit, so a
        /// reused cell is redrawn for its new row and does not keep the previous row's values.
        /// </summary>
        public LearnBlockV2 Unit
        {
            set
            {
                _unit = value;
                AudioProgress.Show(_unit, lblTitle, lblPercent, lblAccessDate, lblSeen, lblMkts, prgProgress);
            }
        }

        static AudioUnitCellView()
        {
            Nib = UINib.FromName("AudioUnitCellView", NSBundle.MainBundle);
        }

        public AudioUnitCellView(IntPtr handle) : base (handle)
        {
        }

        public AudioUnitCellView(UITableViewCellStyle style, string identifier) : base (style, identifier)
        {
        }

        public AudioUnitCellView(UITableViewCellStyle style, string identifier, nint imageInset) : base (style, identifier)
        {
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
    /// <summary>
    /// Same pattern as AudioUnitCellView, but it is loaded from the AudioUnitMktsCellView nib and
    /// registered under its own key, so both layouts can be used in one table.
    /// </summary>
    [Register ("AudioUnitMktsCellView")]
    public class AudioUnitMktsCellView : UITableViewCell
    {
        public static readonly UINib Nib;
        public static readonly NSString Key = new NSString("AudioUnitMktsCellView");

        LearnBlockV2 _unit;

        [Outlet]
        UILabel lblPercent { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UILabel lblAccessDate { get; set; }

        [Outlet]
        UILabel lblSeen { get; set; }

        [Outlet]
        UILabel lblMkts { get; set; }

        [Outlet]
        UIProgressView prgProgress { get; set; }

        /// <summary>
        /// Works the same way as AudioUnitCellView.Unit: each assignment passes the unit and this
        /// cell's outlets to AudioProgress.Show.
        /// </summary>
        public LearnBlockV2 Unit
        {
            set
            {
                _unit = value;
                AudioProgress.Show(_unit, lblTitle, lblPercent, lblAccessDate, lblSeen, lblMkts, prgProgress);
            }
        }

        static AudioUnitMktsCellView()
        {
            Nib = UINib.FromName("AudioUnitMktsCellView", NSBundle.MainBundle);
        }

        public AudioUnitMktsCellView(IntPtr handle) : base (handle)
        {
        }

        public AudioUnitMktsCellView(UITableViewCellStyle style, string identifier) : base (style, identifier)
        {
        }

        public AudioUnitMktsCellView(UITableViewCellStyle style, string identifier, nint imageInset) : base (style, identifier)
        {
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
