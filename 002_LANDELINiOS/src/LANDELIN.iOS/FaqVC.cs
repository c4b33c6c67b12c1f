/*
 * Provides two list screens and their cells. The FAQ screen lists the course's questions and shows
 * the chosen answer in a popup. The news screen lists news items in reverse of their stored order
 * and opens each item's Url. Each controller's ViewDidLoad registers a cell nib under the cell's
 * Key, then attaches a private UITableViewSource that holds a back-reference to the controller.
 * That source dequeues cells by the key, stripes the rows, and calls back into the controller when
 * a row is selected.
 */
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using UIKit;

namespace LANDELIN.iOS
{
    [Register ("FaqVC")]
    public partial class FaqVC : UIViewController
    {
        #region Private Fields 

        [Outlet]
        private UIButton btnDismiss { get; set; }

        [Outlet]
        private UIButton btnPopup { get; set; }

        [Outlet]
        private UIView layDetails { get; set; }

        [Outlet]
        private UIView layDetailsHolder { get; set; }

        [Outlet]
        private UIView layPopup { get; set; }

        [Outlet]
        private UILabel lblQuestion { get; set; }

        [Outlet]
        private UILabel lblTitle { get; set; }

        [Outlet]
        private UITableView tv { get; set; }

        [Outlet]
        private UITextView txvAnswer { get; set; }

        #endregion
        #region Private Class

        // Embedded Class
        private class FaqTableSource : UITableViewSource
        {
            protected string cellIdentifier;

            /// <summary>
            /// Parallel lists filled once at construction, where index i in each list belongs to
            /// the same FAQ. Later changes to Course.Faqs are not seen by this source.
            /// </summary>
            List<string> questions = new List<string>(), explanations = new List<string>();
            FaqVC vc;

            public FaqTableSource(FaqVC c)
            {
                vc = c;

                // Course and its Faqs must be non-null when ViewDidLoad builds this source; an
                // empty Faqs gives a table with no rows.
                foreach (var item in vc.Course.Faqs)
                {
                    questions.Add(item.Question);
                    explanations.Add(item.Explanation);
                }
            }

            public override nint RowsInSection(UITableView tableview, nint section)
            {
                return questions.Count;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                // The cast depends on FaqCell.Nib being registered under FaqCell.Key in
                // ViewDidLoad; this dequeue overload returns a cell for any registered identifier.
                var cell = (FaqCell)tableView.DequeueReusableCell(FaqCell.Key, indexPath);
                cell.TitleLabel.Text = questions[indexPath.Row];
                return cell;
            }

            public override void WillDisplay(UITableView tableView, UITableViewCell cell, Foundation.NSIndexPath indexPath)
            {
                // Every row uses the same grey (white 0.8), with alpha 0.3 on even rows and 0.5 on
                // odd rows, so rows 0, 1 and 2 get 0.3, 0.5 and 0.3.
                cell.BackgroundColor = UIColor.FromWhiteAlpha((nfloat)0.8, (nfloat)(indexPath.Row % 2 == 0 ? 0.3 : 0.5));
            }

            public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                vc.ShowFaq(questions[indexPath.Row], explanations[indexPath.Row]);
            }
        }

        #endregion
        #region Private Methods 

        /// <summary>
        /// Both buttons call HideFaq, so tapping either one closes the popup.
        /// </summary>
        private void btnDismiss_TouchUpInside(object sender, EventArgs e)
        {
            HideFaq();
        }

        private void btnPopup_TouchUpInside(object sender, EventArgs e)
        {
            HideFaq();
        }

        private void HideFaq()
        {
            layPopup.Hidden = true;
        }

        private void ReleaseDesignerOutlets()
        {
        }

        #endregion
        #region Public Methods

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        /// <summary>
        /// Called by the table source when a row is selected. The answer must be non-null because
        /// Replace is called on it; each literal backslash-n pair in the stored text becomes a real
        /// line break before the popup is made visible.
        /// </summary>
        public void ShowFaq(string question, string answer)
        {
            lblQuestion.Text = question;
            txvAnswer.Text = answer.Replace("\\n", "\n");
            layPopup.Hidden = false;
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();
            // Runs on every layout pass, so the dismiss button keeps covering the full view bounds
            // after rotation or size changes.
            btnDismiss.Frame = View.Bounds;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            lblTitle.Text = Course.Title + ": Frequently Asked Questions";

            // The popup starts hidden until a row is selected.
            HideFaq();
            // The table starts just below the navigation bar and status bar, overlapping them by
            // one point. On a phone its height is a third of the view height plus 32, and on other
            // idioms half plus 32, so a 600-point view gives 232 or 332. NavigationController must
            // be non-null here.
            if (UserInterfaceIdiomIsPhone)
            {
                tv.Frame = new CoreGraphics.CGRect(0.0, NavigationController.NavigationBar.Frame.Height +
                                                        StatusBarHeight - 1, View.Frame.Width, View.Frame.Height / 3.0 + 32.0);
            }
            else
            {
                tv.Frame = new CoreGraphics.CGRect(0.0, NavigationController.NavigationBar.Frame.Height +
                                                        StatusBarHeight - 1, View.Frame.Width, View.Frame.Height / 2.0 + 32.0);
            }

            btnDismiss.TouchUpInside += btnDismiss_TouchUpInside;
            btnPopup.TouchUpInside += btnPopup_TouchUpInside;
            // Registering the nib under FaqCell.Key is what lets GetCell dequeue a cell and cast
            // it to FaqCell.
            tv.RegisterNibForCellReuse(FaqCell.Nib, FaqCell.Key);
            tv.Source = new FaqTableSource(this);

            // With an estimated height and AutomaticDimension, each row's height comes from its
            // cell's Auto Layout constraints, so a long question can get a taller row.
            tv.EstimatedRowHeight = 100;
            tv.RowHeight = UITableView.AutomaticDimension;
            tv.LayoutIfNeeded();
        }
        #endregion
        #region Properties

