/*
 * Lists slides that have notes in a table of NoteCell rows, each showing its note as HTML in an
 * embedded web view. ViewDidLoad attaches the table source, registers the cell nib, wires the back
 * button and adjusts the title for phones. The table reloads both when the screen appears and when
 * the foreground notification arrives. Selecting a row performs the "segSlideView" segue.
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
    [Register("SlideNotesVC")]
    public partial class SlideNotesVC : UIViewController, IRefresh
    {
		/// <summary>
		/// Lazy caches that hold the course's own lists rather than copies.
		/// </summary>
		private List<SlideV2> _slides;
		private List<ReferenceV2> _refs;
		private List<QuestionV2> _questions;
		private NSObject _foregroundObserver;
		public List<SlideV2> Slides
		{
			get
			{
				if (_slides == null)
					_slides = Repo.Main.Course.Slides;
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

		public SlideNotesVC() : base ("SlideNotesVC", null)
		{
		}

		public override void DidReceiveMemoryWarning()
		{
			base.DidReceiveMemoryWarning();
		}
   
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

            // The registered handler reloads the table; ViewWillDisappear removes it.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver((NSString)"HandleAppWillEnterForeground", HandleAppWillEnterForeground);

            tv.Source = new SlideNotesTableSource(this);
            // Must match cellIdentifier in SlideNotesTableSource so the dequeued cell can be cast
            // to NoteCell.
            tv.RegisterNibForCellReuse(NoteCell.Nib, "cell_id1");
            btnBack.TouchUpInside += btnBack_TouchUpInside;

            InitPadUI();
        }
        
		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

            AppState.CurrentUser.LastActivity = DateTime.UtcNow;
            Repo.Main.AddOrUpdate(AppState.CurrentUser);
            Refresh();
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

        void HandleAppWillEnterForeground(NSNotification notification)
		{
            Refresh();
        }

        void InitPadUI()
		{
            FooterHeight = 65;
            // On phones the title grows by 4 points, for example from 17 to 21. Each call adds to
            // the current size, and only ViewDidLoad calls this.
            if (UserInterfaceIdiomIsPhone)
            {
                lblTitle.Font = lblTitle.Font.WithSize(lblTitle.Font.PointSize + 4);
            }
        }

		#region "IRefresh"
		public void Refresh()
		{
            tv.ReloadData();
        }
		#endregion

        void btnBack_TouchUpInside(object sender, EventArgs e)
        {
            ReleaseDesignerOutlets();
            this.Dismiss(true);
        }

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

	public partial class SlideNotesVC
	{
		/// <summary>
		/// Table source whose row count and cell data come from NoteSlides, while the HTML comes
		/// from the note repository by row index.
		/// </summary>
		private class SlideNotesTableSource : UITableViewSource
		{
			protected string cellIdentifier;
			protected SlideNotesVC vc;
			public SlideNotesTableSource(SlideNotesVC c)
			{
				vc = c;
				cellIdentifier = "cell_id1";
			}

			public override nint RowsInSection(UITableView tableview, nint section)
			{
				return vc.NoteSlides.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				var cell = (NoteCell)tableView.DequeueReusableCell(cellIdentifier, indexPath);
				// The cell receives the NoteSlides element at the same row index that
				// RowsInSection counts.
				cell.Show(vc.NoteSlides[indexPath.Row]);
				return cell;
			}

			public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
			{
				if (cell is NoteCell c)
				{
					// The note is fetched by row position from the note repository, separately
					// from NoteSlides, so the two must be in the same order for a row to show its
					// own note.
					var entry = vc.Repo.Note.GetItemAt(indexPath.Row);
					c.ReadView.ScrollView.Bounces = false;
					// "&nbsp;" is removed first, then any bare "&nbsp". For example,
					// "a&nbsp;b&nbspc" becomes "abc". Bounce is turned off so the embedded web
					// view doesn't scroll apart from the table.
					c.ReadView.LoadHtmlString(Appearance.NotePage(entry.Note.Replace("&nbsp;", "").Replace("&nbsp", "")), null);
				}
			}

			// RowSelected
			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
                // The segue is performed with a null sender, so the selected row is not passed
                // along with it.
                vc.PerformSegue("segSlideView", null);
            }
		}
    }
}
