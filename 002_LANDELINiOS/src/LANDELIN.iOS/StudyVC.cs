/*
 * Drives the study screen: a lesson table with a tab bar choosing the sort mode, a segmented
 * control for the view mode, and buttons that open search, notes, flagged slides, announcements
 * and a popup panel. The constructor publishes itself through the static Instance; ViewDidLoad
 * wires handlers, hands the controller to ViewModel.Init and, for a promo catalog, hides the
 * controls and raises the table. Each appearance hides the popup, registers a foreground observer
 * and calls ViewModel.ViewDataReset, while ShowItems reloads the table and the nested table source
 * reads Lessons, Units and ViewMode to fill and open rows.
 */
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Messages;
using CourseEngine.Core.Models;
using CourseEngine.Core.Utilities;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using TinyIoC;
using TinyMessenger;
using UIKit;

namespace LANDELIN.iOS {
    [Register ("StudyVC")]
    public partial class StudyVC : UIViewController, IRefresh {
        /// <summary>
        /// Set by every constructor call, so it refers to the most recently created StudyVC.
        /// </summary>
        static StudyVC instance = null;
        /// <summary>
        /// Row data for the table source: Lessons gives the rows and Units maps a lesson Id to the
        /// unit list opened in Bullets mode.
        /// </summary>
        List<LearnBlockV2> _lessons;
        Dictionary<string, List<LearnBlockV2>> _units;
        List<LearnBlockV2> _mkts1Units;
        List<LearnBlockV2> _mkts2Units;
        List<LearnBlockV2> _mkts3Units;
        /// <summary>
        /// ViewMode picks what a row tap opens; _sortMode holds the mode of the last selected tab.
        /// </summary>
        StudyViewModeTypes _viewMode;
        StudySortModeTypes _sortMode;
        /// <summary>
        /// Token returned by the messenger hub for the refresh subscription made in ViewDidLoad.
        /// </summary>
        TinyMessenger.TinyMessageSubscriptionToken _refreshToken = null;
        NSObject _foregroundObserver;

        [Outlet]
        UIButton btnFavorites { get; set; }

        [Outlet]
        UIButton btnNews { get; set; }

        [Outlet]
        UIButton btnNotes { get; set; }

        [Outlet]
        UIButton btnPopup { get; set; }

        [Outlet]
        UIButton btnSearch { get; set; }

