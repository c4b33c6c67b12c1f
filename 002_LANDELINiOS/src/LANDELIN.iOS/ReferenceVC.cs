/*
 * Shows one course reference as HTML in a web view, with a notes panel that slides up from the
 * bottom. The constructor looks the reference up by id and binds a script provider to it.
 * ViewDidLoad then wires the buttons, loads a blank page and waits for it, initialises the web
 * bridge, fills in any saved note and finally loads the reference HTML. The provider's Loaded flag
 * is reset each time new HTML goes into the web view. Script messages come back through
 * CalledFromScript, and a text selection change asks the page for the selected text. Notes are
 * saved by reference id; a note is deleted by a key that joins reference id and user id.
 */
using System;
using System.Collections.Generic;
using CourseEngine.Core.Enums;
using CourseEngine.Core.Helpers;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using LANDELIN.iOS.Controls;
using LANDELIN.iOS.Providers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
	[Register("ReferenceVC")]
	public partial class ReferenceVC : UIViewController, IJavascriptListener
    {
        /// <summary>
        /// The reference on screen, resolved once in the constructor; its Id keys notes, favorites
        /// and the stored location.
        /// </summary>
        private ReferenceV2 _slide;
        /// <summary>
        /// Bridge between the web view and this controller, built with this controller as its
        /// listener, so script messages land in CalledFromScript.
        /// </summary>
        private SlideJavascriptProvider _javascriptProvider;
        /// <summary>
        /// Token from AddObserver, kept so ViewWillDisappear can unregister the same observer.
        /// </summary>
        private NSObject _foregroundObserver;

        public ReferenceVC(string refId) : base ("ReferenceVC", null)
		{
            // The lookup runs before the view loads, so _slide is set by the time ViewDidLoad and
            // ViewWillAppear read its Id.
            _slide = this.Repo.Main.Course.GetReferenceById(refId);
            _javascriptProvider = new SlideJavascriptProvider(this, Repo) { Slide = _slide };
        }

        /// <summary>
        /// Static, so every instance shares it; InitPadUI sets it to 65 whatever the device.
        /// </summary>
        public static int FooterHeight { get; private set; }
        private static bool UserInterfaceIdiomIsPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;

		public override void DidReceiveMemoryWarning()
		{
			base.DidReceiveMemoryWarning();
		}
   
		/// <summary>
		/// Because this is async void, UIKit regains control at the first await, so the bridge
		/// set-up, note loading and ShowSlide finish after ViewDidLoad has returned, and possibly
		/// after ViewWillAppear.
		/// </summary>
		public override async void ViewDidLoad()
		{
			base.ViewDidLoad();

            // The handler reloads the page and content when a notification with this name is
            // posted.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver((NSString)"HandleAppWillEnterForeground", HandleAppWillEnterForeground);

            btnClose.TouchUpInside += btnClose_TouchUpInside;
            btnFavorite.TouchUpInside += btnFavorite_TouchUpInside;
            btnNotes.TouchUpInside += btnNotes_TouchUpInside;
            btnHideNotes.TouchUpInside += btnHideNotes_TouchUpInside;
            btnSaveNotes.TouchUpInside += btnSaveNotes_TouchUpInside;
            btnDeleteNotes.TouchUpInside += btnDeleteNotes_TouchUpInside;
            // The notes panel starts detached from the view hierarchy; ShowNotes attaches it.
            HideNotes();

            // A blank page with the screen's background colour is loaded while the view is hidden,
            // and IsLoading is polled every 50 ms, so InitWeb only runs after that page has
            // finished.
            webView.Hidden = true;
            webView.LoadHtmlString("<html><body bgcolor='#F7F7F7'></body></html>", new NSUrl(NSBundle.MainBundle.BundlePath, true));
            while (webView.IsLoading) await System.Threading.Tasks.Task.Delay(50);
            webView.Hidden = false;

            _javascriptProvider.InitWeb(webView);

            //- Load any saved notes in the text view
            var note = Repo.Note.GetItemBySlideId(_slide.Id);
            // With no saved note, the text view keeps whatever text it already has.
            if (note != null)
                txvNotes.Text = note.Note;

            ShowSlide();
            InitPadUI();
        }

        public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

            // Each time the screen appears, the user's activity time and current location (this
            // reference id, type Reference) are persisted.
            AppState.CurrentUser.LastActivity = DateTime.UtcNow;
            Repo.Main.AddOrUpdate(AppState.CurrentUser);

            AppState.CurrentLocation.ScreenId = _slide.Id;
            AppState.CurrentLocation.ScreenType = ScreenTypes.Reference;
            Repo.Main.AddOrUpdate(AppState.CurrentLocation);
        }

		public override void ViewDidLayoutSubviews()
		{
			base.ViewDidLayoutSubviews();
		}

		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);
			// Unregisters only when the screen is actually leaving (popped or dismissed), not when
			// another controller covers it.
			if (IsMovingFromParentViewController || IsBeingDismissed)
				NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
		}

        void HandleAppWillEnterForeground(NSNotification notification)
		{
            // Loaded is cleared before the blank page goes in. Unlike ViewDidLoad, this path does
            // not wait for the blank page before InitWeb.
            _javascriptProvider.Loaded = false;
            webView.LoadHtmlString("<html><body bgcolor='#F7F7F7'></body></html>", new NSUrl(NSBundle.MainBundle.BundlePath, true));
            _javascriptProvider.InitWeb(webView);
            
            ShowSlide();
            InitPadUI();
        }

        void ShowSlide()
		{
            // The bundle path is the base URL, so relative links in the reference HTML resolve
            // against the app bundle.
            webView.LoadHtmlString(_slide.Content, new NSUrl(NSBundle.MainBundle.BundlePath, true));
            _javascriptProvider.Loaded = false;
        }

        void InitPadUI()
		{
            FooterHeight = 65;
        }

		#region IJavascriptListener
		public void CalledFromScript(string args)
		{
        }
        /// <summary>
        /// Only two commands are handled, and both ask the page for its current selection, so a
        /// cleared selection also produces a fresh request; other commands are ignored.
        /// </summary>
        public void CalledFromScript(string cmd, string args)
		{
            switch (cmd)
			{
                case "slide-text-selected":
                    RequestSelectedText();
                    break;
                case "slide-text-selection-cleared":
                    RequestSelectedText();
                    break;
            }
        }
        public void CalledFromScript(Dictionary<string, string> args)
		{
        }
        #endregion

        private void ShowNotes()
		{
            var width = View.Bounds.Width;
            var vHeight = View.Bounds.Height;

            // The panel is pinned to the bottom edge. For example, in an 800-point-high view the
            // holder sits at y = 400 with height 400 and full width.
            var holderHeight = 400;

            layNotesHolder.Frame = new CoreGraphics.CGRect(0, vHeight - holderHeight, width, holderHeight);
            layNotes.Frame = new CoreGraphics.CGRect(0, 0, width, holderHeight);
            // The shadow uses the panel's own background colour. Its path is built after the frame
            // is set, so it matches the 400-point rectangle.
            layNotes.Layer.ShadowColor = layNotes.BackgroundColor.CGColor;
            layNotes.Layer.ShadowOffset = new System.Drawing.SizeF(-1.0f, -0.5f);
            layNotes.Layer.ShadowOpacity = 0.25f;
            layNotes.Layer.ShadowRadius = 5f;
            layNotes.Layer.ShadowPath = UIBezierPath.FromRect(layNotes.Bounds)?.CGPath;

            // The panel is nested in the holder before the holder is added to View; HideNotes
            // removes both.
            layNotesHolder.AddSubview(layNotes);

            View.AddSubview(layNotesHolder);

            Vw.Appearance.SetEditModeAppearance(this.btnDeleteNotes);
            Vw.Appearance.SetEditModeAppearance(this.btnSaveNotes);
        }

        private void HideNotes()
		{
            layNotes.RemoveFromSuperview();
            layNotesHolder.RemoveFromSuperview();
        }

        public void SetNotes(string notes)
		{

		}
        
		#region Button-Click events
		void btnClose_TouchUpInside(object sender, EventArgs e)
		{
            ReleaseDesignerOutlets();
            this.Dismiss(true);
        }

        void btnNotes_TouchUpInside(object sender, EventArgs e)
		{
            // The notes button's minimum height is raised while the panel is open, and -1 is
            // passed when the panel is hidden.
            btnNotes.SetButtonMinHeight(HealthFitness.Note.NoteView.NoteViewHeaderButtonHeight);
            ShowNotes();
        }

        void btnHideNotes_TouchUpInside(object sender, EventArgs e)
        {
            btnNotes.SetButtonMinHeight(-1);
            HideNotes();
        }

        void btnSaveNotes_TouchUpInside(object sender, EventArgs e)
        {
            // Upsert: an existing note for this reference gets the new text, otherwise a note is
            // created; either way AddOrUpdate persists it.
            var note = Repo.Note.GetItemBySlideId(_slide.Id);
            if (note == null)
            {
                note = Repo.Note.CreateNote(_slide.Id, txvNotes.Text);
            }
            else
			{
                note.Note = txvNotes.Text;
            }

            Repo.Main.AddOrUpdate(note);
        }

        void btnDeleteNotes_TouchUpInside(object sender, EventArgs e)
        {
            // The key is "<reference id>-<user id>", for example "r12-u7" for reference r12 and
            // user u7. The text view is cleared whatever the removal does.
            Repo.Main.Remove<UserNote>($"{_slide.Id}-{AppState.CurrentUser.Id}");
            txvNotes.Text = "";
        }

        async void btnFavorite_TouchUpInside(object sender, EventArgs e)
        {
            // Toggle returns the new favorite state, which becomes the button's Selected state.
            var isFave = await Repo.Favorites.Toggle(_slide.Id);
            btnFavorite.Selected = isFave;
        }
		#endregion

        private void RequestSelectedText()
        {
            _javascriptProvider.CallJSFunction("getSelectedText");
        }

        private void ClearSelectionAndRequestText()
        {
            ClearHTMLSelection();
            _javascriptProvider.CallJSFunction("getSelectedText");
        }

		[Outlet]
		UIButton btnClose { get; set; }

		[Outlet]
		UIButton btnDeleteNotes { get; set; }

		[Outlet]
		UIButton btnFavorite { get; set; }

		[Outlet]
		UIButton btnHideNotes { get; set; }

		[Outlet]
		UIButton btnNotes { get; set; }

		[Outlet]
		UIButton btnSaveNotes { get; set; }

		[Outlet]
		UIView layNotes { get; set; }

		[Outlet]
		UIView layNotesHolder { get; set; }

		[Outlet]
		UITextView txvNotes { get; set; }

		[Outlet]
		WKWebView webView { get; set; }

		/// <summary>
		/// Each outlet is disposed and nulled behind a null check, so a second call does nothing.
		/// After it runs, the controller cannot touch its views again.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (btnClose != null)
			{
				btnClose.Dispose();
				btnClose = null;
			}

			if (btnDeleteNotes != null)
			{
				btnDeleteNotes.Dispose();
				btnDeleteNotes = null;
			}

			if (btnFavorite != null)
			{
				btnFavorite.Dispose();
				btnFavorite = null;
			}

			if (btnHideNotes != null)
			{
				btnHideNotes.Dispose();
				btnHideNotes = null;
			}

			if (btnNotes != null)
			{
				btnNotes.Dispose();
				btnNotes = null;
			}

			if (btnSaveNotes != null)
			{
				btnSaveNotes.Dispose();
				btnSaveNotes = null;
			}

			if (layNotes != null)
			{
				layNotes.Dispose();
				layNotes = null;
			}

			if (layNotesHolder != null)
			{
				layNotesHolder.Dispose();
				layNotesHolder = null;
			}

			if (txvNotes != null)
			{
				txvNotes.Dispose();
				txvNotes = null;
			}

			if (webView != null)
			{
				webView.Dispose();
				webView = null;
			}
		}
    }
}
