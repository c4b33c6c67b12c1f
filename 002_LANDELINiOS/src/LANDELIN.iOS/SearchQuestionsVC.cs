/*
 * Searches the selected course's questions by the text typed into a search bar, lists the matches
 * in a table and opens a chosen one through the app's hyperlink navigator. Questions runs the
 * course search again on every access with the bar's current text, so the table source and row
 * selection always see results for what is typed at that moment. Refresh reloads the table and
 * sets the localised captions. It runs on each appearance and on each row tap, and a text-change
 * handler wired on load responds to typing. ColorSearchBar walks the search bar's subview tree on
 * each appearance to recolour its parts.
 */
using Foundation;
using System;
using UIKit;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core.Enums;
using CourseEngine.Core.Helpers;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{
    [Register("SearchQuestionsVC")]
    public partial class SearchQuestionsVC : UIViewController, IRefresh
    {
        List<QuestionV2> _questions;
        NSObject _foregroundObserver;

        public List<QuestionV2> Questions
        {
            get
            {
                string searchTerm = barSearch.Text;

                // An empty bar or no selected course gives null instead of an empty list.
                if (AppSettings.SelectedCourse == null || string.IsNullOrEmpty(searchTerm))
                {
                    return null;
                }

                // Each read repeats the search, so code that reads Questions several times also
                // runs the search several times.
                return AppSettings.SelectedCourse.Search(searchTerm);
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
            btnBack.UserInteractionEnabled = (true);
            btnBack.TouchUpInside += new EventHandler(HandleBackTouched);
            barSearch.TextChanged += HandleSearchTextChanged;




            tv.Source = new SlideSearchTableSource(this);
        }


        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            // Applied before every appearance, so the colours are set again even if the bar's
            // subviews have changed.
            ColorSearchBar(barSearch);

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

            if (IsMovingFromParentViewController || IsBeingDismissed)
                NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
        }

        public void Refresh()
        {
            lblBack.Text = StringsHelper.Translate("NAVBAR_TITLE_SR", "NAVBAR_TITLE_SR");
            btnBack.SetTitle(StringsHelper.Translate("Slidemenu_cmd_Back", "Slidemenu_cmd_Back"), UIControlState.Normal);
            tv.ReloadData();
        }

        private void ColorSearchBar(UIView v)
        {
            // Cases are tried in order, so a text field or button gets styled but its own subviews
            // are never visited; only other views with children are recursed into.
            switch (v)
            {
                case UITextField _:
                    {
                        // A text field with Tag 0 gets the theme background, and a text field with
                        // any other tag is made transparent.
                        if (v.Tag == 0)
                            ThemeHelper.ApplyBackgroundColor(v);
                        else
                            v.BackgroundColor = (UIColor.Clear);
                        break;
                    }
                case UIButton _:
                    {
                        var blue = UIColor.FromRGB(0, 155, 255);
                        var button = (UIButton)v;
                        button.SetTitleColor(blue, UIControlState.Normal);
                        break;
                    }
                // Views with no subviews match no case, which ends the recursion without changing
                // them.
                case UIView _ when v.Subviews != null && v.Subviews.Length != 0:
                    {
                        foreach (UIView i in v.Subviews)
                        {
                            ColorSearchBar(i);
                        }

                        break;
                    }
            }
        }

        private void HandleAppWillEnterForeground(NSNotification notification)
        {
        }

        private void InitPadUI()
        {
        }

        private partial class SlideSearchTableSource : UITableViewSource
        {
            protected string cellIdentifier;
            protected SearchQuestionsVC vc;

            public SlideSearchTableSource(SearchQuestionsVC c)
            {
                cellIdentifier = "SlideSearchTableCell";
                vc = c;
            }

            public override void WillDisplay(UITableView tableView, UITableViewCell cell, Foundation.NSIndexPath indexPath)
            {
                cell.SelectionStyle = UITableViewCellSelectionStyle.None;
            }

            public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                // Refresh reloads the table before the row index is checked against a freshly
                // computed result list.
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
        private UISearchBar barSearch { get; set; }

        [Outlet]
        private UIButton btnBack { get; set; }

        [Outlet]
        private UILabel lblBack { get; set; }

        [Outlet]
        private UILabel lblTitle { get; set; }

        [Outlet]
        private UITableView tv { get; set; }
    }
}
