/*
 * Pages a deck of `QuestionV2` cards in a web view, with `_index` as the cursor into `_slides`.
 * `LoadView` narrows the deck for missed mode, builds the static search results for search mode,
 * and wires the buttons and gestures. `ShowSlide` renders a card through
 * `SlideJavascriptProvider`, which builds the question HTML and, once the answer is shown, appends
 * the answer. `HideAnswer` and `_shown` keep the rule that a card left behind returns
 * question-first. `TaskFacadeV2.SetCorrect` turns a shown answer into a got or missed mark through
 * `LearnModel`. `GetViewController` finds the enclosing screen by type, or creates the end-of-deck
 * holder when none is stacked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CoreGraphics;
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// FlashcardVC's cards: showing a card (question, then its answer), the labels and buttons, seen counts, and the
    /// helpers the screen calls, handing on to LearnModel and the models.
    /// </summary>
    public partial class FlashcardVC
    {
        /// <summary>
        /// Created lazily by `GetViewController` when no holder is on the navigation stack, then
        /// reused on later calls.
        /// </summary>
        FlashcardHolderVC _endHolder;
        /// <summary>
        /// The card last rendered fresh; `ShowSlide` compares against it to tell a redisplay from a
        /// new card.
        /// </summary>
        QuestionV2 _shown;

        public override void LoadView ()
        {
            base.LoadView ();

            // the missed mode shows only the cards last marked missed; the search mode pages the search results
            if (_missed)
            {
                // Filtering runs before the search is built, so in search mode the results follow
                // the filtered list.
                _slides = _slides.Where (s => s.Missed).ToList ();
            }
            if (_search)
            {
                // `runningSearch` is static, so it is shared by every `FlashcardVC`. `Refresh`
                // reads it by `_index`, which relies on one result per card in `_slides`.
                Globals.runningSearch = new SSearch (_slides);
            }

            btnAnswer.TouchUpInside += AnswerTouched;
            btnPrior.TouchUpInside += PriorTouched;
            btnNext.TouchUpInside += NextTouched;
            btnGotoStart.TouchUpInside += (sender, e) => GoToSlide (0, true);
            btnGotoEnd.TouchUpInside += (sender, e) => GoToSlide (_slides.Count - 1, true);
            btnFavorite.TouchUpInside += FavoriteTouched;
            btnRef.TouchUpInside += ReferenceTouched;
            btnHints.TouchUpInside += HintsTouched;
            btnNotes.TouchUpInside += NotesTouched;
            btnHideNotes.TouchUpInside += HideNotesTouched;
            btnSaveNotes.TouchUpInside += SaveNotesTouched;
            btnDeleteNotes.TouchUpInside += DeleteNotesTouched;
            btnGoTo.TouchUpInside += GoToTouched;
            btnCloseDropdown.TouchUpInside += (sender, e) => HideDropdown ();
            btnClose.TouchUpInside += CloseTouched;
            layHints.AddGestureRecognizer (new UITapGestureRecognizer (() => NextHintTouched (layHints, EventArgs.Empty)));
            // Image views ignore touches by default, so the tap recognizer needs this to fire.
            imgHints.UserInteractionEnabled = true;
            imgHints.AddGestureRecognizer (new UITapGestureRecognizer (() => HintsImageTouched (imgHints, EventArgs.Empty)));
            laySlides.AddGestureRecognizer (new UISwipeGestureRecognizer (SwipeRight) { Direction = UISwipeGestureRecognizerDirection.Right });
            laySlides.AddGestureRecognizer (new UISwipeGestureRecognizer (SwipeLeft) { Direction = UISwipeGestureRecognizerDirection.Left });
            tvGoTo.Source = new GoToTableSource (this);
        }

        /// <summary>
        /// Always reports 0, whatever the script sent.
        /// </summary>
        public Task<int> ReceivedScriptResult (bool success, string message) => Task.FromResult (0);


        void ShowSlide (Boolean animated)
        {
            // Needs `_index` within `_slides`; an empty deck cannot be shown.
            QuestionV2 slide = _slides[_index];
            if (slide == _shown)
            {
                // the same card again: show it as it stands
                _javascriptProvider.Show (slide);
                // `Show` resets the view to question-only, so a card whose answer was shown
                // (`AnswerState` 0 or 1) gets its answer back.
                if (slide.AnswerState > -1)
                {
                    _javascriptProvider.ShowingAnswer = true;
                }
                return;
            }
            // Resets the previous card's answer state before `_shown` moves to the new card.
            HideAnswer ();
            _shown = slide;

            _javascriptProvider.Show (slide);
            btnAnswer.Selected = false;
            btnFavorite.Selected = slide.Bookmarked;
            btnHints.Enabled = true;
            // Also restores the notes title after a delete set it to "Notes - Deleted!".
            SetNotes (slide.Note);
            lblNotesTitle.Text = "Notes";
            ShowHintTiers (slide);

            // each shown card counts as seen
            LearnModel.Current.UpdateFlashcardSeenCount (slide, true);
        }

        /// <summary>The card left shows its question again when it comes back: only a card showing its answer is marked</summary>
        void HideAnswer ()
        {
            if (_shown != null)
            {
                _shown.AnswerState = -1;
            }
            _shown = null;
        }

        public override void ViewDidDisappear (bool animated)
        {
            base.ViewDidDisappear (animated);
            // Leaving the screen resets the shown card, so coming back starts from its question.
            HideAnswer ();
        }

        void Refresh ()
        {
            QuestionV2 slide = _slides[_index];
            if (_search)
            {
                // Example: a result for grandparent 2, parent 3, sequence 4 at `_index` 0 of 5
                // results reads "Question 2.3.4 (Search 1 of 5)".
                SSearchResult search = Globals.runningSearch.results[_index];
                lblSlide.Text = "Question " + new QuestionIdV2 (search.grandParentIndex, search.parentIndex, search.sequenceNumber) + " (Search " + (_index + 1) + " of " + Globals.runningSearch.results.Count + ")";
            }
            else if (_missed)
            {
                lblSlide.Text = "Missed " + slide.DisplayId + " (" + (_index + 1) + " of " + _slides.Count + ")";
            }
            else
            {
                lblSlide.Text = "Question " + slide.DisplayId + " (" + (_index + 1) + " of " + _slides.Count + ")";
            }
            lblUnit.Text = slide.ParentName;
            // Missed cards are labelled in dark red (142/255), all others in white.
            lblSlide.TextColor = slide.Missed ? new UIColor (142f / 255f, 0, 0, 1) : UIColor.White;
            btnFavorite.Selected = slide.Bookmarked;
            // With one card, all four pager buttons are disabled.
            btnPrior.Enabled = btnGotoStart.Enabled = _index > 0;
            btnNext.Enabled = btnGotoEnd.Enabled = _index < _slides.Count - 1;
            tvGoTo.ReloadData ();
        }

        void MarkViewed (int index)
        {
            QuestionV2 slide = _slides[index];
            // the answer shown, the card stands missed (as ViewDidLoad sets the first) until ShowAnswer marks it got
            slide.correct = false;
            // `AnswerState` 0 means the answer is shown but not yet marked. The first `SetCorrect`
            // then finds `correct` false, marks the card got and sets the state to 1.
            slide.AnswerState = 0;
            LearnModel.Current.UpdateFlashcardViewed (slide);
        }

        void ShowAlert (string message, Action retry = null)
        {
            UIAlertController alert = UIAlertController.Create ("Error", message, UIAlertControllerStyle.Alert);
            // Retry is offered only when a callback is given; OK always just closes the alert.
            if (retry != null)
            {
                alert.AddAction (UIAlertAction.Create ("Retry", UIAlertActionStyle.Default, action => retry ()));
            }
            alert.AddAction (UIAlertAction.Create ("OK", UIAlertActionStyle.Cancel, null));
            PresentViewController (alert, true, null);
        }

        /// <summary>
        /// The search order is this screen, then its parent chain, then the topmost matching screen
        /// on the navigation stack, and for `FlashcardHolderVC` a lazily built holder. Any other
        /// type may return null.
        /// </summary>
        T GetViewController<T> () where T : UIViewController
        {
            if (this is T self)
                return self;
            for (UIViewController vc = ParentViewController; vc != null; vc = vc.ParentViewController)
            {
                if (vc is T parent)
                    return parent;
            }
            T stacked = NavigationController?.ViewControllers.OfType<T> ().LastOrDefault ();
            if (stacked == null && typeof (T) == typeof (FlashcardHolderVC))
            {
                _endHolder ??= new FlashcardHolderVC (_slides, null, _caller) { Flashcard = this };
                return _endHolder as T;
            }
            return stacked;
        }

        void ShowHintTiers (QuestionV2 slide)
        {
            // Clears the previous card's extra tier labels but keeps `lblHints`.
            foreach (UIView u in layHints.Subviews.Where (u => u != lblHints).ToList ())
            {
                u.RemoveFromSuperview ();
            }
            // The flashcard's hints win over the question's hints; with neither, the string is
            // empty.
            string hints = slide.Flashcard?.Hints ?? slide.Hints ?? "";
            // Example: "<p>A</p><P><b>B</b></P>" splits case-insensitively into "<p>A",
            // "<P><b>B</b>" and "". Stripping tags gives "A", "B" and "", and the empty entry is
            // dropped, leaving two tiers.
            List<string> tiers = Regex.Split (hints, "</p>", RegexOptions.IgnoreCase)
                .Select (h => Regex.Replace (h, "<[^>]+>", "").Trim ())
                .Where (h => h.Length > 0).ToList ();
            // `lblHints` is tag 1 and the extra labels are tags 2 to n, stacked on the same frame
            // and hidden until revealed.
            lblHints.Tag = 1;
            lblHints.Text = tiers.Count > 0 ? tiers[0] : "No hints for this question";
            for (int i = 1; i < tiers.Count; i++)
            {
                layHints.AddSubview (new UILabel { Frame = lblHints.Frame, Tag = i + 1, Text = tiers[i], Hidden = true });
            }
        }

        async void DeleteNotesTouched (object sender, EventArgs e)
        {
            await Task.Delay (100);
            // Passing null clears the note in `LearnModel` for the current card.
            LearnModel.Current.SetQuestionNotes (_slides[_index], null);
            txvNotes.Text = "";
            lblNotesTitle.Text = "Notes - Deleted!";
        }

        void CloseTouched (object sender, EventArgs e)
        {
            // Pops when a screen lies below this one; otherwise this screen was presented and is
            // dismissed. The caller refreshes either way.
            if (NavigationController != null && NavigationController.ViewControllers.Length > 1)
            {
                NavigationController.PopViewController (true);
            }
            else
            {
                DismissViewController (true, null);
            }
            _caller?.Refresh ();
        }

        #region Helpers the screen calls

        class SlideJavascriptProvider : Providers.SlideJavascriptProvider
        {
            /// <summary>
            /// The names the page script can post to; each is registered on the web view's content
            /// controller for this provider.
            /// </summary>
            static readonly string[] Messages = { "missedQuestion", "next", "exerciseover", "timerstart", "timerend", "redirect", "share" };
            readonly WKWebView _web;
            QuestionV2 _question;
            bool _showingAnswer;

            public SlideJavascriptProvider (WKWebView webView, IJavascriptListener listener, QuestionV2 question)
            {
                _web = webView;
                WebObject = webView;
                Listener = listener;
                _question = question;
                foreach (string name in Messages)
                {
                    webView.Configuration.UserContentController.AddScriptMessageHandler (this, name);
                }
            }

            /// <summary>
            /// Every assignment reloads the HTML, even when the value is unchanged.
            /// </summary>
            public bool ShowingAnswer
            {
                get => _showingAnswer;
                set
                {
                    _showingAnswer = value;
                    Load ();
                }
            }

            public void Show (QuestionV2 question)
            {
                _question = question;
                ShowingAnswer = false;
            }

            void Load ()
            {
                // The flashcard's HTML is preferred over the question's own HTML; the answer is
                // appended under its own heading only while it is shown.
                string html = "<h3>Question</h3>" + (_question.Flashcard?.HTML ?? _question.Html);
                if (_showingAnswer)
                {
                    html += "<h3>Answer</h3>" + AnswerHtml (_question);
                }
                // The app bundle is the base URL, so relative resource paths in the HTML resolve
                // from the bundle.
                _web.LoadHtmlString (html, new NSUrl (NSBundle.MainBundle.BundlePath, true));
            }

            static string AnswerHtml (QuestionV2 q)
            {
                if (!string.IsNullOrEmpty (q.Flashcard?.Answer))
                    return q.Flashcard.Answer;
                // Without a flashcard answer, each correct choice becomes its own paragraph. Null
                // choices count as none, which yields an empty string.
                return string.Concat ((q.AnswerChoices ?? new List<AnswerChoice> ()).Where (a => a.IsCorrect).Select (a => "<p>" + a.Choice + "</p>"));
            }

            // a card is one page: its script has no further step, so moving on ends the card
            public string NextSlide () => "end";

            /// <summary>
            /// Going back within a one-page card simply reloads it.
            /// </summary>
            public void PriorSlide () => Load ();

            public void GoTo (string name)
            {
                // `selectedCourse` builds a fresh `SlideId` map on each read, and a name missing
                // from it throws.
                ReferenceV2 reference = Globals.selectedCourse.references[name];
                _web.LoadHtmlString ("<h3>" + reference.Name + "</h3>" + reference.Html, new NSUrl (NSBundle.MainBundle.BundlePath, true));
            }

            public bool CorrectButtonStateFromPartners (string address) => false;
        }

        class wkWebViewDelegate : WKNavigationDelegate
        {
        }

        static class AppTheme
        {
            public static UIColor Background => UIColor.White;
        }

        enum NotePlacement
        {
            NONE,
            QUESTION,
            ANSWER
        }

        enum ResourceType
        {
            SLIDE__MENU,
            END_OF_SECTION__SCORED
        }

        class SSearchResult
        {
            public QuestionV2 question;
            /// <summary>
            /// The indices are read from the question each time, not stored.
            /// </summary>
            public int grandParentIndex => question.GrandParentIndex;
            public int parentIndex => question.ParentIndex;
            public int sequenceNumber => question.SequenceNumber;
        }

        class SSearch
        {
            public List<SSearchResult> results;
            public SSearch (List<QuestionV2> found) => results = found.Select (q => new SSearchResult { question = q }).ToList ();
        }

        class QuestionIdV2
        {
            readonly int _grandParentIndex, _parentIndex, _sequenceNumber;
            public QuestionIdV2 (int grandParentIndex, int parentIndex, int sequenceNumber) { _grandParentIndex = grandParentIndex; _parentIndex = parentIndex; _sequenceNumber = sequenceNumber; }
            /// <summary>
            /// For example, (2, 3, 4) prints as "2.3.4".
            /// </summary>
            public override string ToString () => _grandParentIndex + "." + _parentIndex + "." + _sequenceNumber;
        }

        class CourseReferences
        {
            /// <summary>
            /// Collects references from every lesson; on a duplicate `SlideId` the first one is
            /// kept.
            /// </summary>
            public Dictionary<string, ReferenceV2> references => LearnModel.Current.Lessons.SelectMany (b => b.References).GroupBy (r => r.SlideId).ToDictionary (g => g.Key, g => g.First ());
        }

        class CourseButtonBarItem
        {
            public string Identifier { get; set; }
            public string Title { get; set; }
        }

        class ButtonBarItems
        {
            public UIImage Image { get; }
            public string Identifier { get; }
            public string Entries { get; }
            public ButtonBarItems (UIImage image, string identifier, string entries) { Image = image; Identifier = identifier; Entries = entries; }
        }

        class ButtonBar
        {
            public List<ButtonBarItems> Items { get; set; } = new List<ButtonBarItems> ();
        }

        static class Globals
        {
            public static SSearch runningSearch;
            public static bool PHONE => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
            public static NotePlacement NOTES => NotePlacement.ANSWER;
            public static CourseReferences selectedCourse => new CourseReferences ();
            /// <summary>
            /// Maps each resource type to its destination entry name, used by the `ResourceType`
            /// overload below.
            /// </summary>
            public static readonly Dictionary<ResourceType, string> RESOURCE_REG = new Dictionary<ResourceType, string> {
                { ResourceType.SLIDE__MENU, "course_menu" },
                { ResourceType.END_OF_SECTION__SCORED, "end_of_section" }
            };

            static readonly Dictionary<string, List<CourseButtonBarItem>> ThemeItems = new Dictionary<string, List<CourseButtonBarItem>> {
                { "RefNude", new List<CourseButtonBarItem> { new CourseButtonBarItem { Identifier = "r21", Title = "Start Over" } } }
            };

            /// <summary>
            /// Dictionary lookup: only "RefNude" is present, and any other id throws.
            /// </summary>
            public static List<CourseButtonBarItem> ThemeButtonBarItemsForStoryboardId (string id) => ThemeItems[id];
            public static string ResourceToDestinationItemEntries (string resource) => resource;
            public static string ResourceToDestinationItemEntries (ResourceType resource) => RESOURCE_REG[resource];

            // no sound device and no activity overlay on this screen
            public static void PlayBackupMusic () { }
            public static void ShowActivityOverlay (bool show) { }
        }

        /// <summary>The question store: favourites and notes through LearnModel and the question's status, hint levels.</summary>
        class QuestionStore
        {
            /// <summary>
            /// Hint levels are held in memory per card id, with a default of 0. `db` is static, so
            /// they last as long as the app process.
            /// </summary>
            readonly Dictionary<string, int> _hintLevels = new Dictionary<string, int> ();

            public void UpdateFavoriteQuestion (QuestionV2 question, bool favorite)
            {
                if (favorite)
                    LearnModel.Current.BookmarkQuestion (question);
                else
                    LearnModel.Current.ClearQuestionBookmark (question);
            }

            public void SetNote (QuestionV2 question, string text) => LearnModel.Current.SetQuestionNotes (question, text);

            public int GetCurrentHintLevel (string id) => _hintLevels.TryGetValue (id, out int level) ? level : 0;
            public void SetCurrentHintLevel (string id, int level) => _hintLevels[id] = level;

            // LearnModel saves each bookmark and note as it is set: nothing is left to write
            public void NoteSlides () { }
            public void WriteFavorites () { }
            public void UnreadNotesBadge () { }
        }

        static class SGlobals
        {
            public static readonly QuestionStore db = new QuestionStore ();
        }

        static class TaskFacadeV2
        {
            // a card showing its answer changes its mark: one standing missed (correct == false) is marked got, else missed;
            // marked again while its answer is shown (AnswerState 1), the mark replaces the one before
            public static void SetCorrect (QuestionV2 question)
            {
                // A card whose answer was never shown is left unmarked.
                if (question.AnswerState < 0)
                    return;
                // The new mark flips the standing one: a card with `correct` false is marked got.
                bool correct = question.correct == false;
                if (question.AnswerState > 0)
                {
                    // When re-marking, the opposite count from the earlier mark is undone first.
                    // For example, a card marked missed and then got loses one from
                    // `IncorrectCount` before `MarkFlashcard` adds the new mark.
                    if (correct)
                        question.Status.IncorrectCount--;
                    else
                        question.Status.CorrectCount--;
                }
                LearnModel.Current.MarkFlashcard (question, correct);
                question.AnswerState = 1;
            }

            // thumbnails are not downloaded: nothing is fetched over the network
            public static Task DownloadImageAsync (string file, float x, float y, int width, nfloat height, int index) => Task.CompletedTask;
        }

        class Sound
        {
            // the stand-in has no sound device
            public void Play () { }
        }

        static class SharedSoundProviders
        {
            public static readonly Sound Correct = new Sound ();
        }

        static class UserInteractionsHelper
        {
            public static void CompleteEndOfSectionModule (QuestionStore db) { }
        }

        static class OpenDocument
        {
            /// <summary>
            /// The document string is opened as a URL by the system.
            /// </summary>
            public static void Open (UIViewController vc, string document, string pageType) => UIApplication.SharedApplication.OpenUrl (new NSUrl (document));
            public static void GoToInterfaceMatrix (string address) { }
        }

        class UICaptureImage
        {
            // no renderer: the captured view gives no pixels
            public byte[] CaptureLic (UIView view) => Array.Empty<byte> ();
        }

        class ActivityItemSource : UIActivityItemSource
        {
            readonly string _text;
            public ActivityItemSource (string text, byte[] image) { _text = text; }
            /// <summary>
            /// Shares only the text.
            /// </summary>
            public override NSObject GetItemForActivity (UIActivityViewController activityViewController, NSString activityType) => new NSString (_text);
        }

        class GoToTableSource : UITableViewSource
        {
            readonly FlashcardVC vc;
            public GoToTableSource (FlashcardVC c) { vc = c; }
            public override nint RowsInSection (UITableView tableview, nint section) => vc._slides.Count;
            public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
            {
                // A new cell is built on every call, without reuse.
                var cell = new UITableViewCell (UITableViewCellStyle.Default, "GoTo");
                cell.TextLabel.Text = "Question " + vc._slides[indexPath.Row].DisplayId;
                return cell;
            }
            public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
            {
                // The dropdown closes before the jump, so the chosen card is not covered by it.
                vc.HideDropdown ();
                vc.GoToSlide (indexPath.Row, true);
            }
        }

        /// <summary>The end of the deck: Start Over or Close.</summary>
        class FlashcardHolderVC : UIViewController
        {
            readonly CourseButtonBarItem _item;
            readonly IRefresh _caller;
            UIButton btnRestart;
            UIButton btnClose;

            public FlashcardHolderVC (List<QuestionV2> cards, CourseButtonBarItem item, IRefresh caller)
            {
                _item = item;
                _caller = caller;
                Title = "Flashcards";
            }

            public FlashcardVC Flashcard { get; set; }
            public ButtonBar ButtonBar { get; } = new ButtonBar ();
            public List<ButtonBarItems> DefaultButtonBarItems { get; } = new List<ButtonBarItems> ();

            public void Add (ButtonBarItems item) => DefaultButtonBarItems.Add (item);
            public void Update (FlashcardVC flashcard) => Flashcard = flashcard;
            public void GoTo (string name) => Flashcard?.GoToLink (name);

            public override void ViewDidLoad ()
            {
                base.ViewDidLoad ();
                View.BackgroundColor = AppTheme.Background;
                btnRestart = new UIButton (new CGRect (20, 170, 160, 44));
                // Uses the item's title when there is one, else "Start Over".
                btnRestart.SetTitle (_item?.Title ?? "Start Over", UIControlState.Normal);
                btnRestart.TouchUpInside += (sender, e) =>
                {
                    // Pops back to the cards, then restarts at the first one.
                    NavigationController.PopViewController (true);
                    Flashcard?.GoToSlide (0, true);
                };
                btnClose = new UIButton (new CGRect (200, 170, 160, 44));
                btnClose.SetTitle ("Close", UIControlState.Normal);
                btnClose.TouchUpInside += (sender, e) =>
                {
                    // With a stack of [List, Cards, Holder] (length 3), this pops to index 0,
                    // passing the cards screen. Shorter stacks dismiss instead.
                    if (NavigationController.ViewControllers.Length > 2)
                    {
                        NavigationController.PopToViewController (NavigationController.ViewControllers[NavigationController.ViewControllers.Length - 3], true);
                    }
                    else
                    {
                        DismissViewController (true, null);
                    }
                    _caller?.Refresh ();
                };
                View.AddSubview (btnRestart);
                View.AddSubview (btnClose);
            }
        }

        #endregion
    }

    /// <summary>
    /// Forwards to the caller's parameterless `Refresh`, leaving the id unused; a null caller is
    /// skipped.
    /// </summary>
    static class FlashcardQuestionExtensions
    {
        /// <summary>The caller told which card the screen closed on.</summary>
        public static void Refresh (this IRefresh caller, string id) => caller?.Refresh ();
    }
}
