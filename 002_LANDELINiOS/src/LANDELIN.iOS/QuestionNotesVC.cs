/*
 * Lists noted questions in a table and opens flashcards at the tapped row. The constructor copies
 * CourseManager.Current.Questions into _questions, while the table source counts and fills its
 * rows from the controller's Noted list and passes the tapped row index to OpenFlashcards. Refresh
 * only reloads the table on the main thread; it does not read the questions again.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Foundation;
using UIKit;
using LANDELIN.PhoneAndroid;
using CourseEngine.Core.Managers;
using CourseEngine.Core.Models;
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using TinyMessenger;
using CourseEngine.Core.Messages;

namespace LANDELIN.iOS
{
	[Register ("QuestionNotesVC")]
	public partial class QuestionNotesVC : UIViewController, IRefresh
	{
		List<QuestionV2> _questions;
		/// <summary>
		/// Kept so ViewWillDisappear can remove the observer added in ViewDidLoad.
		/// </summary>
		NSObject _foregroundObserver;

		public List<QuestionV2> Questions {	get { return _questions; } }
		public static int FooterHeight { get { return (UserInterfaceIdiomIsPhone ? 78 : 100); } }
		static bool UserInterfaceIdiomIsPhone { get { return (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone); } }

		public QuestionNotesVC () : base ("QuestionNotesVC", null)
		{
			// Get questions
			_questions = CourseManager.Current.Questions;
		}

		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}

		#region View lifecycle

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			
			// Register to become active
			_foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);

			// Perform initial setup
			ViewMaster.StyleViewController (this);
			btnBack.TouchUpInside += (sender, e) => NavigationController.PopViewController (true);
			tv.Source = new SlideNotesTableSource (this);
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

		}

		public override void ViewDidLayoutSubviews()
		{
		}

		public override void ViewWillDisappear (bool animated)
		{
			base.ViewWillDisappear (animated);
			// The observer is removed only when this controller is popped or dismissed, not when
			// another view covers it.
			if (IsMovingFromParentViewController || IsBeingDismissed)
				NSNotificationCenter.DefaultCenter.RemoveObserver (_foregroundObserver);
		}
		#endregion

		void HandleAppWillEnterForeground(Foundation.NSNotification notification)
		{
		}

		void InitPadUI()
		{
		}

		class SlideNotesTableSource : UITableViewSource
		{
			protected string cellIdentifier;
			protected QuestionNotesVC vc;

			public SlideNotesTableSource (QuestionNotesVC c) {  vc = c; }

			public override nint RowsInSection (UITableView tableview, nint section)
			{
				// The count comes from Noted, not _questions, so GetCell and RowSelected must
				// index that same list.
				return vc.Noted.Count;
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				QuestionV2 question = vc.Noted [indexPath.Row];
				// Each call builds a new cell through QuestionCell.Create instead of dequeuing
				// one, passing the question and its Note.
				return QuestionCell.Create ("SlideNotesTableCell", question, question.Note);
			}

			public override void WillDisplay (UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
			{
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// The row index is a position in Noted, matching the question that GetCell shows
				// in that row.
				vc.OpenFlashcards (indexPath.Row);
			}
		}

		public void Refresh()
		{
			// Must occur on UI thread
			BeginInvokeOnMainThread(() => {
				// Reload only once ViewDidLoad has set the table source.
				if (this.tv.Source != null)
				{
					this.tv.ReloadData();
				}
			});
		}

		[Outlet]
		UIKit.UIButton btnBack { get; set; }

		[Outlet]
		UIKit.UILabel lblBack { get; set; }

		[Outlet]
		UIKit.UILabel lblTitle { get; set; }

		[Outlet]
		UIKit.UITableView tv { get; set; }

		/// <summary>
		/// Disposes each outlet and sets it to null, so a second call skips the ones already
		/// released.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (btnBack != null) {
				btnBack.Dispose ();
				btnBack = null;
			}

			if (lblBack != null) {
				lblBack.Dispose ();
				lblBack = null;
			}

			if (lblTitle != null) {
				lblTitle.Dispose ();
				lblTitle = null;
			}

			if (tv != null) {
				tv.Dispose ();
				tv = null;
			}
		}
	}
}
