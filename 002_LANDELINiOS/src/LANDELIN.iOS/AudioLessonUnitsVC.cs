/*
 * Shows one lesson's units in a table and plays a unit's audio when its row is tapped. The
 * constructor stores the lesson and its units. ViewDidLoad registers the unit cell nib and
 * installs LessonUnitsTableSource, which reads the controller's _units for row counts and cells.
 * Refresh re-reads the lesson and its unit group from CourseManager, then reloads the table on the
 * main thread.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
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
	[Register ("AudioLessonUnitsVC")]
	public class AudioLessonUnitsVC : UIViewController, IRefresh
	{
		LearnBlockV2 _lesson;
		List<LearnBlockV2> _units;
		/// <summary>
		/// Token returned by AddObserver, kept so ViewWillDisappear can remove this same observer.
		/// </summary>
		NSObject _foregroundObserver;

		public LearnBlockV2 Lesson { get { return _lesson; } }
		public List<LearnBlockV2> Units {	get { return _units; } }
		/// <summary>
		/// Space left under the table: 78 points on phones and 100 on any other device.
		/// </summary>
		public static int FooterHeight { get { return (UserInterfaceIdiomIsPhone ? 78 : 100); } }
		static bool UserInterfaceIdiomIsPhone { get		{ return (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone); } }

		public AudioLessonUnitsVC (LearnBlockV2 lesson, List<LearnBlockV2> units) : base ("AudioLessonUnitsVC", null)
		{
			// Setup lesson and units
			_lesson = lesson;
			_units = units;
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

			// Title, back and the lesson's units
			this.lblTitle.Text = _lesson.Name;
			this.lblBack.Text = "Audio";
			this.btnBack.TouchUpInside += (sender, e) => NavigationController.PopViewController (true);
			// The nib must be registered under this key before any dequeue, since GetCell casts
			// the dequeued cell to AudioUnitCellView.
			this.tv.RegisterNibForCellReuse (AudioUnitCellView.Nib, AudioUnitCellView.Key);
			this.tv.Source = new LessonUnitsTableSource (this);
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			this.tv.ReloadData ();
		}

		public override void ViewDidLayoutSubviews()
		{
			// Runs on every layout pass and on any device, resizing the table to fit the screen.
			InitPadUI ();
		}

		public override void ViewWillDisappear (bool animated)
		{
			base.ViewWillDisappear (animated);
			// True only when this controller itself is leaving; pushing another controller on top
			// keeps the observer.
			if (IsMovingFromParentViewController || IsBeingDismissed)
				NSNotificationCenter.DefaultCenter.RemoveObserver (_foregroundObserver);
		}
		#endregion

		void HandleAppWillEnterForeground(Foundation.NSNotification notification)
		{
		}

		void InitPadUI()
		{
			// Get focus frame and frame
			CGRect frameFocus = UIScreen.MainScreen.Bounds;
			CGRect frameCur = this.tv.Frame;
			
			// Replace height
			frameCur.Height = frameFocus.Height - frameCur.Y - FooterHeight;
			
			// set the new frame and starting cell position
			this.tv.Frame = frameCur;
		}

		class LessonUnitsTableSource : UITableViewSource
		{
			protected string cellIdentifier;
			protected AudioLessonUnitsVC vc;

			public LessonUnitsTableSource (AudioLessonUnitsVC c) {  vc = c; }

			public override nint RowsInSection (UITableView tableview, nint section)
			{
				return vc._units.Count;
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				var cell = (AudioUnitCellView)tableView.DequeueReusableCell (AudioUnitCellView.Key, indexPath);
				cell.Unit = vc._units[indexPath.Row];
				return cell;
			}

			public override void WillDisplay (UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
			{
				cell.SelectionStyle = UITableViewCellSelectionStyle.Default;
				cell.BackgroundView = null;
				cell.SelectedBackgroundView = null;
				cell.BackgroundColor = UIColor.Clear;
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// Deselect row
				tableView.DeselectRow(indexPath, false);

				// Start audio, push if autoadvance is off
				LANDELIN.iOS.AppDelegate.Instance.PlayAudio(vc._units[indexPath.Row], !AppSettings.Instance.AutoAdvance);

			}
		}

		public void Refresh()
		{
			// The lesson is looked up again by GUID first, because the next line matches unit
			// groups against the refreshed _lesson.
			_lesson = CourseManager.Current.Current.FilteredUnits.FirstOrDefault (l => l.GUID == _lesson.GUID);
			// Takes the units of the first group in GroupedUnits whose first unit belongs to the
			// same lesson as _lesson.Lesson.
			_units = CourseManager.Current.Current.GroupedUnits.Where (u => u.Value.FirstOrDefault().Lesson.GUID == this._lesson.Lesson.GUID).FirstOrDefault().Value;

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