        public static int FooterHeight
        {
            get { return 40; }
        }
        /// <summary>
        /// Read from the current device on every access.
        /// </summary>
        private static bool UserInterfaceIdiomIsPhone
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        #endregion
    }
    /// <summary>
    /// Cell loaded from a nib with one title label, built the same way as AudioCell and NewsCell.
    /// </summary>
    [Register ("FaqCell")]
    public class FaqCell : UITableViewCell
    {
        public static readonly UINib Nib;
        public static readonly NSString Key = new NSString("FaqCell");
        // note: don't change this identifier, it has to match Interface Builder.

        [Outlet]
        private UILabel lblTitle { get; set; }

        static FaqCell()
        {
            Nib = UINib.FromName("FaqCell", NSBundle.MainBundle);
        }
        public FaqCell() : base ()
        {
        }

        public FaqCell(IntPtr handle) : base (handle)
        {
        }

        public UILabel TitleLabel
        {
            get { return lblTitle; }
        }
        private void Initialize()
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

    #region NewsVC

    [Register ("NewsVC")]
    public class NewsVC : UIViewController
    {
        [Outlet]
        UIButton btnPopup { get; set; }

        [Outlet]
        UIView layPopup { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UITableView tv { get; set; }

        /// <summary>
        /// Builds a new list on every access by copying RootVC.Instance.News in reverse order, so
        /// stored [A, B, C] gives [C, B, A]; a null list gives an empty result. The table source
        /// reads this property for the row count, for each cell and on each selection, so every
        /// read copies the list again and sees its current contents.
        /// </summary>
        public List<NewsItem> News
        {
            get
            {
                var lstNewsItems = new List<NewsItem>();
                var news = RootVC.Instance.News;
                if (news != null)
                {
                    int i = news.Count - 1;
                    while (i >= 0)
                    {
                        lstNewsItems.Add(news[i]);
                        i--; // Back to front for sorting
                    }
                }
                return lstNewsItems;
            }
        }

        public static int FooterHeight
        {
            get { return 40; }
        }

        private static bool UserInterfaceIdiomIsPhone
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        // Embedded Class
        private class NewsTableSource : UITableViewSource
        {
            protected string cellIdentifier;
            NewsVC vc;
            public NewsTableSource(NewsVC c)
            {
                vc = c;
            }

            /// <summary>
            /// The count comes from the live News property, so a reload picks up changes in
            /// RootVC.Instance.News.
            /// </summary>
            public override nint RowsInSection(UITableView tableview, nint section)
            {
                return vc.News.Count;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                var cell = (NewsCell)tableView.DequeueReusableCell(NewsCell.Key, indexPath);
                cell.TitleLabel.Text = vc.News[indexPath.Row].Title;
                return cell;
            }

            public override void WillDisplay(UITableView tableView, UITableViewCell cell, Foundation.NSIndexPath indexPath)
            {
                cell.BackgroundColor = UIColor.FromWhiteAlpha((nfloat)0.8, (nfloat)(indexPath.Row % 2 == 0 ? 0.3 : 0.5));
            }

            public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                // Deselects the row at once without animation, so it does not stay highlighted.
                tableView.DeselectRow(indexPath, false);
                var item = vc.News[indexPath.Row];
                // A Url starting with "http", which also covers https, is handed to the system to
                // open outside the app. Any other non-empty Url is shown inside the app in a
                // WebViewVC titled with the item's title. A null or empty Url does nothing.
                if (item.Url?.StartsWith("http") == true)
                    UIApplication.SharedApplication.OpenUrl(new NSUrl(item.Url));
                else if (!string.IsNullOrEmpty(item.Url))
                    vc.PresentViewController(new WebViewVC(item.Url, item.Title), true, null);
            }
        }

        #region NewsVC

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            btnPopup.TouchUpInside += btnPopup_TouchUpInside;
            // The nib is registered under NewsCell.Key before the source is attached, which
            // matches the dequeue and cast in GetCell.
            tv.RegisterNibForCellReuse(NewsCell.Nib, NewsCell.Key);
            tv.Source = new NewsTableSource(this);
        }

        #region Private Methods 

        private void btnPopup_TouchUpInside(object sender, EventArgs e)
        {
            // Only hides layPopup; nothing in this class makes it visible again.
            layPopup.Hidden = true;
        }

        private void HideFaq()
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }

        #endregion
        #endregion
    }

    [Register ("NewsCell")]
    public class NewsCell : UITableViewCell
    {
        public static readonly UINib Nib;
        public static readonly NSString Key = new NSString("NewsCell");
        // note: don't change this identifier, it has to match Interface Builder.

        [Outlet]
        private UILabel lblTitle { get; set; }

        static NewsCell()
        {
            Nib = UINib.FromName("NewsCell", NSBundle.MainBundle);
        }
        public NewsCell() : base ()
        {
        }

        public NewsCell(IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Exposes the private outlet so NewsTableSource can set the news item's title.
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
    #endregion
}
