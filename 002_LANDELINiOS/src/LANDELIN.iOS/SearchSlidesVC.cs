/*
 * Search screen that lists matching slides in a table. ViewDidLoad attaches a table source,
 * registers the result cell nib, wires the back button and search bar, and recolours the search
 * bar's text fields. Typed text goes to Search.ShowKeywords. On each appearance the table reloads
 * and the current bar text is searched again. The table source reads its row count and cells from
 * Results. Selecting a row stores its index, closes this screen and then runs the cell's OnClick.
 */
using System;
using System.Collections.Generic;
using CourseEngine.Core.Helpers;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;

namespace LANDELIN.iOS
{
    [Register("SearchSlidesVC")]
    public partial class SearchSlidesVC : UIViewController, IRefresh
    {
		/// <summary>
		/// Lazily filled caches. Slides copies the course list into a new list, while References
		/// and Questions hold the course's own list objects.
		/// </summary>
		private List<SlideV2> _slides;
		private List<ReferenceV2> _refs;
		private List<QuestionV2> _questions;
		/// <summary>
		/// Token from AddObserver, removed in ViewWillDisappear; the handler it registers is empty.
		/// </summary>
		private NSObject _foregroundObserver;
		public List<SlideV2> Slides
		{
			get
			{
				if (_slides == null)
					_slides = new List<SlideV2>(Repo.Main.Course.Slides);
				return _slides;
			}
		}
		public List<ReferenceV2> References
		{
			get
			{
				if (_refs == null)
					_refs = Repo.Main.Course.References;
				return _refs;
			}
		}
		public List<QuestionV2> Questions
		{
			get
			{
				if (_questions == null)
					_questions = Repo.Main.Course.Questions;
				return _questions;
			}
		}
		public static int FooterHeight { get; private set; }
		private static bool UserInterfaceIdiomIsPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;

		public SearchSlidesVC() : base ("SearchSlidesVC", null)
		{
		}

		public override void DidReceiveMemoryWarning()
		{
			base.DidReceiveMemoryWarning();
		}
   
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver((NSString)"HandleAppWillEnterForeground", HandleAppWillEnterForeground);

            tv.Source = new SlideSearchTableSource(this);
            // The reuse identifier must match cellIdentifier in SlideSearchTableSource, or
            // dequeuing fails.
            tv.RegisterNibForCellReuse(SlideSearchCell.SearchNib, "cell_id1");
            btnBack.TouchUpInside += btnBack_TouchUpInside;
            barSearch.CancelButtonClicked += barSearch_CancelButtonClicked;
            barSearch.TextChanged += barSearch_TextChanged;

            ColorSearchBar(barSearch);
            InitPadUI();
        }
        
		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

            AppState.CurrentUser.LastActivity = DateTime.UtcNow;
            Repo.Main.AddOrUpdate(AppState.CurrentUser);
            // The table reloads first, then the bar's current text is searched again, so a query
            // typed before the screen was covered is applied again.
            Refresh();
            Search.ShowKeywords(barSearch.Text);
        }

		public override void ViewDidLayoutSubviews()
		{
			base.ViewDidLayoutSubviews();
		}

		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);
			if (IsMovingFromParentViewController || IsBeingDismissed)
				NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
		}

		#region "IRefresh"
		public void Refresh()
		{
            tv.ReloadData();
        }
		#endregion

        /// <summary>
        /// Walks the subview tree depth first and recolours every UITextField at any depth, going
        /// down only into views that have children.
        /// </summary>
        private void ColorSearchBar(UIView v)
		{
            foreach (var subview in v.Subviews)
            {
                if (subview is UITextField field)
                {
                    field.BackgroundColor = AppStyles.Colors.TextColorWhite;
                    field.TextColor = AppStyles.Colors.SlateAction;
                }
                if (subview.Subviews.Length > 0)
                    ColorSearchBar(subview);
            }

        }


		void HandleAppWillEnterForeground(NSNotification notification)
		{
		}

		void InitPadUI()
		{
            FooterHeight = 65;
		}

        /// <summary>
        /// The outlets are released before dismissing, so this controller must not be shown again
        /// afterwards.
        /// </summary>
        void btnBack_TouchUpInside(object sender, EventArgs e)
        {
            ReleaseDesignerOutlets();
            this.Dismiss(true);
        }

        void barSearch_TextChanged(object sender, UISearchBarTextChangedEventArgs e)
        {
            Search.ShowKeywords(e.SearchText);
        }

        /// <summary>
        /// Cancel only dismisses the keyboard; the search text and results stay.
        /// </summary>
        void barSearch_CancelButtonClicked(object sender, EventArgs e)
        {
            barSearch.ResignFirstResponder();
        }

		[Outlet]
		UISearchBar barSearch { get; set; }

		[Outlet]
		UIButton btnBack { get; set; }

		[Outlet]
		UILabel lblBack { get; set; }

		[Outlet]
		UILabel lblTitle { get; set; }

		[Outlet]
		UITableView tv { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (barSearch != null)
			{
				barSearch.Dispose();
				barSearch = null;
			}

			if (btnBack != null)
			{
				btnBack.Dispose();
				btnBack = null;
			}

			if (lblBack != null)
			{
				lblBack.Dispose();
				lblBack = null;
			}

			if (lblTitle != null)
			{
				lblTitle.Dispose();
				lblTitle = null;
			}

			if (tv != null)
			{
				tv.Dispose();
				tv = null;
			}
		}
	}

	public partial class SearchSlidesVC
	{
		/// <summary>
		/// Table source that holds its controller and reads the result list on every call, so
		/// ReloadData must follow any change to Results.
		/// </summary>
		private class SlideSearchTableSource : UITableViewSource
		{
			protected string cellIdentifier;
			protected SearchSlidesVC vc;
			public SlideSearchTableSource(SearchSlidesVC c)
			{
				vc = c;
				cellIdentifier = "cell_id1";
			}

			public override nint RowsInSection(UITableView tableview, nint section)
			{
				return vc.Results.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				// The cast relies on the nib registered under "cell_id1" producing
				// SlideSearchCell.
				var cell = (SlideSearchCell)tableView.DequeueReusableCell(cellIdentifier, indexPath);
				cell.Show(vc.Results, indexPath.Row, vc.NavigationController, StudyVC.Instance);
				return cell;
			}

			public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
			{
			}

			// RowSelected
			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
                // The row index is stored before the type check, so it is set even when no action
                // follows.
                vc.AppState.CurrentSlideIndex = indexPath.Row;

                // CellAt yields null for a row with no visible cell. In that case, or for any
                // other cell type, the method returns without closing the screen.
                if (tableView.CellAt(indexPath) is SlideSearchCell item)
                {
				    // open new page based on item selection
				    vc.ReleaseDesignerOutlets();
                    // The screen is dismissed and its outlets released before OnClick runs, and
                    // OnClick is not awaited.
                    vc.Dismiss(true);
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
                    item.OnClick();
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
                }
                else return;
			}
		}
	}
}
