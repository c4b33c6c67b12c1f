/*
 * Shows a list of narrated slides in a web view, with chapter, section and slide labels,
 * navigation buttons and a horizontal thumbnail scroller. Every path that changes slides goes
 * through GoToSlide or ShowSlide: button and swipe navigation, script commands, and slide
 * positions reported by SlideJavascriptProvider. Each of these first stops any narration through
 * CancelSpeech. The _index field is the shared cursor into _slides, and the button states are
 * recomputed from it after each move. App lifecycle notifications stop speech when the app resigns
 * active and resume from _pauseAddress when it returns to the foreground.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using LANDELIN.iOS.Providers;
using LANDELIN.iOS.Views;
using UIKit;
using WebKit;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{
    [Register("AudioSlideVC")]
    public partial class AudioSlideVC : UIViewController, IJavascriptListener
    {
        /// <summary>
        /// Slides in display order; ViewDidLoad replaces a null or empty list with one localized
        /// placeholder slide, so later code can index it without a count check.
        /// </summary>
        private List<SlideV2> _slides;
        /// <summary>
        /// Position of the current slide in _slides; GoToSlide, InitPadUI and the script position
        /// callback all write it, and CancelSpeech reads it to pick the stop script.
        /// </summary>
        private int _index;
        private SlideV2 _updateSlide;
        private bool _playing;
        /// <summary>
        /// Created lazily for each script action in CalledFromScript(Dictionary) and reset to null
        /// when that action's task finishes, so the next action builds a fresh provider from the
        /// current slide.
        /// </summary>
        private SlideJavascriptProvider _javascriptProvider;
        private IRefresh _caller;
        /// <summary>
        /// Used with THUMBNAIL_SPACING to turn a slide position into a horizontal scroller offset,
        /// one (width + spacing) step per slide.
        /// </summary>
        private int THUMBNAIL_WIDTH;
        private int THUMBNAIL_SPACING;
        private int THUMBNAIL_CORNER_RADIUS;
        /// <summary>
        /// Becomes true on the first layout pass; script calls that arrive before then are retried
        /// until the scroller can be positioned.
        /// </summary>
        private bool _scrollerReady;
        /// <summary>
        /// Cancellation sources of script tasks still running; every access is under lock on the
        /// list, because tasks add and remove entries from thread-pool threads.
        /// </summary>
        private List<CancellationTokenSource> _tokens;
        private string _activeId;
        /// <summary>
        /// When not null on return to the foreground, playback resumes from this point.
        /// </summary>
        private string _pauseAddress;
        /// <summary>
        /// Notification observer handles; they are removed only when the controller is popped or
        /// dismissed.
        /// </summary>
        private NSObject _foregroundObserver, _resignObserver;

        /// <summary>
        /// Designer outlets; ReleaseDesignerOutlets disposes each one and sets it to null.
        /// </summary>
        [Outlet]
        private UIButton btnClose { get; set; }

        [Outlet]
        private UIButton btnGotoEnd { get; set; }

        [Outlet]
        private UIButton btnGotoStart { get; set; }

        [Outlet]
        private UIButton btnNext { get; set; }

        [Outlet]
        private UIButton btnPlay { get; set; }

        [Outlet]
        private UIButton btnPrior { get; set; }

        [Outlet]
        private UIActivityIndicatorView indLoading { get; set; }

        [Outlet]
        private UIView layNext { get; set; }

        [Outlet]
        private UIView layPrior { get; set; }

        [Outlet]
        private UIScrollView layScroll { get; set; }

        [Outlet]
        private UIView layScrollContainer { get; set; }

        [Outlet]
        private UIView laySlides { get; set; }

        [Outlet]
        private UIView laySwipe { get; set; }

        [Outlet]
        private UILabel lblChapter { get; set; }

        [Outlet]
        private UILabel lblSection { get; set; }

        [Outlet]
        private UILabel lblSlide { get; set; }

        [Outlet]
        private WKWebView webView { get; set; }

        /// <summary>
        /// Height reserved for the footer: 10 plus 70 on a phone gives 80, and 10 plus 90 on other
        /// idioms gives 100.
        /// </summary>
        public static int FooterHeight
        {
            get
            {
                var ret = 10;
                if (UserInterfaceIdiomIsPhone) ret += 70;
                else ret += 90;

                return ret;
            }
        }

        private static bool UserInterfaceIdiomIsPhone
        {
            get
            {
                return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
            }
        }

        /// <summary>
        /// Keeps the caller's list and start index as given; validation happens later in
        /// ViewDidLoad, where an empty list is replaced and an out-of-range index falls back to
        /// slide 0.
        /// </summary>
        public AudioSlideVC(List<SlideV2> slides, IRefresh caller, int index = 0)
        {
            _slides = slides;
            _caller = caller;
            _index = index;
            _tokens = new List<CancellationTokenSource>();
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }


        /// <summary>
        /// The observers are registered here, so their removal in ViewWillDisappear assumes
        /// ViewDidLoad has run.
        /// </summary>
        public override void ViewDidLoad()
        {
            try
            {
                SlideV2 slide;
                WireAudio();

                _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification,  HandleAppWillEnterForeground);
                _resignObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillResignActiveNotification, notification => CancelSpeech());

                if ((_slides == null) || (_slides.Count == 0))
                {
                    _slides = new List<SlideV2>();
                    // With the single placeholder slide, NextSlide stops at its bounds check, so
                    // InitPadUI is what shows this slide and sets the buttons after the 3 second
                    // wait.
                    _slides.Add(new SlideV2
                    {
                        Chapter = Strings.Localize("empty.chapter"),
                        Section = Strings.Localize("empty.section"),
                        Name1 = Title,
                        Name2 = Title,
                        Name3 = Title,
                        note1 = Strings.Localize("empty.slide.note0"),
                        note2 = Strings.Localize("empty.slide.note1"),
                        note3 = Strings.Localize("empty.slide.note2")
                    });
                    _index = 0;

                    // Stop Speech and continue in 3 seconds
                    Task delayToContinue = Task.Run(async () =>
                    {
                        InvokeOnMainThread(CancelSpeech);
                        // The wait runs on a thread-pool thread; both UI steps are marshalled to
                        // the main thread because they touch views.
                        await Task.Delay(3000);
                        InvokeOnMainThread(() =>
                        {
                            NextSlide();
                            InitPadUI();
                        });
                    });
                }

                // for OS versions 15.0 and above
                if (UIDevice.CurrentDevice.CheckSystemVersion(15, 0))
                    layScroll.FlashScrollIndicators();

                // Content Mode
                string width, height;
                float mobileWidth, mobileHeight;
                const float smallPortraitWidth = 408;
                const float smallPortraitHeight = 724;
                const float smallLandscapeWidth = 726;
                const float smallLandscapeHeight = 394;
                const float largePortraitWidth = 819;
                const float largePortraitHeight = 1024;
                const float largeLandscapeWidth = 1024;
                const float largeLandscapeHeight = 769;

                width = Preferences.Get("width", "");
                height = Preferences.Get("height", "");

                // Zoom is only adjusted on non-phone devices. A stored size is used only when both
                // preferences parse as floats; otherwise the view's own bounds decide.
                if (!width.Equals("") && !height.Equals("") && float.TryParse(width, out mobileWidth) && float.TryParse(height, out mobileHeight))
                {
                    if (!UserInterfaceIdiomIsPhone)
                    {
                        // The first matching threshold wins. For example, a stored 700 x 800 fails
                        // the first test (700 >= 408 and 800 >= 724) but passes the second (700 <
                        // 726), so the zoom is 726 / 819, about 0.886.
                        if (mobileWidth < smallPortraitWidth || mobileHeight < smallPortraitHeight)
                            webView.ScrollView.SetZoomScale(smallPortraitWidth / largePortraitWidth, true);
                        else if (mobileWidth < smallLandscapeWidth || mobileHeight < smallLandscapeHeight)
                            webView.ScrollView.SetZoomScale(smallLandscapeWidth / largePortraitWidth, true);
                        else if (mobileWidth < largePortraitWidth || mobileHeight < largePortraitHeight)
                            { } // the page's own size: no zoom
                        else if (mobileWidth < largeLandscapeWidth || mobileHeight < largeLandscapeHeight)
                            webView.ScrollView.SetZoomScale(largeLandscapeWidth / largePortraitWidth, true);
                    }
                }
                else if (!UserInterfaceIdiomIsPhone)
                {
                    // Without a stored size, a view narrower than 1024 or shorter than 769 is
                    // zoomed to 1024 / 819, about 1.25.
                    if (View.Bounds.Width < largeLandscapeWidth || View.Bounds.Height < largeLandscapeHeight)
                        webView.ScrollView.SetZoomScale(largeLandscapeWidth / largePortraitWidth, true);
                    else
                        { } // the page's own size: no zoom
                }

                UpdateTopBottomViewVisibilities();
                if (UserInterfaceIdiomIsPhone)
                    NavigationItem.Title = "";

                // Content Setup
                if ((_slides != null) && (_slides.Count > 0))
                {
                    // An index past the end falls back to the first slide rather than throwing.
                    if (_index < _slides.Count)
                        slide = _slides[_index];
                    else
                        slide = _slides[0];

                    if (slide == null)
                    {
                        slide = new SlideV2();
                        slide.Content = Strings.Localize("empty.slide");
                    }

                    // A null slide or blank content is replaced by localized placeholder text, so
                    // the web view never loads an empty document. The change is made on the slide
                    // object itself, not on a copy.
                    if (string.IsNullOrWhiteSpace(slide.Content))
                        slide.Content = Strings.Localize("empty.slide");

                    // The base URL is the bundled AudioNarration.htm resource, so relative
                    // references in the slide HTML resolve against the app bundle.
                    webView.LoadHtmlString(slide.Content, NSBundle.MainBundle.GetUrlForResource("AudioNarration", "htm"));
                }

                // Allow Animation
                NSTimer.CreateScheduledTimer(TimeSpan.FromTicks(35).Seconds, inv =>
                {
                    GoToSlide(_index, false);
                    inv.Dispose();
                });
                // The slide is shown immediately and again from the timer callback; each call
                // first cancels speech, so a repeat does not leave two narrations running.
                GoToSlide(_index, false);
            }
            catch (Exception exception)
            {
                // Any failure during setup is reported to analytics and shown to the user as an
                // alert instead of crashing the controller.
                AnalyticsProvider.ReportError(ExceptionUtil.OnCatch(exception));
                ErrorProvider.DisplayErrorAlert(this, exception.Message, exception);
            }
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();

            // Set on every layout pass; CheckLocation then keeps the scroller in line with the
            // current slide after a size or rotation change.
            _scrollerReady = true;
            CheckLocation(layScroll);
        }

        public override void ViewWillDisappear(bool animated)
        {
            // Stops narration first, then cancels every running script task, so no showSlide
            // callback changes the slide after the view has left the screen.
            CancelSpeech();
            lock (_tokens)
                foreach (var tok in _tokens)
                {
                    if (!tok.IsCancellationRequested)
                        tok.Cancel();
                }

            // Observers stay registered when another controller merely covers this one, so
            // foreground and resign events still reach it when it comes back.
            if (IsMovingFromParentViewController || IsBeingDismissed)
                NSNotificationCenter.DefaultCenter.RemoveObservers(new[] { _foregroundObserver, _resignObserver });
            base.ViewWillDisappear(animated);
        }

        private void HandleAppWillEnterForeground(NSNotification notification)
        {
            if (_pauseAddress != null)
                PlayFromPauseAddress();
        }

        private void SwipeRight()
        {
            PriorSlide(true);
        }

        private void SwipeLeft()
        {
            NextSlide(true);
        }

        /// <summary>
        /// At the last slide this does nothing. Otherwise a swipe by a pro user onto an incomplete
        /// slide also saves a completed copy of that slide, built with the SlideV2 copy
        /// constructor, through WebLauncher before moving.
        /// </summary>
        private void NextSlide(bool swipe = false)
        {
            if (_index >= _slides.Count - 1)
                return;
            CancelSpeech();

            // If we're on a new slide that hasn't been completed,
            // mark it completed if they swiped to get here.
            if (swipe
                && Settings.Shared.IsProUser
                && !_slides[_index + 1].IsComplete)
            {
                var newSlide = new SlideV2(_slides[_index + 1]);
                newSlide.IsComplete = true;
                WebLauncher.Shared.SaveSlide(newSlide);
                // Both branches end on _index + 1; the first one advances the index before calling
                // GoToSlide, the second passes the target index directly.
                ++_index;
                GoToSlide(_index, true);
            }
            else
            {
                GoToSlide(_index + 1, true);
            }
        }

        /// <summary>
        /// The swipe flag is accepted for symmetry with NextSlide but does not change what happens
        /// here; at the first slide the call does nothing.
        /// </summary>
        private void PriorSlide(bool swipe = false)
        {
            if (_index <= 0)
                return;
            CancelSpeech();

            GoToSlide(_index - 1, true);
        }


        /// <summary>
        /// Stops native text-to-speech and resets the play button at once, then asks the page to
        /// run the current slide's stop script. The button is reset again in the callback only when
        /// no error is reported; an error description goes to analytics.
        /// </summary>
        public void CancelSpeech()
        {
	    TextToSpeechProvider.CancelSpeech();
            _playing = false;
	    btnPlay.SetImage(UIImage.FromBundle("Play_btn_1_large.png"), UIControlState.Normal);
            // Uses _slides[_index], so callers that change the index must cancel speech before the
            // index moves, as GoToSlide does.
            webView.EvaluateJavascript(_slides[_index].StopString, (response, error) =>
            {
                if ((error != null) && !string.IsNullOrWhiteSpace(error.Description))
                {
                    AnalyticsProvider.ReportError(new Exception(error.Description));
                }
                else
                {
		    _playing = false;
		    btnPlay.SetImage(UIImage.FromBundle("Play_btn_1_large.png"), UIControlState.Normal);
                }
            });
        }

        // The slide index and collor should have been set by the
        // caller before getting here.
        private void ShowSlide()
        {
            lblSlide.Text = _slides[_index].Name1;
            lblSection.Text = _slides[_index].Section;
            lblChapter.Text = _slides[_index].Chapter;
            if (_slides[_index].Color != null)
            {
                lblSlide.TextColor = _slides[_index].Color;
                lblSection.TextColor = _slides[_index].Color;
                lblChapter.TextColor = _slides[_index].Color;
            }

            webView.LoadHtmlString(_slides[_index].Content, NSBundle.MainBundle.GetUrlForResource("AudioNarration", "htm"));
	    // The speech provider is given the web view and the slide's reading direction after the
	    // new HTML load starts, so narration targets the page now being shown.
	    TextToSpeechProvider.SetWebview(webView);
	    TextToSpeechProvider.SetScrolling(_slides[_index].LeftToRight);
        }

        /// <summary>
        /// The order matters: speech is cancelled while _index still points at the old slide, and
        /// the scroller moves 200 ms later when animated.
        /// </summary>
        private void GoToSlide(int idx, bool animated = false)
        {
            CancelSpeech();
            var delay = animated ? 200 : 0;
            CheckLocation(layScroll, delay);
            _index = idx;
            ShowSlide();

            // For example, with 5 slides and idx 4, the start button is enabled (4 > 0) and the
            // end button is disabled (4 < 4 is false).
            btnGotoStart.Enabled = idx > 0;
            btnGotoEnd.Enabled = idx < _slides.Count - 1;
            // Guests can always play; other users can play only a slide already marked complete.
            if (Settings.Shared.IsGuestUser) btnPlay.Enabled = true;
            else btnPlay.Enabled = _slides[_index].IsComplete;
        }

        /// <summary>
        /// Resets to the first slide without cancelling speech; it is called right after the
        /// placeholder path has already cancelled it.
        /// </summary>
        private void InitPadUI()
        {
            AnalyticsProvider.TrackUsage(ScenePath, "InitPadUI");
            CheckLocation(layScroll);
            _index = 0;
            ShowSlide();

            btnGotoStart.Enabled = false;
            btnGotoEnd.Enabled = (_slides.Count > 1);
            if (Settings.Shared.IsGuestUser) btnPlay.Enabled = true;
            else btnPlay.Enabled = _slides[_index].IsComplete;
        }

        public void CalledFromScript(string args)
        {
        }


        /// <summary>
        /// The command is matched without regard to case, and unknown commands are ignored.
        /// </summary>
        public void CalledFromScript(string cmd, string args)
        {
            switch (cmd.ToLower())
            {
                case "backbutton":
                    BackToLandingPage();
                    break;
                case "clickslide":
                    // args must be a decimal integer; Int32.Parse throws FormatException or
                    // OverflowException otherwise.
                    GoToSlide(Int32.Parse(args));
                    break;
                case "contentextractor":
                    ExtractContents(args);
                    break;
            }
        }

        public void CalledFromScript(Dictionary<string, string> args)
        {
            AnalyticsProvider.TrackUsage(ScenePath, "CalledFromScript");
            // Until the first layout pass the call is postponed one second at a time and
            // re-entered on the main thread, possibly more than once.
            if (!_scrollerReady)
            {
                // Try again in 1 second
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    InvokeOnMainThread(() => CalledFromScript(args));
                });
            }
            else
            {
                var tokenSource = new CancellationTokenSource();
                layScroll.ContentOffset = new CGPoint(200.0F, layScroll.ContentOffset.Y);

                // Change the slide based on the position reported by the script
                Action<double> showSlide = (double input) =>
                {
                    this.InvokeOnMainThread(() =>
                    {
                        var total = _slides.Count;
                        double n = input;

                        if (n >= total)
                            n = total - 1;
                        else if (n < 0) n = 0;

                        // The index truncates, but the offset uses the unrounded value: with a
                        // width of 100, a spacing of 10 and an input of 2.7, the index is 2 and
                        // the scroller offset is 297.
                        _index = (int) n;
                        layScroll.ContentOffset = new CGPoint((THUMBNAIL_WIDTH + THUMBNAIL_SPACING) * (nfloat) n, layScroll.ContentOffset.Y);

                        ShowSlide();

                        btnGotoStart.Enabled = (_index > 0);
                        if (Settings.Shared.IsGuestUser) btnPlay.Enabled = (_index < _slides.Count - 1);
                        else btnPlay.Enabled = ((_index < _slides.Count - 1) && _slides[_index + 1].IsComplete);
                    });
                };

                // Run the slide provider
                SlideJavascriptProvider.SlideAction action = new SlideJavascriptProvider.SlideAction(args);
                if (action != null)
                {
                    // The token is registered before the task starts, so ViewWillDisappear can
                    // cancel it at any point while the task runs.
                    lock (_tokens) _tokens.Add(tokenSource);
                    Task task = Task.Run(async () =>
                    {
                        if ((action.origin != null) && (action.origin.Comprehension != null))
                        {
                            if (_javascriptProvider == null)
                            {
                                _javascriptProvider = new SlideJavascriptProvider(_slides[_index].Comprehensions, tokenSource.Token); // create the provider
                                _javascriptProvider.showSlide += showSlide; // assign the delegate
                            }
                            if (action.value1 < action.value2)
                                await _javascriptProvider.Revealing(action); // wait for the task to finish
                            else
                                await _javascriptProvider.Hiding(action);
                        }
                        else if ((action.origin != null) && (action.origin.Spatial != null))
                        {
                            if (_javascriptProvider == null)
                            {
                                _javascriptProvider = new SlideJavascriptProvider(_slides[_index].Spatials, tokenSource.Token); // create the provider
                                _javascriptProvider.showSlide += showSlide; // assign the delegate
                            }
                            await _javascriptProvider.Rotating(action); // wait for the task to finish
                        }
                        else if ((action.origin != null) && (action.origin.Procedural != null))
                        {
                            if (_javascriptProvider == null)
                            {
                                _javascriptProvider = new SlideJavascriptProvider(_slides[_index].Procedurals, tokenSource.Token); // create the provider
                                _javascriptProvider.showSlide += showSlide; // assign the delegate
                            }
                            await _javascriptProvider.Zooming(action);
                        }
                        // Cleared after the awaited step completes, and the token is then
                        // unregistered.
                        _javascriptProvider = null;
                        lock (_tokens) _tokens.Remove(tokenSource);
                    });
                }
            }
        }

        /// <summary>
        /// The null checks make this a no-op for any outlet already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (btnClose != null)
            {
                btnClose.Dispose();
                btnClose = null;
            }

            if (btnGotoEnd != null)
            {
                btnGotoEnd.Dispose();
                btnGotoEnd = null;
            }

            if (btnGotoStart != null)
            {
                btnGotoStart.Dispose();
                btnGotoStart = null;
            }

            if (btnNext != null)
            {
                btnNext.Dispose();
                btnNext = null;
            }

            if (btnPlay != null)
            {
                btnPlay.Dispose();
                btnPlay = null;
            }

            if (btnPrior != null)
            {
                btnPrior.Dispose();
                btnPrior = null;
            }

            if (indLoading != null)
            {
                indLoading.Dispose();
                indLoading = null;
            }

            if (layNext != null)
            {
                layNext.Dispose();
                layNext = null;
            }

            if (layPrior != null)
            {
                layPrior.Dispose();
                layPrior = null;
            }

            if (layScroll != null)
            {
                layScroll.Dispose();
                layScroll = null;
            }

            if (layScrollContainer != null)
            {
                layScrollContainer.Dispose();
                layScrollContainer = null;
            }

            if (laySlides != null)
            {
                laySlides.Dispose();
                laySlides = null;
            }

            if (laySwipe != null)
            {
                laySwipe.Dispose();
                laySwipe = null;
            }

            if (lblChapter != null)
            {
                lblChapter.Dispose();
                lblChapter = null;
            }

            if (lblSection != null)
            {
                lblSection.Dispose();
                lblSection = null;
            }

            if (lblSlide != null)
            {
                lblSlide.Dispose();
                lblSlide = null;
            }

            if (webView != null)
            {
                webView.Dispose();
                webView = null;
            }
        }
    }
}
