/*
 * Shows one course slide at a time as HTML in a web view, with chapter, section and slide numbers
 * above it and a horizontal strip of thumbnails below. The slides come in through the constructor;
 * layout sizes the strip once, and GoToSlide then scrolls the strip and loads the decoded HTML.
 * Swipes step through the slides with wraparound. A slide whose song path contains
 * "audio_narrations" is handed to App.SetSlide after popping to the root controller instead of
 * being shown here. Messages from page script arrive through the CalledFromScript overloads and
 * either select a slide, toggle play and pause, or seek ReferencePlayer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Foundation;
using CoreGraphics;
using UIKit;
using WebKit;
using CourseEngine;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using LANDELIN.iOS.Providers;
using LANDELIN.iOS.Utils;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{
    public partial class AudioReferenceVC : UIViewController, IJavascriptListener
    {
        /// <summary>
        /// Only slides with non-empty Data are kept, so every index into this list has HTML to
        /// decode.
        /// </summary>
        private List<ReferenceV2> _slides;
        /// <summary>
        /// Current position in _slides. NextSlide and PriorSlide wrap it around, and the
        /// constructor clamps it.
        /// </summary>
        private int _index;
        private ReferenceV2 _updateSlide;
        /// <summary>
        /// Play state as this controller last set it. It is flipped on "playPauseAudio" and forced
        /// on before a seek.
        /// </summary>
        private bool _playing;
        private SlideJavascriptProvider _javascriptProvider;
        private IRefresh _caller;
        /// <summary>
        /// Set in ViewDidLoad by device idiom and used for both the content size of the strip and
        /// the scroll offsets.
        /// </summary>
        private int THUMBNAIL_WIDTH;
        private int THUMBNAIL_SPACING;
        private int THUMBNAIL_CORNER_RADIUS;
        /// <summary>
        /// Stops the strip from being re-measured on every layout pass. Slide changes that leave
        /// this controller reset it to false.
        /// </summary>
        private bool _scrollerReady;
        private List<CancellationTokenSource> _tokens;
        private string _activeId;
        private string _pauseAddress;
        /// <summary>
        /// Token from AddObserver in ViewWillAppear, which ViewWillDisappear needs to remove the
        /// same registration.
        /// </summary>
        private NSObject _foregroundObserver;
        private UISwipeGestureRecognizer _swipeLeft, _swipeRight;

        /// <summary>
        /// Phone gives 212 + 18 = 230 points and pad gives 124 + 18 = 142. The idiom is read once
        /// when the static property is initialised.
        /// </summary>
        public static int FooterHeight { get; } = (UserInterfaceIdiomIsPhone ? 212 : 124) + 18;
        static bool UserInterfaceIdiomIsPhone { get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; } }

        public AudioReferenceVC(List<ReferenceV2> slides, IRefresh caller, int index = 0)
        {
            _caller = caller;
            _slides = slides.Where(s => !string.IsNullOrEmpty(s.Data)).ToList(); // filter bad slides
            // An index outside the filtered range falls back to the first slide. For example,
            // index 7 with 5 kept slides gives 0.
            _index = index >= _slides.Count || index < 0 ? 0 : index;

            Title = App.Localize("Reference");

            StopNarration();
            NavigationItem.HidesBackButton = true;
            if (NavigationController != null)
            {
                NavigationController.NavigationBar.SetBackgroundImage(new UIImage(), UIBarMetrics.Default);
                NavigationController.NavigationBar.ShadowImage = new UIImage();
                NavigationController.NavigationBar.BarTintColor = App.GetColor("AccentColor");
                NavigationController.NavigationBar.TintColor = UIColor.White;
                NavigationController.NavigationBar.TitleTextAttributes = new UIStringAttributes { ForegroundColor = UIColor.White };
            }
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        #region View Controller Life Cycle

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            THUMBNAIL_WIDTH = UserInterfaceIdiomIsPhone ? 30 : 50;
            THUMBNAIL_SPACING = UserInterfaceIdiomIsPhone ? 4 : 8;
            THUMBNAIL_CORNER_RADIUS = UserInterfaceIdiomIsPhone ? 3 : 4;
            _scrollerReady = false;
            _tokens = new List<CancellationTokenSource>();

            InitPadUI();
            WireAudio();
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            NavigationItem.Title = App.Localize("Reference");

            // Added on every appearance and removed in ViewWillDisappear, so registrations stay
            // paired.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);

            // The ??= creates each recognizer once and reuses it on later appearances. A left
            // swipe moves forward and a right swipe moves back.
            laySwipe.AddGestureRecognizer(_swipeLeft ??= new UISwipeGestureRecognizer(SwipeLeft) { Direction = UISwipeGestureRecognizerDirection.Left });
            laySwipe.AddGestureRecognizer(_swipeRight ??= new UISwipeGestureRecognizer(SwipeRight) { Direction = UISwipeGestureRecognizerDirection.Right });
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();

            // Layout can run many times, but the strip sizing and first GoToSlide should happen
            // once per reset of _scrollerReady.
            if (_scrollerReady)
                return;

            _scrollerReady = true;

            var frame = layScroll.Frame;
            // One spacing sits before each thumbnail plus one after the last. For example, 5
            // slides on phone give 30*5 + 4*6 = 174, and 4 more is added for the container and
            // content size.
            var width = THUMBNAIL_WIDTH * _slides.Count + THUMBNAIL_SPACING * (_slides.Count + 1);
            var height = frame.Height - 4;
            layScrollContainer.Frame = new CGRect(0, 0, width + 4, height + 4);
            layScroll.ContentSize = new CGSize(width + 4, height + 4);

            // Runs here rather than in ViewDidLoad because the position math needs the final frame
            // of layScroll.
            GoToSlide(_index);
        }

        public override void ViewWillDisappear(bool animated)
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
            base.ViewWillDisappear(animated);

            CancelSpeech();
        }

        void HandleAppWillEnterForeground(NSNotification notification)
        {
            // Reloads the current slide's HTML and scroll position when the app returns to the
            // foreground.
            GoToSlide(_index);
        }

        #endregion

        #region Interface Orientation

        void SwipeRight()
        {
            PriorSlide(true);
        }

        void SwipeLeft()
        {
            NextSlide(true);
        }

        #endregion

        #region View Pager Events

        void NextSlide(bool swipe = false)
        {
            // Stepping past the last slide wraps to the first.
            if (++_index >= _slides.Count)
                _index = 0;

            // Narration slides leave this screen. The reset flag makes the strip re-measure on the
            // next layout pass if this controller lays out again.
            if (_slides[_index].SongPath.Contains("audio_narrations"))
            {
                _scrollerReady = false;
                NavigationController.PopToRootViewController(false);
                App.SetSlide(this, _slides[_index].Id, false);
            }
            else
                GoToSlide(_index, true);
        }

        void PriorSlide(bool swipe = false)
        {
            // Stepping before the first slide wraps to the last.
            if (--_index < 0)
                _index = _slides.Count - 1;

            if (_slides[_index].SongPath.Contains("audio_narrations"))
            {
                _scrollerReady = false;
                NavigationController.PopToRootViewController(false);
                App.SetSlide(this, _slides[_index].Id, false);
            }
            else
                GoToSlide(_index, true);
        }
        #endregion

        public void CancelSpeech()
        {
            StopNarration();
        }

        private void ShowSlide()
        {
            var slide = _slides[_index];

            int chapter = slide.Chapter;
            int subchapter = slide.Subchapter;
            int index = slide.Index;

            // GoToSlide below sets these labels again and turns the chapter and section labels
            // gray, so the gray colour is what remains after both run.
            lblChapter.Text = "" + (chapter + 1) + "";
            lblSection.Text = "" + (subchapter + 1) + "";
            lblSlide.Text = "" + (index + 1) + "";

            lblChapter.TextColor = App.GetColor("lbl.text.header.accent");
            lblSection.TextColor = App.GetColor("lbl.text.header.accent");

            GoToSlide(_index);
        }

        private void GoToSlide(int idx, bool animated = false)
        {
            _index = idx;

            var frame = layScroll.Frame;
            // This is the left edge of thumbnail idx. On phone with idx 2 it is 2*(30+4) + 4 = 72,
            // and the thumbnail centre is 72 + 30/2 = 87 (integer halving).
            var offset = _index * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING) + THUMBNAIL_SPACING;
            var center = (float)layScroll.Frame.Width / 2;
            var position = (float)offset + THUMBNAIL_WIDTH / 2;
            var y = 0;
            // Offsetting by the thumbnail centre minus half the visible width puts that thumbnail
            // in the middle. With a 300-point strip the x offset is 87 - 150 = -63.
            layScroll.SetContentOffset(new CGPoint(position - center, y), animated);

            InvokeOnMainThread(async () =>
            {
                // When animated, the labels and page change wait 400 ms so the strip scroll can
                // play first.
                var delay = animated ? 400 : 0;
                await Task.Delay(delay);

                // The lambda reads _index when it runs, not idx. A navigation during the delay
                // therefore loads the newer slide.
                int chapter = _slides[_index].Chapter;
                int subchapter = _slides[_index].Subchapter;
                int slide = _slides[_index].Index;

                lblChapter.Text = "" + (chapter + 1) + "";
                lblSection.Text = "" + (subchapter + 1) + "";
                lblSlide.Text = "" + (slide + 1) + "";

                lblChapter.TextColor = UIColor.Gray;
                lblSection.TextColor = UIColor.Gray;

                // Data holds Base64 text whose bytes are UTF-8 HTML.
                var html = Encoding.UTF8.GetString(Convert.FromBase64String(_slides[_index].Data));
                webView.LoadHtmlString(html, new NSUrl(@"", true));
            });
        }

        /// <summary>
        /// Applies fonts by device idiom, then idiom-independent colours for the footer and the
        /// title colour for each button state.
        /// </summary>
        private void InitPadUI()
        {
            // phone
            if (UserInterfaceIdiomIsPhone)
            {
                lblChapter.Font = App.GetFont("lbl.phone.header");
                lblChapter.TextColor = App.GetColor("lbl.text.header.accent");

                lblSection.Font = App.GetFont("lbl.phone.header");
                lblSection.TextColor = App.GetColor("lbl.text.header.accent");

                lblSlide.Font = App.GetFont("lbl.phone.header");
                lblSlide.TextColor = App.GetColor("lbl.text.header.accent");

                btnGotoStart.Font = App.GetFont("btn.phone.control.action");
                btnPrior.Font = App.GetFont("btn.phone.control.action");
                btnNext.Font = App.GetFont("btn.phone.control.action");
                btnGotoEnd.Font = App.GetFont("btn.phone.control.action");
                btnPlay.Font = App.GetFont("btn.phone.control.action");

                // pad
            }
            else
            {
                lblChapter.Font = App.GetFont("lbl.pad.header");
                lblChapter.TextColor = App.GetColor("lbl.text.header.accent");

                lblSection.Font = App.GetFont("lbl.pad.header");
                lblSection.TextColor = App.GetColor("lbl.text.header.accent");

                lblSlide.Font = App.GetFont("lbl.pad.header");
                lblSlide.TextColor = App.GetColor("lbl.text.header.accent");

                btnGotoStart.Font = App.GetFont("btn.pad.control.action");
                btnPrior.Font = App.GetFont("btn.pad.control.action");
                btnNext.Font = App.GetFont("btn.pad.control.action");
                btnGotoEnd.Font = App.GetFont("btn.pad.control.action");
                btnPlay.Font = App.GetFont("btn.pad.control.action");
            }

            // footer
            layScroll.BackgroundColor = App.GetColor("lay.previews");
            laySlides.BackgroundColor = App.GetColor("lay.previews");

            btnGotoStart.SetTitleColor(App.GetColor("btn.text.control.action"), UIControlState.Normal);
            btnGotoStart.SetTitleColor(App.GetColor("btn.text.control.action.pressed"), UIControlState.Highlighted);
            btnGotoStart.SetTitleColor(App.GetColor("btn.text.control.action.selected"), UIControlState.Selected);
            btnGotoStart.SetTitleColor(App.GetColor("btn.text.control.action.disabled"), UIControlState.Disabled);

            btnPrior.SetTitleColor(App.GetColor("btn.text.control.action"), UIControlState.Normal);
            btnPrior.SetTitleColor(App.GetColor("btn.text.control.action.pressed"), UIControlState.Highlighted);
            btnPrior.SetTitleColor(App.GetColor("btn.text.control.action.selected"), UIControlState.Selected);
            btnPrior.SetTitleColor(App.GetColor("btn.text.control.action.disabled"), UIControlState.Disabled);

            btnNext.SetTitleColor(App.GetColor("btn.text.control.action"), UIControlState.Normal);
            btnNext.SetTitleColor(App.GetColor("btn.text.control.action.pressed"), UIControlState.Highlighted);
            btnNext.SetTitleColor(App.GetColor("btn.text.control.action.selected"), UIControlState.Selected);
            btnNext.SetTitleColor(App.GetColor("btn.text.control.action.disabled"), UIControlState.Disabled);

            btnGotoEnd.SetTitleColor(App.GetColor("btn.text.control.action"), UIControlState.Normal);
            btnGotoEnd.SetTitleColor(App.GetColor("btn.text.control.action.pressed"), UIControlState.Highlighted);
            btnGotoEnd.SetTitleColor(App.GetColor("btn.text.control.action.selected"), UIControlState.Selected);
            btnGotoEnd.SetTitleColor(App.GetColor("btn.text.control.action.disabled"), UIControlState.Disabled);

            btnPlay.SetTitleColor(App.GetColor("btn.text.control.action"), UIControlState.Normal);
            btnPlay.SetTitleColor(App.GetColor("btn.text.control.action.pressed"), UIControlState.Highlighted);
            btnPlay.SetTitleColor(App.GetColor("btn.text.control.action.selected"), UIControlState.Selected);
            btnPlay.SetTitleColor(App.GetColor("btn.text.control.action.disabled"), UIControlState.Disabled);

            layPrior.BackgroundColor = App.GetColor("lay.slides");
            layNext.BackgroundColor = App.GetColor("lay.slides");
        }

        public void CalledFromScript(string args)
        {
            // Removes the command prefix so a payload forwarded by the two-argument overload and a
            // raw one are handled alike.
            args = args.Replace("closeSlideVC", "");
            // A pipe-separated payload is read as slide coordinates. component[1] is the middle
            // value, and long.Parse throws if any used part is not an integer.
            if (args.Contains("|"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var component = args.Split('|');
                    // The current slide id and chapter are saved to shared state before the
                    // navigator is asked to select the new slide.
                    AudioReferenceState.DefaultSlideId = _slides[_index].Id;
                    AudioReferenceState.DefaultChapter = _slides[_index].Chapter;
                    AudioReferenceState.CourseNavigator.SelectSlide(this, long.Parse(component.First()), long.Parse(component[1]), long.Parse(component.Last()));
                });
            }
            else if (args == "playPauseAudio")
            {
                // Each message flips the state. The script calls are guarded so a page without
                // play or pause functions does not error.
                _playing = !_playing;
                if (_playing)
                    ExecuteJavascriptFunction("if (play) { play(); }");
                else
                    ExecuteJavascriptFunction("if (pause) { pause(); }");
            }
            else if (args.Contains("setTime") && AudioReferenceState.IsFullscreen)
            {
                var components = args.Split('|');
                // The time arrives in milliseconds and is parsed with invariant culture, so "." is
                // the decimal mark. For example, "setTime|1500" becomes 1.5 seconds.
                var time = double.Parse(components.Last(), CultureInfo.InvariantCulture) / 1000;

                ReferencePlayer.ResetPosition();

                // Seeking always leaves the page in the playing state, so a paused page is told to
                // play first.
                if (!_playing)
                {
                    _playing = !_playing;
                    ExecuteJavascriptFunction("if (play) { play(); }");
                }

                ReferencePlayer.Play(TimeSpan.FromSeconds(time));
            }
        }

        private void ExecuteJavascriptFunction(string script)
        {
            // Runs the script synchronously in webView through the provider, so the call returns
            // after the provider does.
            _javascriptProvider.ExecuteJavascriptFunctionSync(webView, script);
        }

        public void CalledFromScript(string cmd, string args)
        {
            // Only "closeSlideVC" commands are forwarded, and their args go through the
            // single-string handler.
            if (cmd == "closeSlideVC")
                CalledFromScript(args);
        }

        public void CalledFromScript(Dictionary<string, string> args)
        {
        }
    }
}
