/*
 * Lets the user pick lessons for a custom test from a table of the selected course's unassessed
 * blocks. Each row tap passes the matching block from Lessons to Toggle. Picks are kept in a list
 * that starts empty and can be replaced through SelectedUnits, and ViewWillAppear shows how many
 * are picked. Both Lessons and Units read AppSettings.SelectedCourse on every access.
 */
using CourseEngine.Core.Models;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace LANDELIN.iOS
{
    [Register("SelectUnitsVC")]
    public partial class SelectUnitsVC : UIViewController
    {
        public SelectUnitsVC(CustomTestVC caller) : base()
        {
            _selectedUnits = new List<LearnBlockV2>();
            _caller = caller;
        }

        // MARK: Properties
        public List<LearnBlockV2> Lessons
        {
            // Recomputed on every read, so row indexes line up with the table only while the
            // course's unassessed blocks stay the same.
            get
            {
                return AppSettings.SelectedCourse.GetAllUnassessedBlocks();
            }
        }

        public Dictionary<string, List<LearnBlockV2>> Units
        {
            get
            {
                // Builds a new map from unit name to a copy of that unit's lessons on each read;
                // Dictionary.Add throws if two units share a name.
                Dictionary<string, List<LearnBlockV2>> dict = new Dictionary<string, List<LearnBlockV2>>();
                foreach (var item in AppSettings.SelectedCourse.Units)
                {
                    dict.Add(item.Name, item.Lessons.ToList());
                }
                return dict;
            }
        }
        /// <summary>
        /// Write-only; it replaces the list of picked blocks, and their count shows on the next
        /// ViewWillAppear.
        /// </summary>
        public List<LearnBlockV2> SelectedUnits { set { _selectedUnits = value; } }

        public static int FooterHeight { get { return 50; } }

        private static bool UserInterfaceIdiomIsPhone
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        // MARK: UIViewController

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
    
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, new Action<NSNotification>(HandleAppWillEnterForeground));
            btnBack.UserInteractionEnabled = (true);
            btnBack.TouchUpInside += new EventHandler(HandleBackTouched);
            btnClear.UserInteractionEnabled = (true);
            btnClear.TouchUpInside += new EventHandler(HandleClearTouched);


            tv.Source = (new UnitsTableSource(this));
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            lblBack.Text = "Select Test Units";
            lblTitle.Text = "";
            // With no picks the label shows "0 Selected"; with two picks it shows "2 Selected".
            lblSubjects.Text = _selectedUnits.Count <= 0 ? "0 Selected" : _selectedUnits.Count + " Selected";

            tv.ReloadData();
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();
            AppSettings.CurrentOrientation = Core.Enums.Orientation.all;
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);

            // Covering this screen keeps the observer; only popping or dismissing the screen
            // removes it.
            if (IsMovingFromParentViewController || IsBeingDismissed)
                NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
        }

        private void HandleAppWillEnterForeground(NSNotification notification)
        {
        }
        private void InitPadUI()
        {
        }

        private partial class UnitsTableSource : UITableViewSource
        {
            protected string cellIdentifier;
            protected SelectUnitsVC vc;
            public UnitsTableSource(SelectUnitsVC c)
            {
                cellIdentifier = "SlideBookmarksTableCell";
                vc = c;
            }

            public override void WillDisplay(UITableView tableView, UITableViewCell cell, Foundation.NSIndexPath indexPath)
            {
                cell.SelectionStyle = (UITableViewCellSelectionStyle.None);
            }

            public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                // The row number indexes straight into a fresh read of Lessons, so the rows must
                // follow that list's order.
                vc.Toggle(vc.Lessons[indexPath.Row]);
            }
        }

        // MARK: Properties
        private List<LearnBlockV2> _selectedUnits;
        /// <summary>
        /// The CustomTestVC passed to the constructor.
        /// </summary>
        private CustomTestVC _caller;
        private NSObject _foregroundObserver;

        // MARK: Outlets
        [Outlet]
        private UIButton btnBack { get; set; }

        [Outlet]
        private UIButton btnClear { get; set; }

        [Outlet]
        private UILabel lblBack { get; set; }

        [Outlet]
        private UILabel lblSubjects { get; set; }

        [Outlet]
        private UILabel lblTitle { get; set; }

        [Outlet]
        private UITableView tv { get; set; }
    }
}
