/*
 * Lists the flagged questions of the currently selected course in a table and opens a chosen
 * question through the app's hyperlink navigator. The Questions property reads the course's
 * flagged list on every access instead of caching it. Refresh runs on each appearance and on each
 * row tap; it reloads the table and enables the test and audio buttons only when that list has
 * entries. The nested table source holds a reference back to the controller so it can read
 * Questions and call Refresh. A foreground observer is added on load and removed when the screen
 * is popped or dismissed.
 */
using CourseEngine.Core.Helpers;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{
    [Register("FlaggedQuestionsVC")]
    public partial class FlaggedQuestionsVC : UIViewController, IRefresh
    {
        List<QuestionV2> _questions;
        NSObject _foregroundObserver;

        /// <summary>
        /// Returns null when no course is selected, so callers must check for null as well as for
        /// an empty list.
        /// </summary>
        public List<QuestionV2> Questions
        {
            get
            {
                if (AppSettings.SelectedCourse == null) return null;
                return AppSettings.SelectedCourse.Flagged;
            }
        }


        public static int FooterHeight { get { return 50; } }

        private static bool UserInterfaceIdiomIsPhone
        {
            get
            {
                return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
            }
        }

        // MARK: UIViewController

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(
                UIApplication.WillEnterForegroundNotification,
                new Action<NSNotification>(HandleAppWillEnterForeground));
            btnAudio.UserInteractionEnabled = (true);
            btnAudio.TouchUpInside += new EventHandler(HandleAudioTouched);
            btnBack.UserInteractionEnabled = (true);
            btnBack.TouchUpInside += new EventHandler(HandleBackTouched);
            btnTest.UserInteractionEnabled = (true);
            btnTest.TouchUpInside += new EventHandler(HandleTestTouched);



            tv.Source = new SlideBookmarksTableSource(this);
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            Refresh();
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();
            AppSettings.CurrentOrientation = Core.Enums.Orientation.all;
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);
            // Covering this screen with another keeps the observer; only popping or dismissing the
            // screen removes it.
            if (IsMovingFromParentViewController || IsBeingDismissed)
                NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
        }

        private void HandleAppWillEnterForeground(NSNotification notification)
        {
        }
        private void InitPadUI()
        {
        }

        public void Refresh()
        {            
            lblBack.Text = "List of " + StringsHelper.Translate ("DIRECTORY_TAB_FLAGGED_ITEMS_CAP", "FLAGGED ITEMS CAP");
            tv.ReloadData();

            if (Questions == null || Questions.Count == 0)
            {
                // The empty-state text is set for the Disabled state because the button is
                // disabled just below in this case.
                btnTest.SetTitle(StringsHelper.Translate("SLIDE_TITLE_NOF", "No Flagged Questions in this course"), UIControlState.Disabled);
            }
            else
            {
                btnTest.SetTitle(StringsHelper.Translate("SLIDE_MENU_BTN_MF", "SLIDE_MENU_BTN_MF"), UIControlState.Normal);
            }
            btnTest.Enabled = (Questions != null && Questions.Count > 0);
            // Audio is offered only when the test button is enabled, which means only when there
            // are flagged questions.
            btnAudio.Enabled = btnTest.Enabled;
        }

        private partial class SlideBookmarksTableSource : UITableViewSource
        {
            protected string cellIdentifier;
            protected FlaggedQuestionsVC vc;
            public SlideBookmarksTableSource(FlaggedQuestionsVC c)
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
                // Refreshing first reloads the table against the current flagged list, and only
                // then is the row index checked against that list.
                vc.Refresh();
                if (indexPath.Row < vc.Questions.Count)
                {
                    var qnum = vc.Questions[indexPath.Row].Block.NavigationOrder;
                    var unitType = vc.Questions[indexPath.Row].UnitType;

                    Core.Navigation.Navigator nav = new Core.Navigation.Navigator();
                    nav.HandleHyperlink(new Uri("app://jump?" + unitType.ToString() + "=" + qnum));
                }

            }
        }

        // MARK: Outlets
        [Outlet]
        private UIButton btnAudio { get; set; }

        [Outlet]
        private UIButton btnBack { get; set; }

        [Outlet]
        private UIButton btnTest { get; set; }

        [Outlet]
        private UILabel lblBack { get; set; }

        [Outlet]
        private UILabel lblTitle { get; set; }

        [Outlet]
        private UITableView tv { get; set; }
    }
}
