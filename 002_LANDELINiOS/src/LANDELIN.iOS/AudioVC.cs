using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using TinyIoC;
using Microsoft.AppCenter.Analytics;
using LANDELIN.PhoneAndroid;
using CourseEngine.Core.Managers;
using CourseEngine.Core.Models;
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using TinyMessenger;
using CourseEngine.Core.Messages;

namespace LANDELIN.iOS
{
	/// <summary>
	/// Registered under this name so the native side can create and bind the class. The constructor
	/// loads the nib of the same name from the main bundle.
	/// </summary>
	[Register ("AudioVC")]
	public class AudioVC : UIViewController, IRefresh
	{
		/// <summary>
		/// Every constructor call overwrites this, so Instance points to the most recently created
		/// AudioVC.
		/// </summary>
		private static AudioVC instance;

		List<LearnBlockV2> _lessons;
		Dictionary<string, List<LearnBlockV2>> _units;
		List<LearnBlockV2> _mkts1Units;
		List<LearnBlockV2> _mkts2Units;
		List<LearnBlockV2> _mkts3Units;

		StudyViewModeTypes _viewMode;
		StudySortModeTypes _sortMode;

		TinyMessageSubscriptionToken _refreshToken;
		EventHandler _popupPressed;

		public List<LearnBlockV2> Lessons { get { return _lessons; } }
		public Dictionary<string, List<LearnBlockV2>> Units {  get { return _units; } }
		public List<LearnBlockV2> Mkts1Units {  get { return _mkts1Units; } }
		public List<LearnBlockV2> Mkts2Units {  get { return _mkts2Units; } }
		public List<LearnBlockV2> Mkts3Units {  get { return _mkts3Units; } }
		public StudyViewModeTypes ViewMode {	get { return _viewMode; } }
		public StudySortModeTypes SortMode {	get { return _sortMode; } }
		public static AudioVC Instance { get { return instance; } }
		/// <summary>
		/// Space kept below the table in InitPadUI: 78 points on phones, 100 on every other idiom.
		/// </summary>
		public static int FooterHeight { get { return (UserInterfaceIdiomIsPhone ? 78 : 100); } }
		static bool UserInterfaceIdiomIsPhone { get		{ return (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone); } }

		public AudioVC () : base ("AudioVC", null)
		{
			instance = this;
			AudioServices.Register ();
		}

		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}

		#region View lifecycle

		/// <summary>
		/// The view and sort modes are read from AppSettings first, because the analytics call and
		/// the table source both use them. The handlers below write them back so the choice
		/// persists.
		/// </summary>
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			
			// Setup study type
			_viewMode = AppSettings.Instance.StudyViewMode;
			_sortMode = AppSettings.Instance.StudySortMode;

			// Misc setup
			this.lblTitle.AdjustFontSizeToFit ();

			// Track study
			Analytics.Track (AnalyticTypes.Content.Study, new Dictionary<string, string> { { "ViewMode", _viewMode.ToString () }, { "SortMode", _sortMode.ToString () } });

