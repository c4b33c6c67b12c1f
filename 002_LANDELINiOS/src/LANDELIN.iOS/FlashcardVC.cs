/*
 * Shows one flashcard question at a time in a WKWebView, moves through a list of QuestionV2
 * slides, and records correctness, favorites, notes and hint levels for each slide. After
 * construction, ViewDidLoad binds a SlideJavascriptProvider to the starting slide and sets the
 * header and panel state. Every layout pass calls GoToSlide to render the slide, and
 * ViewWillAppear builds the thumbnail strip. Page scripts call back through the CalledFromScript
 * overloads, which route redirects, "next", "share" and "missedQuestion" into the same navigation
 * methods used by the buttons. _index and the _links chain of followed references are the shared
 * state. On leaving, ViewWillDisappear saves notes or favorites and tells the IRefresh caller
 * which question changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CoreGraphics;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using LANDELIN.iOS.Providers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    public partial class FlashcardVC : UIViewController, IJavascriptListener
    {
        #region Members

        /// <summary>
        /// Slide list is held by reference and handed on unchanged to FlashcardHolderVC in
        /// NextSlide; _index is the current position, kept in 0..Count-1 by GoToSlide.
        /// </summary>
        List<QuestionV2> _slides;
        int _index;
        SlideJavascriptProvider _javascriptProvider;
        /// <summary>
        /// Chain of reference names the user has followed; PriorSlide and BackTouched pop from its
        /// end, and LinksTableSource trims it in place through Links. Created or emptied only by
        /// RefreshLinks.
        /// </summary>
        List<String> _links;
        /// <summary>
        /// Mode flags set by the constructors; _notes is also switched on by ShowNotes and
        /// NotesTouched, which makes ViewWillDisappear save notes instead of favorites.
        /// </summary>
        Boolean _favorites;
        Boolean _search;
        Boolean _notes;
        Boolean _missed;
        /// <summary>
        /// Last slide whose correctness flag was changed here; when non-null, ViewWillDisappear
        /// reports a question to _caller.
        /// </summary>
        QuestionV2 _updateSlide;
        IRefresh _caller;
        /// <summary>
        /// Thumbnail geometry in points: each slide's tile is 100 wide and the next starts 104
        /// further right.
        /// </summary>
        int THUMBNAIL_WIDTH = 100;
        int THUMBNAIL_SPACING = 4;
        int THUMBNAIL_CORNER_RADIUS = 0;
        /// <summary>
        /// Set once ViewWillAppear has laid out the thumbnail strip.
        /// </summary>
        Boolean _scrollerReady = false;
        /// <summary>
        /// Token returned by AddObserver, kept so the same registration can be removed in
        /// ViewWillDisappear.
        /// </summary>
        NSObject _foregroundObserver;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list, not a copy, so callers such as LinksTableSource change the chain
        /// directly.
        /// </summary>
        public List<string> Links => _links;
        public static int FooterHeight => 44;
        /// <summary>
        /// True only on phone-class hardware; ViewDidLayoutSubviews pairs it with Globals.PHONE to
        /// detect a phone build running on a larger device.
        /// </summary>
        static bool UserInterfaceIdiomIsPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts at the given slide with every mode flag false.
        /// </summary>
        public FlashcardVC (List<QuestionV2> slides, IRefresh caller, int index = 0) : base ("FlashcardVC", null)
        {
            _slides = slides;
            _index = index;
            _caller = caller;
        }

        /// <summary>
        /// Missed-questions mode always starts at the first slide, and the header shows the
        /// DisplayId without a position count.
        /// </summary>
        public FlashcardVC (List<QuestionV2> slides, IRefresh caller, Boolean missed) : base ("FlashcardVC", null)
        {
            _slides = slides;
            _missed = missed;
            _index = 0;
            _caller = caller;
        }

        /// <summary>
        /// In search mode, index selects an entry of Globals.runningSearch.results as well as a
        /// slide.
        /// </summary>
        public FlashcardVC (List<QuestionV2> slides, IRefresh caller, int index, Boolean favorites, Boolean notes, Boolean search) : base ("FlashcardVC", null)
        {
            _slides = slides;
            _index = index;
            _favorites = favorites;
            _search = search;
            _notes = notes;
            _caller = caller;
        }

        #endregion

        #region Overrides

        public override void DidReceiveMemoryWarning ()
        {
            base.DidReceiveMemoryWarning ();
        }

        /// <summary>
        /// Reads _slides[_index] directly before GoToSlide has clamped anything, so the list must
        /// be non-empty and the index in range when the view loads.
        /// </summary>
        public override void ViewDidLoad()
        {
            View.BackgroundColor = UIColor.Clear;

            base.ViewDidLoad ();

            this.View.AddSubview(laySlides);

            // laySlides is sized to fill the root view; HandleAppWillEnterForeground repeats this
            // when the app returns to the foreground.
            laySlides.Frame = new CGRect (0, 0, View.Frame.Width, View.Frame.Height); 

            // The provider created next is bound to the slide at _index as it is at load time.
            View.BackgroundColor = AppTheme.Background;

            // javascript provider
            _javascriptProvider = new SlideJavascriptProvider(webView, this, _slides[_index]);

            // init web view
            webView.BackgroundColor = UIColor.White;
            webView.Layer.BorderWidth = 0;
            webView.ContentMode = UIViewContentMode.Redraw;
            webView.NavigationDelegate = new wkWebViewDelegate ();
            // Turning data detectors off keeps WebKit from turning numbers or addresses in card
            // text into tappable links.
            webView.Configuration.DataDetectorTypes = WKDataDetectorTypes.None;

            // slide stuff
            if (_search)
            {
                // The search header is built from the result's three indices. For example, _index
                // 2 of 10 results ends in "(Search 3 of 10)".
                SSearchResult search = Globals.runningSearch.results[_index];
                lblSlide.Text = "Question " + new QuestionIdV2(search.grandParentIndex, search.parentIndex, search.sequenceNumber) + " (Search " + (_index + 1) + " of " + Globals.runningSearch.results.Count + ")";
            }
            else
            {
                // Globals.PHONE only changes the missed-mode header: phone builds show the bare
                // DisplayId and others prefix "Missed ".
                if (Globals.PHONE)
                {
                    if (_missed)
                    {
                        lblSlide.Text = _slides[_index].DisplayId;
                    }
                    else
                    {
                        // For example, the first of 25 slides reads "Question <DisplayId> (1 of
                        // 25)".
                        lblSlide.Text = "Question " + _slides[_index].DisplayId + " (" + (_index + 1) + " of " + _slides.Count + ")";
                    }
                }
                else
                {
                    if (_missed)
                    {
                        lblSlide.Text = "Missed " + _slides[_index].DisplayId;
                    }
                    else
                    {
                        lblSlide.Text = "Question " + _slides[_index].DisplayId + " (" + (_index + 1) + " of " + _slides.Count + ")";
                    }
                }

                // The |= only ever turns the favorite button on; it never clears a selection
                // already set.
                btnFavorite.Selected |= _slides[_index].favorite > 0;
                laySlides.Hidden = false;
                // correct is a nullable flag: false colors the header dark red (142/255 red),
                // while true or null gives white.
                if (_slides[_index].correct == false)
                {
                    lblSlide.TextColor = new UIColor(142f / 255f, 0, 0, 1);
                }
                else
                {
                    lblSlide.TextColor = UIColor.White;
                }
                // A null flag is turned into false after the color is picked, so the header stays
                // white on this load.
                if (_slides[_index].correct == null)
                {
                    _slides[_index].correct = false;
                }
            }

            // When the app returns to the foreground, the page is reloaded and laySlides is
            // resized.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);

            // button state
            layHints.Hidden = true;
            layNotes.Hidden = true;
            layNext.Hidden = true;
            layGoTo.Hidden = true;
            layScroll.Hidden = true;
            layDropdown.Hidden = true;

            // An AnswerState above -1 means the answer was already revealed. In that case notes
            // show only for ANSWER placement, hints are disabled, and ShowAnswer runs again. For
            // example, with QUESTION placement and a revealed answer, showNotes ends false.
            Boolean showingAnswer = _slides[_index].AnswerState > -1;
            Boolean showNotes = Globals.NOTES == NotePlacement.QUESTION || Globals.NOTES == NotePlacement.ANSWER;
            if (showingAnswer)
            {
                showNotes &= Globals.NOTES == NotePlacement.ANSWER;
                btnHints.Enabled = false;
                imgHints.Image = UIImage.FromBundle("hint.png");
                ShowAnswer();
            }
            if (showNotes)
            {
                layNotesHolder.Hidden = false;
                ShowNotes();
            }
            else
            {
                layNotesHolder.Hidden = true;
                // Dismisses the keyboard so a hidden notes panel does not keep focus.
                txvNotes.ResignFirstResponder();
            }
        }

        /// <summary>
        /// Runs on every layout pass, and each pass re-renders the current slide and calls Refresh
        /// through GoToSlide.
        /// </summary>
        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();

            if (Globals.PHONE)
            {
                // InitPadUI runs only for a phone build on a non-phone device.
                if (!UserInterfaceIdiomIsPhone)
                {
                    InitPadUI();
                }
            }

            GoToSlide(_index, true);
        }

        public override void ViewWillAppear (bool animated)
        {
            // Disables every button that is a direct subview of the root view; buttons nested in
            // panels are not affected.
            foreach (UIButton uiButton in View.Subviews.OfType<UIButton>())
            {
                uiButton.Enabled = false;
            }

            // Tiles are added to layScrollContainer on the main thread, one per slide, in list
            // order.
            InvokeOnMainThread(delegate
            {
                // thumb scroller
                float padding = 3;
                float x = padding;
                int i = 1;
                foreach (QuestionV2 s in _slides)
                {
                    // Border priority: slides with notes get yellow, otherwise favorites get red
                    // plus a star, otherwise black. A slide with both notes and favorite shows
                    // only yellow.
                    if (s.HasNotes)
                    {
                        UIView cover = new UIView(new CGRect(x, padding, THUMBNAIL_WIDTH, layScroll.Frame.Height - (padding * 2)));
                        layScrollContainer.AddSubview(cover);
                        cover.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                        cover.Layer.BorderColor = UIColor.Yellow.CGColor;
                        cover.Layer.BorderWidth = 3;
                    }
                    else
                    {
                        if (s.favorite > 0)
                        {
                            UIView cover = new UIView(new CGRect(x, padding, THUMBNAIL_WIDTH, layScroll.Frame.Height - (padding * 2)));
                            cover.ClipsToBounds = true;
                            cover.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                            cover.Layer.BorderColor = UIColor.Red.CGColor;
                            cover.Layer.BorderWidth = 3;

                            // The 22-point star sits 3 points in from the tile's top-right corner.
                            UIImageView star = new UIImageView(new CGRect(cover.Frame.Width - 25, 3, 22, 22));
                            star.Image = UIImage.FromBundle("favorite.png");
                            cover.AddSubview(star);

                            layScrollContainer.AddSubview(cover);
                        }
                        else
                        {
                            UIView cover = new UIView(new CGRect(x, padding, THUMBNAIL_WIDTH, layScroll.Frame.Height - (padding * 2)));
                            cover.ClipsToBounds = true;
                            cover.Layer.BorderColor = UIColor.Black.CGColor;
                            cover.Layer.BorderWidth = 3;
                            cover.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                            layScrollContainer.AddSubview(cover);
                        }
                    }

                    // Each tile's image is requested as the slide Id plus "2.png", with the tile's
                    // frame and a 1-based position counter i.
                    TaskFacadeV2.DownloadImageAsync(s.Id + "2.png", x, padding * 2, THUMBNAIL_WIDTH, layScroll.Frame.Height - (padding * 2), i++);
                    x += THUMBNAIL_WIDTH + THUMBNAIL_SPACING;
                }
                // Example: 3 slides leave x = 3 + 3*104 = 315, giving a width of 308 plus the
                // scroller's own width, so the last tile can scroll to the left edge.
                layScroll.ContentSize = new CGSize(x - THUMBNAIL_SPACING + layScroll.Frame.Width - padding, layScroll.Frame.Height);
                _scrollerReady = true;
            });
        }

        /// <summary>
        /// Only one store is written, and notes take precedence over favorites. On failure the
        /// alert's action retries once and reports a second error without retrying again.
        /// </summary>
        public override void ViewWillDisappear (bool animated)
        {
            base.ViewWillDisappear (animated);

            // if any slide is added to the notes array, then we better write the thing
            // to sqlite as well
            if (_notes)
            {
                try
                {
                    SGlobals.db.NoteSlides();
                }
                catch (Exception ex)
                {
                    ShowAlert(ex.Message, () =>
                    {
                        try
                        {
                            SGlobals.db.NoteSlides();
                        }
                        catch (Exception ex1)
                        {
                            ShowAlert(ex1.Message);
                        }
                    });
                }
            }
            else if (_favorites)
            {
                try
                {
                    SGlobals.db.WriteFavorites();
                }
                catch (Exception ex)
                {
                    ShowAlert(ex.Message, () =>
                    {
                        try
                        {
                            SGlobals.db.WriteFavorites();
                        }
                        catch (Exception ex1)
                        {
                            ShowAlert(ex1.Message);
                        }
                    });
                }
            }


            // If the recorded slide ended correct (true), that slide's id is refreshed; otherwise
            // the caller gets the current slide's id.
            if (_updateSlide != null)
            {
                if (_updateSlide.correct == true)
                {
                    _caller.Refresh(_updateSlide.DisplayId);
                }
                else
                {
                    _caller.Refresh(_slides[_index].DisplayId);
                }
            }

            // The observer is removed only when this controller is really leaving, not when
            // another controller covers it.
            if (IsMovingFromParentViewController || IsBeingDismissed)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
            }
        }

        void HandleAppWillEnterForeground (NSNotification notification)
        {
            laySlides.Frame = new CGRect (0, 0, View.Frame.Width, View.Frame.Height); 
            // Reloads the page so the current slide is drawn again at the new size.
            webView.Reload ();
        }

        #endregion

        #region Flashcard Navigation

        void SwipeRight ()
        {
            ShowAnswer ();
        }

        /// <summary>
        /// A left swipe advances only once the answer has been revealed (AnswerState 0 or above).
        /// </summary>
        void SwipeLeft ()
        {
            if (_slides [_index].AnswerState < 0) {
                return;
            } else {
                NextSlide (true);
            }
        }

        /// <summary>
        /// In search mode this only steps through results, clamped at the last one. Otherwise the
        /// page's nextSlide result drives the chain, the end-of-list push and the correctness
        /// update.
        /// </summary>
        async void NextSlide (bool swipe = false)
        {
            if (_search) {
                GoToSlide (Math.Min (_index + 1, Globals.runningSearch.results.Count - 1), true);
            } else {
                // the page defines a nextSlide function; call it and capture its return value
                string value = _javascriptProvider.NextSlide ();
                // Any returned value other than "end", "redirect" or null pushes the current
                // slide's reference onto _links, so PriorSlide can go back to it.
                if (value != "end" && value != "redirect" && value != null) {
                    _links.Add (_slides [_index].ReferenceId);
                }
                btnNext.Selected = false;
                await Task.Delay (100);

                // "end" finds the current slide by DisplayId (first match) and moves one past it.
                // Example: with 10 slides at position 9 the index becomes 10 and equals Count, so
                // a new holder is pushed with the "r21" bar item; otherwise GoToSlide moves to the
                // next slide.
                if (value == "end") {
                    int index = _slides.FindIndex (s => s.DisplayId == _slides [_index].DisplayId);
                    if (++index == _slides.Count) {
                        CourseButtonBarItem barItem = Globals.ThemeButtonBarItemsForStoryboardId ("RefNude").First (s => s.Identifier == "r21");
                        var flashcard = GetViewController<FlashcardVC> ();
                        var holder = new FlashcardHolderVC (_slides, barItem, _caller);
                        holder.Flashcard = flashcard;
                        NavigationController.PushViewController (holder, false);
                        Globals.PlayBackupMusic ();
                    } else {
                        GoToSlide (index);
                    }
                }

                // For unlocked slides the flag cycles: false is recorded through SetCorrect and
                // becomes null, null becomes false, and true is left alone.
                QuestionV2 slide = _slides [_index];
                if (slide.locked == false) {
                    if (slide.correct == false) {

                        TaskFacadeV2.SetCorrect (slide);
                        _updateSlide = slide;
                        slide.correct = null;
                    } else if (slide.correct == null) {
                        slide.correct = false;
                    }
                }
                FlashcardHolderVC parentHolder = this.ParentViewController as FlashcardHolderVC;
                if (parentHolder != null) {
                    // Inside the holder titled "Missed Questions" the view is refreshed after each
                    // advance.
                    if (parentHolder.Title == "Missed Questions") {
                        Refresh ();
                    }
                }
            }
        }

        /// <summary>
        /// In search mode this steps back through results, clamped at 0. Otherwise it pops the
        /// newest followed link and reopens it, or asks the page for its prior slide when the chain
        /// is empty.
        /// </summary>
        async void PriorSlide (bool swipe = false)
        {
            if (_search) {
                GoToSlide (Math.Max (_index - 1, 0), true);
            } else {
                string link = _links.LastOrDefault();

                if (link != null)
                {
                    _links.RemoveAt (_links.Count - 1);
                    _javascriptProvider.GoTo (link);
                    btnPrior.Selected = false;
                    await Task.Delay (100);
                }
                else
                {
                    _javascriptProvider.PriorSlide ();
                    await Task.Delay (100);
                }
            }
        }

        void ShowSlide ()
        {
            ShowSlide (false);
        }

        /// <summary>
        /// For unlocked slides it marks the slide viewed, runs the page's answer tests, and applies
        /// the same false/null correctness cycle as NextSlide, with a sound. The last-slide bar
        /// item is added even for locked slides. The method is async void, so errors are caught
        /// here and shown as an alert.
        /// </summary>
        async void ShowAnswer ()
        {
            try
            {
                if (_slides[_index].locked == false)
                {
                    MarkViewed(_index);

                    // Calls both page test functions only if both exist; otherwise the script
                    // evaluates to the string 'nonewtest'.
                    string commentCorrect = @"if(typeof testExpressions === 'function' && typeof testInputs === 'function') { 
                                                testExpressions();
                                                testInputs();
                                            }
                                            else 
                                            {
                                                'nonewtest';
                                            }";

                    string testSlideForCorrect = (await webView.EvaluateJavaScriptAsync(commentCorrect))?.ToString();
                    
                    // Only the string "true" marks the answer as showing; an answer already
                    // showing stays so.
                    if (_javascriptProvider.ShowingAnswer == false)
                    {
                        _javascriptProvider.ShowingAnswer = testSlideForCorrect == "true";
                    }
                    else
                    {
                        _javascriptProvider.ShowingAnswer = true;
                    }

                    QuestionV2 slide = _slides[_index];
                    if (slide.correct == false)
                    {
                        TaskFacadeV2.SetCorrect(slide);
                        _updateSlide = slide;
                        slide.correct = null;
                        SharedSoundProviders.Correct.Play();
                    }
                    else if (slide.correct == null)
                    {
                        slide.correct = false;
                    }
                }

                // end view after marked viewed
                if (_index == _slides.Count - 1)
                {
                    string resource = Globals.RESOURCE_REG[ResourceType.SLIDE__MENU];
                    ButtonBarItems nextCbi;
                    if (_slides.Last().Unscored)
                    {
                        UserInteractionsHelper.CompleteEndOfSectionModule(SGlobals.db);
                        string entries = Globals.ResourceToDestinationItemEntries(resource);
                        nextCbi = new ButtonBarItems(new UIImage("top_menu_override2.png"), "course_menu", entries);
                    }
                    else
                    {
                        string entries = Globals.ResourceToDestinationItemEntries(ResourceType.END_OF_SECTION__SCORED);
                        nextCbi = new ButtonBarItems(new UIImage("top_menu_override2.png"), "course_menu", entries);
                    }
                    var holder = GetViewController<FlashcardHolderVC>();
                    holder.Add(nextCbi);
                    var flashcard = GetViewController<FlashcardHolderVC>().Flashcard;
                    holder.ButtonBar.Items = holder.DefaultButtonBarItems;
                    holder.Update(flashcard);
                }

                // Every path that does not throw ends with the answer marked as showing and the
                // answer button selected.
                _javascriptProvider.ShowingAnswer = true;
                btnAnswer.Selected = true;
            } catch(Exception ex)
            {
                ShowAlert(ex.Message);
            }
        }

        /// <summary>
        /// Clamps the target into range before showing it. Example: with 10 slides, -1 becomes 0
        /// and 12 becomes 9.
        /// </summary>
        void GoToSlide (int idx, Boolean animated = false)
        {
            if (idx < 0) {
                idx = 0;
            }

            if (idx >= _slides.Count) {
                idx = _slides.Count - 1;
            }

            _index = idx;

            ShowSlide ();
            Refresh ();
        }

        /// <summary>
        /// Starts a fresh chain; ReferenceTouched calls this before following a slide's reference.
        /// </summary>
        void RefreshLinks ()
        {
            if (_links == null) {
                _links = new List<string> ();
            } else {
                _links.Clear ();
            }
        }

        #endregion

        #region Links

        /// <summary>
        /// Looks the name up in the selected course's references and acts on its link type.
        /// </summary>
        void GoToLink (string name)
        {
            // lookup reference
            ReferenceV2 reference = Globals.selectedCourse.references[name];
            switch (reference.linkType)
            {
                case LinkType.DOCUMENT:
                    // A document already in the chain is opened without being added again, so
                    // revisits do not create duplicate entries.
                    if (_links.Contains(name))
                    {
                        try {
                            _javascriptProvider.GoTo(name);
                        }
                        catch (Exception ex)
                        {
                            ShowAlert(ex.Message);
                        }
                    }                     
                    else
                    {
                        // Add our root node reference ("name") to the _links chain
                        _links.Add(name);

                        // Go to the link
                        try {
                            _javascriptProvider.GoTo(name);
                        }
                        catch (Exception ex)
                        {
                            ShowAlert(ex.Message);
                        }
                    }
                    break;
                case LinkType.ONLINE:
                    // Online references leave the app and open the document address with the
                    // system.
                    NSUrl url = new NSUrl(reference.document);
                    UIApplication.SharedApplication.OpenUrl(url);
                    break;
                case LinkType.VIDEO:
                    // Defer to FLP handling of video playback
                    GetViewController<FlashcardHolderVC>().GoTo(name);
                    break;
                default:
                    // Any other link type is opened as a document with its page type.
                    OpenDocument.Open(this, reference.document, reference.pageType);
                    break;
            }
        }

        #endregion

        #region Notes 

        /// <summary>
        /// With ANSWER placement and the answer not yet revealed (AnswerState -1), the height is 0
        /// and the 120-point panel sits at the bottom edge. Otherwise its top 100 points are raised
        /// into view. Setting _notes makes ViewWillDisappear save notes.
        /// </summary>
        void ShowNotes ()
        {
            layNotesHolder.Hidden = false;
            float height = (Globals.NOTES == NotePlacement.ANSWER && _slides [_index].AnswerState == -1) ? 0 : 100f;
            layNotesHolder.Frame = new CGRect (19, View.Frame.Height - height, layNotesHolder.Frame.Width, 120);
            btnNotes.Selected = true;
            _notes = true;
        }

        /// <summary>
        /// Moves the panel to the bottom edge and dismisses the keyboard; _notes stays set.
        /// </summary>
        void HideNotes ()
        {
            layNotesHolder.Frame = new CGRect (19, View.Frame.Height, layNotesHolder.Frame.Width, 120);
            txvNotes.ResignFirstResponder ();
            btnNotes.Selected = false;
        }

        #endregion

        #region Dropdown

        /// <summary>
        /// The dropdown and its close button take the lower half of the view.
        /// </summary>
        void ShowDropdown ()
        {
            layDropdown.Hidden = false;
            btnCloseDropdown.Frame = new CGRect (btnCloseDropdown.Frame.X, View.Frame.Height / 2f, btnCloseDropdown.Frame.Width, btnCloseDropdown.Frame.Height);
            layDropdown.Frame = new CGRect (layDropdown.Frame.X, View.Frame.Height / 2f, layDropdown.Frame.Width, View.Frame.Height / 2f);
            layDropdown.BackgroundColor = UIColor.White;
        }

        /// <summary>
        /// Moves the dropdown back to the bottom edge and makes its background fully transparent.
        /// </summary>
        void HideDropdown ()
        {
            layDropdown.Hidden = true;
            btnCloseDropdown.Frame = new CGRect (btnCloseDropdown.Frame.X, View.Frame.Height, btnCloseDropdown.Frame.Width, btnCloseDropdown.Frame.Height);
            layDropdown.Frame = new CGRect (layDropdown.Frame.X, View.Frame.Height, layDropdown.Frame.Width, View.Frame.Height / 2f);
            layDropdown.BackgroundColor = layDropdown.BackgroundColor.ColorWithAlpha (0);
        }


        #endregion

        #region Misc

        /// <summary>
        /// Hides every hint level view and every overlay panel; layNotesHolder is positioned by the
        /// notes methods and is not touched here.
        /// </summary>
        void HideAll ()
        {
            foreach (UIView u in layHints.Subviews) {
                u.Hidden = true;
            }
            btnHints.Selected = false;
            layHints.Hidden = true;
            layNotes.Hidden = true;
            layGoTo.Hidden = true;
            layScroll.Hidden = true;
            layDropdown.Hidden = true;
        }

        /// <summary>
        /// Each frame is reassigned from its own current origin and size.
        /// </summary>
        void InitPadUI ()
        {
            if (webView != null) {
                webView.Frame = new CGRect (webView.Frame.X, webView.Frame.Y, webView.Frame.Width, webView.Frame.Height);
            }

            if (layScroll != null) {
                layScroll.Frame = new CGRect (layScroll.Frame.X, layScroll.Frame.Y, layScroll.Frame.Width, layScroll.Frame.Height);
            }

            if (layScrollContainer != null) {
                layScrollContainer.Frame = new CGRect (layScrollContainer.Frame.X, layScrollContainer.Frame.Y, layScrollContainer.Frame.Width, layScrollContainer.Frame.Height);
            }
        }

        #endregion

        #region Javascript

        public void CalledFromScript (string args)
        {
            if (args.StartsWith ("redirect://")) {
                string address = args.Substring (11);
                GoToLink (address);
            } else if (args.StartsWith ("imatrix://")) {
                OpenDocument.GoToInterfaceMatrix (args.Substring (10));
            }
        }

        /// <summary>
        /// Commands sent by the page script. Unknown commands and "timerend", "html" and "back" do
        /// nothing.
        /// </summary>
        public void CalledFromScript (string cmd, string args)
        {
            switch (cmd)
            {
                case "orientationlock":
                    // not used on ios
                    break;
                case "exerciseover":
                    MarkViewed(_index);
                    break;
                case "timerstart":
                    // Answering is disabled while the page's timer runs; no command here enables
                    // it again.
                    btnAnswer.Enabled = false;
                    break;
                case "timerend":
                    break;
                case "redirect":
                    string address = args;
                    // The link is followed only when the provider's CorrectButtonStateFromPartners
                    // returns false for that address.
                    if (!_javascriptProvider.CorrectButtonStateFromPartners(address))
                    {
                        GoToLink(address);
                    }
                    break;
                case "html":
                    break;
                case "back":
                    break;
                case "share":
                    InvokeOnMainThread(async () =>
                    {
                        // The overlay is shown and the code waits a second before capturing the
                        // view as an image for the share sheet. The overlay is hidden when the
                        // sheet completes or if the capture fails.
                        Globals.ShowActivityOverlay(true);
                        await Task.Delay(1000);

                        try
                        {
                            var cap = new UICaptureImage();
                            var bytes = cap.CaptureLic(this.View);

                            UIActivityItemSource activityItemSource = new ActivityItemSource("Please see the attached image for your questions. TEXT for LANDELIN Phase 1 Certification App, DOWNLOAD https://certification-app.example/download", bytes);
                            UIActivityViewController vc = new UIActivityViewController(new NSObject[] { activityItemSource }, null);
                            vc.CompletionHandler = (type, share) => Globals.ShowActivityOverlay(false);
                            this.PresentViewController(vc, true, null);
                        }
                        catch (Exception ex)
                        {
                            Globals.ShowActivityOverlay(false);
                            ShowAlert(ex.Message);
                        }
                    });
                    break;
                case "missedQuestion":
                    // Records the current slide through SetCorrect without changing its correct
                    // flag, and marks it for refresh on exit.
                    TaskFacadeV2.SetCorrect(_slides[_index]);
                    _updateSlide = _slides[_index];
                    break;
                case "next":
                    System.Diagnostics.Debug.WriteLine("case next");
                    NextSlide();
                    break;
                default:
                    break;
            }
        }

        public void CalledFromScript (System.Collections.Generic.Dictionary<string, string> args)
        {

        }

        /// <summary>
        /// Replaces the notes text view's contents with the given text.
        /// </summary>
        public void SetNotes (string notes)
        {
            txvNotes.Text = notes;
        }

        #endregion

        #region TableView Delegate

        partial class LinksTableSource : UITableViewSource
        {
            /// <summary>
            /// Table source for the followed-links list: one row per link plus a final extra row at
            /// index Links.Count.
            /// </summary>
            protected string cellIdentifier;
            protected FlashcardVC vc;

            public LinksTableSource (FlashcardVC c)
            {
                this.vc = c;
            }

            public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
            {
                // Only the extra last row gets the tinted background: green 92/255 and blue
                // 111/255, with a 0.6-alpha cell color.
                if (indexPath.Row == vc.Links.Count) {
                    UIView v = new UIView (new CGRect (0, 0, tableView.Frame.Width, 44));
                    v.BackgroundColor = new UIColor (red: 120f/255f, blue: 111f/255f, green: 92f/255f, alpha: 1);
                    cell.BackgroundColor = new UIColor (red: 120f/255f, blue: 111f/255f, green: 92f/255f, alpha: 0.6f);
                    cell.Layer.AddSublayer (v.Layer);
                }
            }

            public override void RowSelected (UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                tableView.DeselectRow (indexPath, true);
                // The extra row goes back through PriorSlide while any link is recorded, and
                // forward through NextSlide otherwise.
                if (indexPath.Row == vc.Links.Count) {
                    if (vc.Links.LastOrDefault() != null) {
                        vc.PriorSlide ();
                    } else {
                        vc.NextSlide ();
                    }
                } else {
                    // clear pending links
                    string link = vc.Links [indexPath.Row];
                    // Example: with links [A, B, C], tapping row 1 removes B and C, and GoToLink
                    // then adds B back, leaving [A, B].
                    int range = vc.Links.Count - indexPath.Row;
                    vc.Links.RemoveRange (indexPath.Row, range);
                    vc.GoToLink (link);
                }
            }
        }

        #endregion 

        /// <summary>
        /// Applies the same correctness cycle as ShowAnswer, except that null is also sent to
        /// SetCorrect before becoming false. The button's selection is then toggled.
        /// </summary>
        private async void AnswerTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);

            if (_slides[_index].locked == false)
            {
                if (_slides[_index].correct == false)
                {
                    TaskFacadeV2.SetCorrect(_slides[_index]);
                    _updateSlide = _slides[_index];
                    _slides[_index].correct = null;
                    SharedSoundProviders.Correct.Play();
                }
                else if (_slides[_index].correct == null)
                {
                    TaskFacadeV2.SetCorrect(_slides[_index]);
                    _slides[_index].correct = false;
                }
                btnAnswer.Selected = !btnAnswer.Selected;
            }
        }

        private async void PriorTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                // GoToSlide clamps the index, so at the first slide this stays put.
                GoToSlide(_index - 1, true);
                btnPrior.Selected = false;
            }
        }

        private async void NextTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                // At the last slide the clamp in GoToSlide keeps the index on the same slide.
                GoToSlide(_index + 1, true);
                btnNext.Selected = false;
            }
        }

        /// <summary>
        /// Runs the same page test script as ShowAnswer. ShowingAnswer is set only for a "true"
        /// result, but the answer button is selected either way.
        /// </summary>
        private async void CheckAnswerTouched(object sender, EventArgs e)
        {
            await Task.Delay(50);

            string commentCorrect = @"if(typeof testExpressions === 'function' && typeof testInputs === 'function') { 
                            testExpressions();
                            testInputs();
                        }
                        else 
                        {
                            'nonewtest';
                        }";

            string testSlideForCorrect = (await webView.EvaluateJavaScriptAsync(commentCorrect))?.ToString();
            System.Diagnostics.Debug.WriteLine(testSlideForCorrect);
            if (testSlideForCorrect == "true")
            {
                _javascriptProvider.ShowingAnswer = true;
                btnAnswer.Selected = true;
            }

            btnAnswer.Selected = true;

            HideAll();
        }

        private async void FavoriteTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            btnFavorite.Selected = !btnFavorite.Selected;
            SGlobals.db.UpdateFavoriteQuestion(_slides[_index], btnFavorite.Selected);
            // Boolean.GetHashCode gives 1 for true and 0 for false, which matches the favorite > 0
            // checks used elsewhere.
            _slides[_index].favorite = btnFavorite.Selected.GetHashCode();

            Refresh();
        }

        private async void ReferenceTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            // The chain is reset so it starts from this slide's own reference.
            RefreshLinks();
            GoToLink(_slides[_index].ReferenceId);
            HideAll();
        }

        /// <summary>
        /// Reopens the newest link, then pops it. Any exception is ignored, including the
        /// out-of-range index when the chain is empty.
        /// </summary>
        private async void BackTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);

            try
            {
                _javascriptProvider.GoTo(_links [_links.Count - 1]);
                _links.RemoveAt (_links.Count - 1);
            }
            catch (Exception ex) {
                
            }
         }

        private async void UnsupportedTouched(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggles the hints panel for unlocked slides. Only the subview whose Tag equals the
        /// stored hint level plus one is shown; for example, level 0 shows Tag 1.
        /// </summary>
        private async void HintsTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                if (layHints.Hidden == true)
                {
                    HideAll();
                    layHints.Hidden = false;
                    btnHints.Selected = true;

                    UIView currVisible = null;
                    foreach (UIView u in layHints.Subviews)
                    {
                        u.Hidden = true;
                        if (u.Tag == SGlobals.db.GetCurrentHintLevel(_slides[_index].DisplayId) + 1)
                        {
                            currVisible = u;
                        }
                    }
                    if (currVisible != null) currVisible.Hidden = false;
                }
                else
                {
                    HideAll();
                }
            }
        }

        /// <summary>
        /// Raises the stored hint level by one, retrying once from the error alert, then re-renders
        /// the slide.
        /// </summary>
        private async void NextHintTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                btnHints.Selected = false;
                layHints.Hidden = true;

                try
                {
                    SGlobals.db.SetCurrentHintLevel(_slides[_index].DisplayId, (SGlobals.db.GetCurrentHintLevel(_slides[_index].DisplayId) + 1));
                }
                catch (Exception ex)
                {
                    ShowAlert(ex.Message, () =>
                    {
                        SGlobals.db.SetCurrentHintLevel(_slides[_index].DisplayId, (SGlobals.db.GetCurrentHintLevel(_slides[_index].DisplayId) + 1));
                    });
                }
                    
                GoToSlide(_index);
            }
        }

        /// <summary>
        /// Same toggle as HintsTouched but without the lock check.
        /// </summary>
        private async void HintsImageTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);

            if (layHints.Hidden == true)
            {
                HideAll();
                layHints.Hidden = false;
                btnHints.Selected = true;

                UIView currVisible = null;
                foreach (UIView u in layHints.Subviews)
                {
                    u.Hidden = true;
                    if (u.Tag == SGlobals.db.GetCurrentHintLevel(_slides[_index].DisplayId) + 1)
                    {
                        currVisible = u;
                    }
                }
                if (currVisible != null) currVisible.Hidden = false;
            }
            else
            {
                HideAll();
            }
        }

        /// <summary>
        /// For unlocked slides, opens the notes panel with its top 100 points visible and switches
        /// on saving on exit, or closes it if it is already open.
        /// </summary>
        private async void NotesTouched(object sender, EventArgs e)
        {
            await Task.Delay(100); if (_slides[_index].locked == false)
            {
                if (layNotes.Hidden == true)
                {
                    HideAll();
                    layNotes.Hidden = false;
                    layNotesHolder.Frame = new CGRect(19, View.Frame.Height - 100, layNotesHolder.Frame.Width, 120);
                    btnNotes.Selected = true;
                    _notes = true;
                }
                else
                {
                    HideNotes();
                    HideAll();
                }
            }
        }
        private async void HideNotesTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            HideNotes();
        }

        /// <summary>
        /// Nothing is written until the user confirms. On Save the note, notes list and unread
        /// badge are updated, and the slide re-renders and the title shows "Saved!" even if one of
        /// those writes failed.
        /// </summary>
        private async void SaveNotesTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);

            UIAlertController alert = UIAlertController.Create("Save", "Press save to confirm save.", UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("Save", UIAlertActionStyle.Default, action =>
            {
                try
                {
                    SGlobals.db.SetNote(_slides[_index], txvNotes.Text);
                    SGlobals.db.NoteSlides();
                    SGlobals.db.UnreadNotesBadge();
                }
                catch (Exception ex)
                {
                    ShowAlert(ex.Message);
                }

                GoToSlide(_index);
                lblNotesTitle.Text = "Notes - Saved!";
            }));
            alert.AddAction(UIAlertAction.Create("Cancel", UIAlertActionStyle.Default, action => {}));
            PresentViewController(alert, animated: true, completionHandler: null);
        }

        /// <summary>
        /// Dismisses the keyboard and resets the notes title after a save.
        /// </summary>
        private async void NotesDoneTouched(object sender, EventArgs e)
        {
            await Task.Delay(100);
            txvNotes.ResignFirstResponder();
            lblNotesTitle.Text = "Notes";
        }
        private void GoToTouched(object sender, EventArgs e)
        {            
            ShowDropdown(); Refresh();
        }
        private async void ShowDropdownDelayed()
        {
            await Task.Delay(100); ShowDropdown();
        }

        /// <summary>
        /// The release handlers clear a button's selected state 100 ms later, but only on unlocked
        /// slides.
        /// </summary>
        private async void AnswerReleased()
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                btnAnswer.Selected = false;
            }
        }

        private async void PriorReleased()
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                btnPrior.Selected = false;
            }
        }
        private async void NextReleased()
        {
            await Task.Delay(100); if (_slides[_index].locked == false)
            {               
                btnNext.Selected = false;
            }
        }
        private async void RefReleased()
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                btnRef.Selected = false;
            }
        }
        private async void FavoriteReleased()
        {
            await Task.Delay(100);
            if (_slides[_index].locked == false)
            {
                btnFavorite.Selected = false;
            }
        }
    }
}