        [Outlet]
        UIView layPopup { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UISegmentedControl segment { get; set; }

        [Outlet]
        UITabBar tabMode { get; set; }

        [Outlet]
        UITableView tv { get; set; }

        public List<LearnBlockV2> Lessons {
            get { return _lessons; }
        }

        public Dictionary<string, List<LearnBlockV2>> Units {
            get { return _units; }
        }

        public List<LearnBlockV2> Mkts1Units {
            get { return _mkts1Units; }
        }

        public List<LearnBlockV2> Mkts2Units {
            get { return _mkts2Units; }
        }

        public List<LearnBlockV2> Mkts3Units {
            get { return _mkts3Units; }
        }

        public StudyViewModeTypes ViewMode {
            get { return _viewMode; }
        }

        public StudySortModeTypes SortMode {
            get { return _sortMode; }
        }

        public static StudyVC Instance {
            get { return instance; }
        }

        public StudyVC () {
            instance = this;
        }

        /// <summary>
        /// 45 points on phones, 65 otherwise; GenAnnouncementVC also subtracts it from its web view
        /// width.
        /// </summary>
        public static int FooterHeight {
            get {
                return UserInterfaceIdiomIsPhone ? 45 : 65;
            }
        }

        private static bool UserInterfaceIdiomIsPhone {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        public override void DidReceiveMemoryWarning () {
            base.DidReceiveMemoryWarning ();
        }

        public override void ViewDidLoad () {
            base.ViewDidLoad ();
            btnSearch.TouchUpInside += btnSearch_TouchUpInside;
            btnNotes.TouchUpInside += btnNotes_TouchUpInside;
            tabMode.ItemSelected += tabMode_ItemSelected;
            btnFavorites.TouchUpInside += btnFavorites_TouchUpInside;
            btnNews.TouchUpInside += btnNews_TouchUpInside;
            btnPopup.TouchUpInside += btnPopup_TouchUpInside;
            // Receives this controller only after all button and tab handlers are attached.
            ViewModel.Init (this);

            // The handler only writes the message content to the debug log.
            _refreshToken = TinyIoCContainer.Current.Resolve<ITinyMessengerHub> ().Subscribe<RefreshContentMessage> ((evt) => {
                string profile = evt.Content;
                TLog.Debug (profile);
            });

            // Promo catalogs get none of the navigation controls: all five buttons, the tab bar
            // and the segment are hidden.
            btnFavorites.Hidden = ResourceLoader.CatalogIsPromo();
            btnNews.Hidden = ResourceLoader.CatalogIsPromo();
            btnSearch.Hidden = ResourceLoader.CatalogIsPromo();
            btnNotes.Hidden = ResourceLoader.CatalogIsPromo();
            btnPopup.Hidden = ResourceLoader.CatalogIsPromo();
            tabMode.Hidden = ResourceLoader.CatalogIsPromo();
            segment.Hidden = ResourceLoader.CatalogIsPromo();
            // Moves the table up 60 points into the space the hidden controls leave; this runs
            // once per view load.
            if(ResourceLoader.CatalogIsPromo()){
                var frame = tv.Frame;
                frame.Y -= 60;
                tv.Frame = frame;
            }

            if (!UserInterfaceIdiomIsPhone)
                InitPadUI ();


        }

        public override void ViewWillAppear (bool animated) {
            base.ViewWillAppear (animated);
            layPopup.Hidden = true;
            // Paired with RemoveObserver in ViewWillDisappear, so one observer is active per
            // appearance.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver (new NSString ("UIApplicationWillEnterForegroundNotification"), HandleAppWillEnterForeground);

            // Runs on every appearance, including the first one after ViewDidLoad.
            ViewModel.ViewDataReset ();
        }

        public override void ViewDidLayoutSubviews () {
            base.ViewDidLayoutSubviews ();
        }

        public override void ViewWillDisappear (bool animated) {
            base.ViewWillDisappear (animated);
            NSNotificationCenter.DefaultCenter.RemoveObserver (_foregroundObserver);
        }

        /// <summary>
        /// apparently the x screen jumps around when app goes into background and resumes
        /// </summary>
        private void HandleAppWillEnterForeground (NSNotification notification) {

            // when the app goes in the background, setBounds gets called
            // and may cause some iPad screens to jump horizontally:
            ResourceLoader.SetBounds ();
            // Phones only reset the bounds; other idioms also redo the table frame and reload it.
            if (UserInterfaceIdiomIsPhone) return;
            InitPadUI ();

            ShowItems ();
        }

        /// <summary>
        /// Same bounds swap as in GenAnnouncementVC, but the table takes the full width and sits 20
        /// points lower.
        /// </summary>
        private void InitPadUI () {
            var dispBounds = UIScreen.MainScreen.Bounds;
            var height = dispBounds.Size.Height;

            // bounds calculated without regard to device tilt, so need to swap them here.
            var isInPort = this.InterfaceOrientation.IsPortrait ();
            // Portrait bounds over 760 high and all landscape bounds swap width and height: 768 x
            // 1024 becomes 1024 x 768.
            if (height > 760.0 && isInPort) {
                dispBounds = new CoreGraphics.CGRect (dispBounds.X, dispBounds.Y, dispBounds.Height, dispBounds.Width);
                height = dispBounds.Size.Height;
            }
            if (!isInPort) {
                dispBounds = new CoreGraphics.CGRect (dispBounds.X, dispBounds.Y, dispBounds.Height, dispBounds.Width);
                height = dispBounds.Size.Height;
            }
            var width = dispBounds.Size.Width;
            var xPos = dispBounds.Location.X;
            var yPos = dispBounds.Location.Y;
            var topLayoutGuide = this.TopLayoutGuide;
            nfloat navBarHeight = this.NavigationController?.NavigationBar?.Frame.Height ?? 0;
            yPos = topLayoutGuide.Length + navBarHeight;
            height = height - topLayoutGuide.Length - navBarHeight;
            // With a 20-point guide and no bar, yPos is 20 and height 748, so the table sits at Y
            // 40, 1024 wide and 728 high.
            tv.Frame = new CoreGraphics.CGRect (xPos, yPos + 20, width, height - 20);

            tv.SetNeedsLayout ();
        }

        /// <summary>
        /// Reloads only when the first segment is selected and the selected tab has tag 1;
        /// InvokeOnMainThread keeps the UIKit work on the main thread whichever thread calls this.
        /// </summary>
        public void Refresh () {
            if (segment.SelectedSegment == 0 && tabMode.SelectedItem?.Tag == 1)
                this.InvokeOnMainThread (() => ShowItems ());
        }

        private void ShowItems () {
            // From iOS 10 on, asks the navigation controller holding the tab bar controller to
            // re-read status bar appearance.
            if (TinyIoCContainer.Current.Resolve<IUI_IosUtils> ().iOSVersionIsAtLeast (10))
                this.TabBarController.NavigationController.SetNeedsStatusBarAppearanceUpdate ();

            // Clears the title of whichever controller is on top of the navigation stack.
            NavigationController.VisibleViewController.Title = null;

            // one segment goes, once: while the control still holds a segment for every view mode
            if (segment.NumberOfSegments == Enum.GetValues (typeof (StudyViewModeTypes)).Length)
            switch ((int)(tabMode.Items[0]?.Tag ?? 0)) {
                // The first tab item's tag picks the segment removed: tag 1 removes index 0, 2
                // removes index 1, 3 removes index 2, and any other tag removes index 0. With a
                // first tab tagged 2, the second segment goes.
                case 1:
                    segment.RemoveSegmentAtIndex (0, false);
                    break;
                case 2:
                    segment.RemoveSegmentAtIndex (1, false);
                    break;
                case 3:
                    segment.RemoveSegmentAtIndex (2, false);
                    break;
                default:
                    segment.RemoveSegmentAtIndex (0, false);
                    break;
            }

            // Reloading makes the table source read Lessons again.
            tv.ReloadData ();
            tv.SetNeedsLayout ();
        }

        /// <summary>
        /// Disposes each outlet and nulls it, so a repeated call skips them.
        /// </summary>
        void ReleaseDesignerOutlets () {
            if (btnFavorites != null) {
                btnFavorites.Dispose ();
                btnFavorites = null;
            }

            if (btnNews != null) {
                btnNews.Dispose ();
                btnNews = null;
            }

            if (btnNotes != null) {
                btnNotes.Dispose ();
                btnNotes = null;
            }

            if (btnPopup != null) {
                btnPopup.Dispose ();
                btnPopup = null;
            }

            if (btnSearch != null) {
                btnSearch.Dispose ();
                btnSearch = null;
            }

            if (layPopup != null) {
                layPopup.Dispose ();
                layPopup = null;
            }

            if (lblTitle != null) {
                lblTitle.Dispose ();
                lblTitle = null;
            }

            if (segment != null) {
                segment.Dispose ();
                segment = null;
            }

            if (tabMode != null) {
                tabMode.Dispose ();
                tabMode = null;
            }

            if (tv != null) {
                tv.Dispose ();
                tv = null;
            }
        }

        void btnSearch_TouchUpInside (object sender, EventArgs e) {

            var vc = new SearchSlidesVC ();
            NavigationController.PushViewController (vc, true);
        }

        void btnNotes_TouchUpInside (object sender, EventArgs e) {
            var vc = new SlideNotesVC ();
            NavigationController.PushViewController (vc, true);
        }

        /// <summary>
        /// The tab item's tag is cast straight to StudySortModeTypes, so tags must match the enum
        /// values.
        /// </summary>
        void tabMode_ItemSelected (object sender, UITabBarItemEventArgs e) {
            var item = e.Item;
            var mode = (StudySortModeTypes)(int)item.Tag;
            // EBooks mode turns course swiping off; any other mode turns it back on.
            if (mode == StudySortModeTypes.StudySortModeEBooks) {
                Course.CURRENT.DisableCourseSwipe = true;
            } else {
                Course.CURRENT.DisableCourseSwipe = false;
            }

            // Compared before _sortMode is updated; swapping these two steps would mean a mode
            // change never triggers ShowItems.
            if (mode != _sortMode)
                ShowItems ();
            _sortMode = mode;
            // Resets view data on every tab selection, even when the mode is unchanged.
            ViewModel.ViewDataReset ();
        }

        void btnFavorites_TouchUpInside (object sender, EventArgs e) {
            var vc = new FlaggedSlidesVC ();
            NavigationController.PushViewController (vc, true);
        }

        void btnNews_TouchUpInside (object sender, EventArgs e) {
            // Announcements live at a fixed path under the application directory.
            var path = System.IO.Path.Combine (ResourceLoader.getApplicationDirectory (), "Courses/ANNOUNCEMENTS-HTM/ANNOUNCEMENTS-HTMS/announcements.htm");
            var vc = new GenAnnouncementVC (path);
            // Presented modally rather than pushed, so GenAnnouncementVC closes itself with
            // DismissViewController.
            NavigationController.PresentViewController (vc, true, null);
        }

        void btnPopup_TouchUpInside (object sender, EventArgs e) {
            // Toggles the panel; ViewWillAppear hides it again on each appearance.
            layPopup.Hidden = !layPopup.Hidden;
        }

        /// <summary>
        /// Table source that feeds the lesson table from the owning controller's lists; it keeps no
        /// data of its own, so a reload shows whatever the controller holds at that moment.
        /// </summary>
        private class StudyTableSource : UITableViewSource {

            /// <summary>
            /// Must match the reuse identifier given to LessonCellView for DequeueReusableCell to
            /// return it.
            /// </summary>
            protected string cellIdentifier = "LessonCellView"; // UITableViewCell identifier in the designer
            protected StudyVC vc;
            public StudyTableSource (StudyVC c) {
                vc = c;
            }

            /// <summary>
            /// Zero rows while Lessons is null.
            /// </summary>
            public override nint RowsInSection (UITableView tableview, nint section) {
                return vc.Lessons?.Count ?? 0;
            }

            public override UITableViewCell GetCell (UITableView tableView, Foundation.NSIndexPath indexPath) {
                // Returns the dequeued cell unfilled; its content is set in WillDisplay.
                return tableView.DequeueReusableCell (cellIdentifier, indexPath);
            }

            /// <summary>
            /// The cast requires every dequeued cell to be a LessonCellView; setting Lesson fills
            /// it just before it appears.
            /// </summary>
            public override void WillDisplay (UITableView tableView, UITableViewCell cell, Foundation.NSIndexPath indexPath) {
                ((LessonCellView)cell).Lesson = vc.Lessons[indexPath.Row];
            }

            #region ISelectable Implementation

            /// <summary>
            /// Bullets opens the lesson's units, found by its Id in Units, where a missing Id
            /// throws KeyNotFoundException; Flashcards opens all its questions from index 0;
            /// Reference opens its own references followed by its child references, also from index
            /// 0. Any other mode does nothing.
            /// </summary>
            public override void RowSelected (UITableView tableView, Foundation.NSIndexPath indexPath) {
                var lesson = vc.Lessons[indexPath.Row];
                switch (vc.ViewMode) {
                    case StudyViewModeTypes.Bullets:
                        vc.NavigationController.PushViewController (new LessonUnitsVC (lesson, vc.Units[lesson.Id]), true);
                        break;
                    case StudyViewModeTypes.Flashcards:
                        vc.NavigationController.PushViewController (new FlashcardVC (lesson.AllQuestions, vc, 0), true);
                        break;
                    case StudyViewModeTypes.Reference:
                        var references = lesson.References.Concat (lesson.ChildReferences).ToList ();
                        vc.NavigationController.PushViewController (new ReferenceSlideVC (references, vc, 0), true);
                        break;
                }
            }

            #endregion iSelectable Implementation
        }
    }
}