			// Register to become active
			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);

			// Register for notes popup after viewmodel is done
			_refreshToken = TinyIoCContainer.Current.Resolve<ITinyMessengerHub>().Subscribe<RefreshContentMessage>((evt) => {

				// Check for correct voiceover state
				if (evt.Content is string && (evt.Content as string) == "voiceover")
				{			
					// Only the exact string "true" counts as seen. Any other value leads to the
					// popup.
					string profile = TinyIoCContainer.Current.Resolve<SettingsManager>().Settings[SettingsManager.KEY_NOTES_SEEN];
					// When the notes were already seen, the subscription is dropped at the first
					// "voiceover" message, so the check runs once per load.
					if (profile != "true")
					{
						// Handle page after a short delay
						BeginInvokeOnMainThread(delegate { 

							// Perform initial setup
							InvokeOnMainThread(delegate { 
								this.layPopup.AddSubview(this.layGotIt); 
								this.layPopup.CenterHorizontallyInView(this.layPopup.Superview);
							});

							// Setup popup click area
							this.btnPopup.TouchUpInside += delegate { 

								// Tell course view model to skip voiceover
								CourseViewModelV2.Instance.SkipVOPressed.Execute(null);

								// Remove popup button
								this.btnPopup.RemoveFromSuperview();

								// Remove subscription
								TinyIoCContainer.Current.Resolve<ITinyMessengerHub>().Unsubscribe<RefreshContentMessage>(_refreshToken);
							};

							// Setup popup close area
							this.btnGotIt.TouchUpInside += delegate { 

								// Remove popup button
								this.btnPopup.RemoveFromSuperview();
								// Only the "Got it" path records KEY_NOTES_SEEN. Tapping btnPopup
								// skips the voiceover but leaves the flag unset, so the popup can
								// come back on the next load.
								this.layGotIt.RemoveFromSuperview();

								// Track as seen
								TinyIoCContainer.Current.Resolve<SettingsManager>().Settings[SettingsManager.KEY_NOTES_SEEN] = "true";

								// Remove subscription
								TinyIoCContainer.Current.Resolve<ITinyMessengerHub>().Unsubscribe<RefreshContentMessage>(_refreshToken);
							};
						});
					}
					else
					{
						// Remove subscription
						TinyIoCContainer.Current.Resolve<ITinyMessengerHub>().Unsubscribe<RefreshContentMessage>(_refreshToken);
					}
				}
			});
		
			// Perform initial setup
			ViewMaster.StyleViewController (this);

			// The list's cells and rows; the segment chooses the mode, the tab bar the sort
			this.tv.RegisterNibForCellReuse (AudioCell.Nib, AudioCell.Key);
			this.tv.RegisterNibForCellReuse (AudioUnitCellView.Nib, AudioUnitCellView.Key);
			this.tv.RegisterNibForCellReuse (AudioUnitMktsCellView.Nib, AudioUnitMktsCellView.Key);
			// The source reads _units and _lessons, which stay null until Refresh runs in
			// ViewWillAppear. They must be filled before the table first asks for rows.
			this.tv.Source = new StudyTableSource (this);
			this.segment.ValueChanged += (sender, e) => {
				// The segment index is cast straight to the enum, so the segment order must match
				// StudyViewModeTypes values.
				_viewMode = (StudyViewModeTypes)(int)this.segment.SelectedSegment;
				AppSettings.Instance.StudyViewMode = _viewMode;
				Refresh ();
			};
			this.tabMode.ItemSelected += (sender, e) => {
				// Each tab item's Tag must hold a StudySortModeTypes value.
				_sortMode = (StudySortModeTypes)(int)e.Item.Tag;
				AppSettings.Instance.StudySortMode = _sortMode;
				Refresh ();
			};

			// The list is ready: the voiceover coach popup may show
			var voiceover = new RefreshContentMessage ();
			// This is the literal the subscription above checks for. It is published after
			// subscribing so this view receives its own message.
			voiceover.Content = "voiceover";
			this.Publish (voiceover);
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			// Setup view mode
			this.segment.SelectedSegment = (int)_viewMode;

			// Setup tab mode 
			var packagedCourse = (Course.Current.IsPackagedCourse && Course.Current.HasContentApp);
			// The sort mode is reset on every appearance: the first tab for packaged courses with
			// a content app, the second otherwise. This overrides the value loaded from
			// AppSettings, and it is not written back.
			this.tabMode.SelectedItem = (packagedCourse ? tabMode.Items[0] : tabMode.Items[1]);
			_sortMode = (StudySortModeTypes)(int)this.tabMode.SelectedItem.Tag;

			// Refresh data
			Refresh ();
		}

		public override void ViewDidLayoutSubviews()
		{
		}

		public override void ViewWillDisappear (bool animated)
		{
			base.ViewWillDisappear (animated);
		}
		#endregion

		void HandleAppWillEnterForeground(Foundation.NSNotification notification)
		{
		}

		/// <summary>
		/// Stretches the table from its current top down to FooterHeight above the screen bottom.
		/// Example: screen height 1024, table Y 120 on a pad gives 1024 - 120 - 100 = 804.
		/// </summary>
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

		/// <summary>
		/// Reads the owning controller's fields on every call, so after Refresh a ReloadData is
		/// enough to show new data.
		/// </summary>
		class StudyTableSource : UITableViewSource
		{
			protected string cellIdentifier;
			protected AudioVC vc;

			public StudyTableSource (AudioVC c) {  vc = c; }

			// Lessons mode sorted by lesson lists the lessons; else the units under their lessons
			bool Grouped { get { return vc._viewMode != StudyViewModeTypes.Bullets || vc._sortMode == StudySortModeTypes.Units; } }

			public override nint NumberOfSections (UITableView tableView)
			{
				// In grouped layout there is one section per key of _units, in the dictionary's
				// enumeration order. The keys are re-read by index on every call, so all callbacks
				// must see the same dictionary.
				return Grouped ? vc._units.Count : 1;
			}

			public override nint RowsInSection (UITableView tableview, nint section)
			{
				return Grouped ? vc._units[vc._units.Keys.ToArray()[section]].Count : vc._lessons.Count;
			}

			public override string TitleForHeader (UITableView tableView, nint section)
			{
				return Grouped ? vc._units.Keys.ToArray()[section] : null;
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				if (!Grouped)
				{
					var cell = (AudioCell)tableView.DequeueReusableCell (AudioCell.Key, indexPath);
					cell.TitleLabel.Text = vc._lessons[indexPath.Row].Name;
					return cell;
				}
				var unit = vc._units[vc._units.Keys.ToArray()[indexPath.Section]][indexPath.Row];
				// A unit whose parent is a top-level block with an Id starting "mkts" gets the
				// mkts cell. Every other unit uses AudioUnitCellView.
				if (unit.Parent != null && unit.Parent.Parent == null && unit.Parent.Id.StartsWith ("mkts"))
				{
					var mkts = (AudioUnitMktsCellView)tableView.DequeueReusableCell (AudioUnitMktsCellView.Key, indexPath);
					mkts.Unit = unit;
					return mkts;
				}
				var unitCell = (AudioUnitCellView)tableView.DequeueReusableCell (AudioUnitCellView.Key, indexPath);
				unitCell.Unit = unit;
				return unitCell;
			}

			public override void WillDisplay (UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
			{
				// Cells are reused, so these settings are reapplied on every display rather than
				// once at creation.
				cell.SelectionStyle = UITableViewCellSelectionStyle.Default;
				cell.BackgroundView = null;
				cell.SelectedBackgroundView = null;
				cell.BackgroundColor = UIColor.Clear;
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// Deselect row
				tableView.DeselectRow(indexPath, false);

				// Lesson or flashcard view mode
				if (vc._viewMode == StudyViewModeTypes.Bullets)
				{
					// Lesson mode

					// Get item
					LearnBlockV2 item = null;
					// This matches the Grouped layout: the Units sort indexes the dictionary, and
					// every other sort indexes the flat _lessons list.
					switch (vc._sortMode)
					{
						case StudySortModeTypes.Units:
							item = vc._units[vc._units.Keys.ToArray()[indexPath.Section]][indexPath.Row];
							break;
						default:
							item = vc._lessons[indexPath.Row];
							break;
					}

					// Start audio, push if autoadvance is off
					AppDelegate.Instance.PlayAudio(item, !AppSettings.Instance.AutoAdvance);
				}
				else
				{
					// Performs popup handling for this section
					var setPopupOnce = false;
					// Queued before the popup additions below, so it runs first and clears what an
					// earlier selection left in layPopup. previews is captured before removal, so
					// the activity indicator check looks at the views just removed.
					BeginInvokeOnMainThread((System.Action)delegate
					{
						// Get current preview items and remove them all
						var previews = vc.layPopup.Subviews;
						if (previews.Length > 0)
							foreach (var v in previews)
								v.RemoveFromSuperview();

						setPopupOnce = false;

						// Consider popup on default views
						if (previews.Length > 0)
							foreach (var preview in previews)
								if (preview is UIActivityIndicatorView) { setPopupOnce = true; break; }

						// Need to remove popup
						if (!setPopupOnce && vc.layPopup != null)
							vc.layPopup.RemoveFromSuperview();
					});

					// Get current item
					var item = vc._units[vc._units.Keys.ToArray()[indexPath.Section]][indexPath.Row];
					string profile;

					// "Off" sends the lesson GUID straight to the view model. Any other value goes
					// through the popup handling.
					switch (AppSettings.Instance.FlashcardSelectionMode)
					{
						case "Off":
							// Handle press, presentation of vc is done inside of ViewModel
							CourseViewModelV2.Instance.LessonPressed.Execute(item.Lesson.GUID);

							break;
						default:

							// Make sure that player is not making a profile
							if (item.DisplayText != "Fullscreen Player" && item.DisplayText != "Tablet Preview Only")
							{
								// Dont present popup if player is making a profile
								profile = TinyIoCContainer.Current.Resolve<SettingsManager>().Settings[SettingsManager.KEY_INSTRUCTIONAL_PROFILE];
								// In effect, the preview popup shows when the profile setting is
								// null or empty, or whenever FlashcardAutoOff is false. Otherwise
								// the item opens directly.
								if ((profile != "true" && String.IsNullOrEmpty(profile)) || AppSettings.Instance.FlashcardAutoOff == false)
								{
									// Handle popup after a short delay
									BeginInvokeOnMainThread(delegate { 

										// Perform initial setup
										InvokeOnMainThread(delegate { 
											// Setup study preview 
											vc.layPopup.AddSubview(CourseViewModelV2.Instance.PopupDisplay); 
										});

										// Setup popup click area
										vc.btnPopup.TouchUpInside -= vc._popupPressed;
										// The earlier handler is removed before the new one is
										// stored, so btnPopup only ever acts on the latest
										// selected item.
										vc.btnPopup.TouchUpInside += vc._popupPressed = delegate { 
											// Remove popup button
											vc.btnPopup.RemoveFromSuperview();

											// Handle press, presentation of vc is done inside of ViewModel
											CourseViewModelV2.Instance.LessonPressedByPopup.Execute(item);

											// Remove popup
											CourseViewModelV2.Instance.PopupDisplay.RemoveFromSuperview();
										};
									});
								}
								else
								{
									// Handle press, presentation of vc is done inside of ViewModel
									CourseViewModelV2.Instance.LessonPressedByPopup.Execute(item);

								}
							}else{

								// Popup for player profile
								BeginInvokeOnMainThread(delegate
								{
									profile = TinyIoCContainer.Current.Resolve<SettingsManager>().Settings[SettingsManager.KEY_INSTRUCTIONAL_PROFILE];
									// The alert shows only while the profile setting is null or
									// empty.
									if (profile != "true" && String.IsNullOrEmpty(profile))
									{
										// Build and handle popup
										PopupDisplay popupDisplay = new PopupDisplay {
											ShowCancelButton = true,
											Text = TinyIoCContainer.Current.Resolve<LocalizationManager>().GetString("InstructionalPopup" + item.DisplayText),
											PopupCategory = PopupCategoryTypes.Instructional,
										};
										// "Ok" is passed as the cancel button, so it has index 0.
										// That is the only index the Dismissed handler acts on.
										popupDisplay.FrameworkPopup = new UIAlertView(popupDisplay.Text, null, null, "Ok", "Cancel");
										popupDisplay.FrameworkPopup.Dismissed += (object s, UIButtonEventArgs ebt) => {
											// Check response
											if (ebt.ButtonIndex == 0)	
											{
												// Handle press, presentation of vc is done inside of ViewModel
												CourseViewModelV2.Instance.LessonPressedByPopup.Execute(item);

												// Remove popup
												CourseViewModelV2.Instance.PopupDisplay.RemoveFromSuperview();
											}
										};
										popupDisplay.FrameworkPopup.Show();
									}else{
										// Handle press, presentation of vc is done inside of ViewModel
										CourseViewModelV2.Instance.LessonPressedByPopup.Execute(item);
									}
								});

							}
							break;
					}

				}
			}
		}

		/// <summary>
		/// The fields are replaced on the calling thread. Only the reload is sent to the main
		/// thread, and it is skipped while the table has no source.
		/// </summary>
		public void Refresh()
		{
			// Get current lessons and units
			_lessons = CourseManager.Current.Current.FilteredUnits;
			_units = CourseManager.Current.Current.GroupedUnits;
			_mkts1Units = CourseManager.Current.Current.MKTS1Units;
			_mkts2Units = CourseManager.Current.Current.MKTS2Units;
			_mkts3Units = CourseManager.Current.Current.MKTS3Units;

			// Must occur on UI thread
			BeginInvokeOnMainThread(() => {
				if (this.tv.Source != null)
				{
					this.tv.ReloadData();
				}

			});
		}

		void ShowItems()
		{
			this.tv.LayoutIfNeeded ();
		}

		[Outlet]
		UIKit.UIButton btnGotIt { get; set; }

		[Outlet]
		UIKit.UIButton btnPopup { get; set; }

		[Outlet]
		UIKit.UIView layGotIt { get; set; }

		[Outlet]
		UIKit.UIView layPopup { get; set; }

		[Outlet]
		UIKit.UILabel lblTitle { get; set; }

		[Outlet]
		UIKit.UISegmentedControl segment { get; set; }

		[Outlet]
		UIKit.UITabBar tabMode { get; set; }

		[Outlet]
		UIKit.UITableView tv { get; set; }

		/// <summary>
		/// Each outlet is disposed and nulled, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (btnGotIt != null) {
				btnGotIt.Dispose ();
				btnGotIt = null;
			}

			if (btnPopup != null) {
				btnPopup.Dispose ();
				btnPopup = null;
			}

			if (layGotIt != null) {
				layGotIt.Dispose ();
				layGotIt = null;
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
	}
}
