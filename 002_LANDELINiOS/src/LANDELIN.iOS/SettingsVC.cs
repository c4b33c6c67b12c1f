/*
 * Shows the app's settings and keeps its switches and segmented controls in step with the stored
 * Settings values. ViewDidLoad applies theme styles, localized texts and event handlers. Each
 * handler writes its control's state back as UIBool.On or UIBool.Off, and some also apply the
 * theme or notify CourseContext. ViewWillAppear subscribes to ProgressResetMessage when
 * ProgressManager reports a new device, then calls Refresh to load the controls from Settings.
 * ViewWillDisappear removes that subscription. A reset asks for confirmation through an action
 * sheet, then calls CourseContext.ResetProgress. When that returns false, an alert lets the user
 * turn the study timer switch off or refresh the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using CoreGraphics;
using TinyMessenger;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Messages;
using CourseEngine.iOS.UI;

using LANDELIN.Core.Manager;

namespace LANDELIN.iOS
{
	[Register("SettingsVC")]
	public partial class SettingsVC : UIViewController, IRefresh
	{
		/// <summary>
		/// Set only while a ProgressResetMessage subscription is active, between appearing and
		/// disappearing; null otherwise.
		/// </summary>
		TinyMessageSubscriptionToken _resetToken;

		[Outlet]
		UIButton btnPopup { get; set; }

		[Outlet]
		UIButton btnReset { get; set; }

		[Outlet]
		UIView layContent { get; set; }

		[Outlet]
		UIView layGeneral { get; set; }

		[Outlet]
		UIView layPopup { get; set; }

		[Outlet]
		UIView layReset { get; set; }

		[Outlet]
		UIView layStandby { get; set; }

		[Outlet]
		UILabel lblClearFavQuestions { get; set; }

		[Outlet]
		UILabel lblClearFavRefs { get; set; }

		[Outlet]
		UILabel lblClearFavSlides { get; set; }

		[Outlet]
		UILabel lblClearQuestionNotes { get; set; }

		[Outlet]
		UILabel lblClearRefNotes { get; set; }

		[Outlet]
		UILabel lblClearSlideNotes { get; set; }

		[Outlet]
		UILabel lblResetStudy { get; set; }

		[Outlet]
		UILabel lblResetTest { get; set; }

		[Outlet]
		UILabel lblTitle { get; set; }

		[Outlet]
		UISegmentedControl segment { get; set; }

		[Outlet]
		UISegmentedControl segStudyRate { get; set; }

		[Outlet]
		UISwitch swAutoShowAnswers { get; set; }

		[Outlet]
		UISwitch swClearFavQuestions { get; set; }

		[Outlet]
		UISwitch swClearFavRefs { get; set; }

		[Outlet]
		UISwitch swClearFavSlides { get; set; }

		[Outlet]
		UISwitch swClearQuestionNotes { get; set; }

		[Outlet]
		UISwitch swClearRefNotes { get; set; }

		[Outlet]
		UISwitch swClearSlideNotes { get; set; }

		[Outlet]
		UISwitch swDarkTheme { get; set; }

		[Outlet]
		UISwitch swLargeFonts { get; set; }

		[Outlet]
		UISwitch swResetStudy { get; set; }

		[Outlet]
		UISwitch swResetTest { get; set; }

		[Outlet]
		UISwitch swStudyTimer { get; set; }

		public static int FooterHeight
		{
			get
			{
				return 115;
			}
		}

		static bool UserInterfaceIdiomIsPhone
		{
			get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
		}

		/// <summary>
		/// The nib is chosen by idiom, so both layouts must provide every outlet listed above.
		/// </summary>
		public SettingsVC() : base(UserInterfaceIdiomIsPhone ? "SettingsVC_iPhone" : "SettingsVC_iPad", null)
		{
		}

		public override void DidReceiveMemoryWarning()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning();
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			ThemeManager.StyleNavigationBar(NavigationController);

			// Each ThemableView is created only to give its view a named style. SubviewStyles
			// pairs a subview key with the style to use for it.
			new ThemeManager.ThemableView(View)
			{
				Style = "view"
			};

			new ThemeManager.ThemableView(layContent)
			{
				Style = "layContent"
			};

			new ThemeManager.ThemableView(btnReset)
			{
				Style = "btnDanger"
			};

			new ThemeManager.ThemableView(layReset)
			{
				Style = "layWhite"
			};

			new ThemeManager.ThemableView(btnPopup)
			{
				Style = "btnPrimary"
			};

			new ThemeManager.ThemableView(layGeneral)
			{
				Style = "layWhite",
				SubviewStyles = new Dictionary<string, string>
				{
					{ "LabelText", "textGroupTitle" },
					{ "LabelTextSmall", "textPrimarySmall" }
				}
			};

			new ThemeManager.ThemableView(layStandby)
			{
				Style = "layWhite",
				SubviewStyles = new Dictionary<string, string>
				{
					{ "LabelText", "textGroupTitle" },
					{ "LabelTextSmall", "textPrimarySmall" }
				}
			};

			new ThemeManager.ThemableView(layPopup)
			{
				Style = "layWhite",
				SubviewStyles = new Dictionary<string, string>
				{
					{ "LabelText", "textGroupTitle" }
				}
			};

			// Localized texts are set once here, so they change only when the view is loaded
			// again.
			lblTitle.Text = Localize("CTSettings");
			lblResetStudy.Text = Localize("LabelResetRemovesStudyHistory");
			lblResetTest.Text = Localize("LabelResetRemovesExamResults");
			lblClearQuestionNotes.Text = Localize("LabelClearQuestionsNotesOnReset");
			lblClearSlideNotes.Text = Localize("LabelClearSlidesNotesOnReset");
			lblClearRefNotes.Text = Localize("LabelClearRefsNotesOnReset");
			lblClearFavQuestions.Text = Localize("LabelClearQuestionsFavOnReset");
			lblClearFavSlides.Text = Localize("LabelClearSlidesFavOnReset");
			lblClearFavRefs.Text = Localize("LabelClearRefsFavOnReset");

			btnReset.SetTitle(Localize("BtnReset"), UIControlState.Normal);
			btnPopup.SetTitle(Localize("BtnPopupStyle"), UIControlState.Normal);

			// All eight reset switches share one handler, which rewrites all eight reset settings
			// whichever switch changed.
			swResetStudy.ValueChanged += OnResetProgress;
			swResetTest.ValueChanged += OnResetProgress;
			swClearQuestionNotes.ValueChanged += OnResetProgress;
			swClearSlideNotes.ValueChanged += OnResetProgress;
			swClearRefNotes.ValueChanged += OnResetProgress;
			swClearFavQuestions.ValueChanged += OnResetProgress;
			swClearFavSlides.ValueChanged += OnResetProgress;
			swClearFavRefs.ValueChanged += OnResetProgress;
			segStudyRate.ValueChanged += OnStudyRateConstant;
			swLargeFonts.ValueChanged += OnLargeFonts;

			// The study timer handler is attached only on phones, so on iPad toggling that switch
			// stores nothing.
			if (UserInterfaceIdiomIsPhone)
			{
				swStudyTimer.ValueChanged += OnStudyTimer;
			}

			btnReset.TouchUpInside += Reset;
			btnPopup.TouchUpInside += PopupStyle;
			swAutoShowAnswers.ValueChanged += OnAutoShowAnswers;
			swDarkTheme.ValueChanged += OnDarkTheme;
		}

		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

            // The progress-reset subscription is made only when ProgressManager.IsNewDevice
            // returns true; otherwise _resetToken stays null.
            if (ProgressManager.IsNewDevice())
			{
				_resetToken = CourseContext.MessageHub.Subscribe<ProgressResetMessage>(OnProgressResetMessage);
			}

			// Disable animation
			UIView.SetAnimationsEnabled(false);
			// Refresh runs with animations disabled, so the controls jump to their stored values
			// instead of animating, and animations are turned back on right after.
			Refresh();
			UIView.SetAnimationsEnabled(true);
		}

		public override void ViewDidLayoutSubviews()
		{
			base.ViewDidLayoutSubviews();

			// Pins the right edge of both segmented controls 20 points inside the safe area of
			// layContent.
			segment.RightAnchor.ConstraintEqualTo(layContent.SafeAreaLayoutGuide.RightAnchor, -20).Active = true;
			segStudyRate.RightAnchor.ConstraintEqualTo(layContent.SafeAreaLayoutGuide.RightAnchor, -20).Active = true;
		}

		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);
            // The token is null when ViewWillAppear did not subscribe, so there is nothing to
            // remove; it is cleared after unsubscribing.
            if (_resetToken != null)
			{
				CourseContext.MessageHub.Unsubscribe(_resetToken);
				_resetToken = null;
			}
		}

		/// <summary>
		/// Only the switch is turned off here; Settings.StudyTimerEnabled is not changed.
		/// </summary>
		void HandleAppWillEnterForeground(NSNotification notification)
		{
			// Turn off study timer when user moves away from app, then eventually back to app
			swStudyTimer.On = false;
		}

		/// <summary>
		/// Restyles the two groups using only the LabelText subview style, without the small-text
		/// mapping that ViewDidLoad applies.
		/// </summary>
		void InitPadUI()
		{
			new ThemeManager.ThemableView(layGeneral)
			{
				Style = "layWhite",
				SubviewStyles = new Dictionary<string, string>
				{
					{ "LabelText", "textGroupTitle" }
				}
			};

			new ThemeManager.ThemableView(layStandby)
			{
				Style = "layWhite",
				SubviewStyles = new Dictionary<string, string>
				{
					{ "LabelText", "textGroupTitle" }
				}
			};
		}

		/// <summary>
		/// Copies the stored Settings onto the controls. A switch is on only when its setting
		/// equals UIBool.On, so any other value, including null, shows it as off.
		/// </summary>
		public void Refresh()
		{
			// Options
			swAutoShowAnswers.On = UIBool.On == Settings.AutoShowAnswers;
			swDarkTheme.On = UIBool.On == Settings.DarkTheme;
			swLargeFonts.On = UIBool.On == Settings.SystemFont;

			// Progress settings
			swResetStudy.On = UIBool.On == Settings.ResetStudyProgress;
			swResetTest.On = UIBool.On == Settings.ResetExamProgress;
			swClearQuestionNotes.On = UIBool.On == Settings.ResetQuestionNote;
			swClearSlideNotes.On = UIBool.On == Settings.ResetSlideNote;
			swClearRefNotes.On = UIBool.On == Settings.ResetReferenceNote;
			swClearFavQuestions.On = UIBool.On == Settings.ResetQuestionFavorite;
			swClearFavSlides.On = UIBool.On == Settings.ResetSlideFavorite;
			swClearFavRefs.On = UIBool.On == Settings.ResetReferenceFavorite;

			// Standby settings, phone only
			swStudyTimer.On = UIBool.On == Settings.StudyTimerEnabled;

			// Rate
			segStudyRate.SelectedSegment = (int)Settings.StudyRateConstant;

			layContent.SetNeedsLayout();

			// Update font system
			if (Settings.SystemFont.IsNullOrEmpty())
			{
				segment.SelectedSegment = (int)FontSelection.Larger;
			}
			else
			{
				segment.SelectedSegment = (int)FontSelection.Standard;
			}
		}

		/// <summary>
		/// Runs when a ProgressResetMessage arrives. It tries the reset without asking for
		/// confirmation and, on failure, shows the same standby alert as the Yes action in Reset.
		/// </summary>
		void ResetProgress()
		{
			// Attempt to reset - returns false if app is in standby mode
			if (!CourseContext.ResetProgress())
			{
				var alertController = UIAlertController.Create(
					"",
					Localize("AlertStudyModeOn"),
					UIAlertControllerStyle.Alert);

				alertController.AddAction(UIAlertAction.Create(
					"OK",
					UIAlertActionStyle.Default,
					delegate
					{
						// On OK, a running study timer switch is turned off. Otherwise,
						// IdleTimerDisabled is set and the controls are reloaded from Settings.
						if (swStudyTimer.On)
						{
							swStudyTimer.On = false;
						}
						else
						{
							// Fallback - app may still be running in the standby mode
							try
							{
								// Any exception from setting IdleTimerDisabled is swallowed, so
								// Refresh still runs.
								UIApplication.SharedApplication.IdleTimerDisabled = true;
							}
							catch { }

							// Refresh user interface
							Refresh();
						}
					}));

				// Present the alert
				alertController.ShowFromViewController();
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (btnPopup != null)
			{
				btnPopup.Dispose();
				btnPopup = null;
			}

			if (btnReset != null)
			{
				btnReset.Dispose();
				btnReset = null;
			}

			if (layContent != null)
			{
				layContent.Dispose();
				layContent = null;
			}

			if (layGeneral != null)
			{
				layGeneral.Dispose();
				layGeneral = null;
			}

			if (layPopup != null)
			{
				layPopup.Dispose();
				layPopup = null;
			}

			if (layReset != null)
			{
				layReset.Dispose();
				layReset = null;
			}

			if (layStandby != null)
			{
				layStandby.Dispose();
				layStandby = null;
			}

			if (lblClearFavQuestions != null)
			{
				lblClearFavQuestions.Dispose();
				lblClearFavQuestions = null;
			}

			if (lblClearFavRefs != null)
			{
				lblClearFavRefs.Dispose();
				lblClearFavRefs = null;
			}

			if (lblClearFavSlides != null)
			{
				lblClearFavSlides.Dispose();
				lblClearFavSlides = null;
			}

			if (lblClearQuestionNotes != null)
			{
				lblClearQuestionNotes.Dispose();
				lblClearQuestionNotes = null;
			}

			if (lblClearRefNotes != null)
			{
				lblClearRefNotes.Dispose();
				lblClearRefNotes = null;
			}

			if (lblClearSlideNotes != null)
			{
				lblClearSlideNotes.Dispose();
				lblClearSlideNotes = null;
			}

			if (lblResetStudy != null)
			{
				lblResetStudy.Dispose();
				lblResetStudy = null;
			}

			if (lblResetTest != null)
			{
				lblResetTest.Dispose();
				lblResetTest = null;
			}

			if (lblTitle != null)
			{
				lblTitle.Dispose();
				lblTitle = null;
			}

			if (segment != null)
			{
				segment.Dispose();
				segment = null;
			}

			if (segStudyRate != null)
			{
				segStudyRate.Dispose();
				segStudyRate = null;
			}

			if (swAutoShowAnswers != null)
			{
				swAutoShowAnswers.Dispose();
				swAutoShowAnswers = null;
			}

			if (swClearFavQuestions != null)
			{
				swClearFavQuestions.Dispose();
				swClearFavQuestions = null;
			}

			if (swClearFavRefs != null)
			{
				swClearFavRefs.Dispose();
				swClearFavRefs = null;
			}

			if (swClearFavSlides != null)
			{
				swClearFavSlides.Dispose();
				swClearFavSlides = null;
			}

			if (swClearQuestionNotes != null)
			{
				swClearQuestionNotes.Dispose();
				swClearQuestionNotes = null;
			}

			if (swClearRefNotes != null)
			{
				swClearRefNotes.Dispose();
				swClearRefNotes = null;
			}

			if (swClearSlideNotes != null)
			{
				swClearSlideNotes.Dispose();
				swClearSlideNotes = null;
			}

			if (swDarkTheme != null)
			{
				swDarkTheme.Dispose();
				swDarkTheme = null;
			}

			if (swLargeFonts != null)
			{
				swLargeFonts.Dispose();
				swLargeFonts = null;
			}

			if (swResetStudy != null)
			{
				swResetStudy.Dispose();
				swResetStudy = null;
			}

			if (swResetTest != null)
			{
				swResetTest.Dispose();
				swResetTest = null;
			}

			if (swStudyTimer != null)
			{
				swStudyTimer.Dispose();
				swStudyTimer = null;
			}
		}

		#region Controls

		/// <summary>
		/// Each switch maps to UIBool.On when on and UIBool.Off when off, so all eight settings are
		/// always written together.
		/// </summary>
		private void OnResetProgress(object sender, System.EventArgs e)
		{
			Settings.ResetStudyProgress = swResetStudy.On ? UIBool.On : UIBool.Off;
			Settings.ResetExamProgress = swResetTest.On ? UIBool.On : UIBool.Off;
			Settings.ResetQuestionNote = swClearQuestionNotes.On ? UIBool.On : UIBool.Off;
			Settings.ResetSlideNote = swClearSlideNotes.On ? UIBool.On : UIBool.Off;
			Settings.ResetReferenceNote = swClearRefNotes.On ? UIBool.On : UIBool.Off;
			Settings.ResetQuestionFavorite = swClearFavQuestions.On ? UIBool.On : UIBool.Off;
			Settings.ResetSlideFavorite = swClearFavSlides.On ? UIBool.On : UIBool.Off;
			Settings.ResetReferenceFavorite = swClearFavRefs.On ? UIBool.On : UIBool.Off;
		}

		private void OnStudyTimer(object sender, System.EventArgs e)
		{
			// Prevent increase of setting if previous value was 0
			if (swStudyTimer.On && (Settings.StudyTimer == 0))
			{
				swStudyTimer.On = false;
				return;
			}

			// Handle
			Settings.StudyTimerEnabled = swStudyTimer.On ? UIBool.On : UIBool.Off;

			// Inform CE
			CourseContext.OnStudyTimerChanged();
		}

		private void OnStudyRateConstant(object sender, EventArgs e)
		{
			// The selected segment index becomes the enum value: segment 0 maps to
			// RateConstantSelection value 0.
			Settings.StudyRateConstant = (RateConstantSelection)(int)segStudyRate.SelectedSegment;
		}

		private void OnLargeFonts(object sender, System.EventArgs e)
		{

			// The setting is stored before ThemeManager.Apply runs.
			Settings.SystemFont = swLargeFonts.On ? UIBool.On : UIBool.Off;
			ThemeManager.Apply();

		}

		private void Reset(object sender, System.EventArgs e)
		{
			UIAlertController alert;

			// Capture selections from view
			OnResetProgress(this, null);


			// The confirmation is an action sheet whose first action is Yes; only Yes does any
			// work.
			alert = UIAlertController.Create(Localize("AlertResetConfirmTitle"), Localize("AlertResetConfirmMessage"), UIAlertControllerStyle.ActionSheet);

			alert.AddAction(UIAlertAction.Create(Localize("LabelYes"), UIAlertActionStyle.Default, (action) =>
			{
				// Attempt to reset - returns false if app is in standby mode
				if (!CourseContext.ResetProgress())
				{
					var alertController = UIAlertController.Create(
						"",
						Localize("AlertStudyModeOn"),
						UIAlertControllerStyle.Alert);

					alertController.AddAction(UIAlertAction.Create(
						"OK",
						UIAlertActionStyle.Default,
						delegate
						{
							if (swStudyTimer.On)
							{
								swStudyTimer.On = false;
							}
							else
							{
								// Fallback - app may still be running in the standby mode
								try
								{
									UIApplication.SharedApplication.IdleTimerDisabled = true;
								}
								catch { }

								// Refresh user interface
								Refresh();
							}
						}));

					// Present the alert
					alertController.ShowFromViewController(false, null);
				}

			}));

			// No and Cancel both close the sheet without changing anything.
			alert.AddAction(UIAlertAction.Create(Localize("LabelNo"), UIAlertActionStyle.Default, (action) =>
			{
			}));

			alert.AddAction(UIAlertAction.Create(Localize("LabelCancel"), UIAlertActionStyle.Cancel, (action) =>
			{
			}));

			// Actions[0] is the Yes action, because it was added first.
			alert.PreferredAction = alert.Actions[0];
			// When the sheet is shown as a popover, as on iPad, it is anchored to btnReset; UIKit
			// requires a source for popover action sheets.
			if (alert.PopoverPresentationController != null)
			{
				alert.PopoverPresentationController.SourceView = btnReset;
			}

			// Present the alert
			PresentViewController(alert, true, null);
		}

		private void PopupStyle(object sender, System.EventArgs e)
		{
			// not supported in new UI
		}

		private void OnAutoShowAnswers(object sender, System.EventArgs e)
		{
			Settings.AutoShowAnswers = swAutoShowAnswers.On ? UIBool.On : UIBool.Off;
		}

		private void OnDarkTheme(object sender, System.EventArgs e)
		{
			// The setting is stored before ThemeManager.Apply runs; the navigation bar is then set
			// non-translucent when a navigation controller exists.
			Settings.DarkTheme = swDarkTheme.On ? UIBool.On : UIBool.Off;
			ThemeManager.Apply();

   			if (NavigationController is UINavigationController navController)
			{
				navController.NavigationBar.Translucent = false;
			}
		}

		#endregion

		/// <summary>
		/// Handler for the subscription made in ViewWillAppear; it routes the message to
		/// ResetProgress.
		/// </summary>
		void OnProgressResetMessage(ProgressResetMessage evt)
		{
			ResetProgress();
		}
	}
}
