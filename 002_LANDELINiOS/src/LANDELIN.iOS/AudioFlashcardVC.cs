/*
 * Drives a flashcard deck screen that shows one slide at a time in a web view, with a row of
 * thumbnails, navigation buttons, swipe gestures and text-to-speech. The constructor stores the
 * slide list and starting index. Layout sizes the thumbnail strip from the slide count, and the
 * first layout pass wires up every control. Navigation methods move _index and call ShowSlide,
 * which redraws the labels and card. Script events from the slide page arrive through the
 * CalledFromScript overloads and either open modals, speak slide text or jump to other slides by
 * id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Timers;
using Xamarin.Essentials;
using AVFoundation;
using CoreGraphics;
using CourseEngine.Core;
using CourseEngine.Core.Enums;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using LANDELIN.Core;
using LANDELIN.iOS.Helpers;
using LANDELIN.iOS.Providers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    public partial class AudioFlashcardVC : UIViewController, IJavascriptListener
    {

        static public int FooterHeight { get; } = 116;
        static bool UserInterfaceIdiomIsPhone { get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; } }

        /// <summary>
        /// Deck in display order; _index points into it and thumbnail tags hold indexes into it, so
        /// reordering it also changes which slide a thumbnail opens.
        /// </summary>
        List<QuestionV2> _slides;
        int _index;
        /// <summary>
        /// When true, running past the last slide stops playback instead of offering a retry.
        /// </summary>
        bool _fixed;
        /// <summary>
        /// Slide most recently read by the playSound and answerSound script handlers.
        /// </summary>
        QuestionV2 _updateSlide;
        AudioSpeakTypes _speakType = AudioSpeakTypes.Stop;
        /// <summary>
        /// Toggled only by the play button; decides whether the next tap starts or stops speech.
        /// </summary>
        bool _playing;

        SlideJavascriptProvider _javascriptProvider;
        IRefresh _caller;
        string _pauseAddress;

        public enum AudioSpeakTypes { Question, Answer, Stop }

        int THUMBNAIL_WIDTH;
        int THUMBNAIL_SPACING;
        int THUMBNAIL_CORNER_RADIUS;

        /// <summary>
        /// Guards InitPadUI so handlers and thumbnails are added once; it is reset only when the
        /// screen leaves its parent or is dismissed.
        /// </summary>
        bool _scrollerReady;

        List<System.Threading.CancellationTokenSource> _tokens;

        string _activeId;
        NSObject _foregroundObserver;

        // Constructor
        public AudioFlashcardVC(List<QuestionV2> slides, IRefresh caller, int index = 0, bool isFixed = false) : base()
        {
            _tokens = new List<System.Threading.CancellationTokenSource>();
            _slides = slides;
            _index = index;
            _fixed = isFixed;
            _caller = caller;

            // Phone thumbnails are wider (44) with larger corners (4) than pad ones (30 and 3);
            // spacing is 3 on both.
            THUMBNAIL_WIDTH = UserInterfaceIdiomIsPhone ? 44 : 30;
            THUMBNAIL_SPACING = 3;
            THUMBNAIL_CORNER_RADIUS = UserInterfaceIdiomIsPhone ? 4 : 3;

            _scrollerReady = false;
        }

        public override void DidReceiveMemoryWarning()
        {
            // Releases the view if it doesn't have a superview.
            base.DidReceiveMemoryWarning();
        }

        #region Lifecycle
        // Init when view Did Load
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // The provider binds the web view to this controller, which receives script events
            // through the IJavascriptListener overloads.
            _javascriptProvider = new SlideJavascriptProvider(webView, this);
            _javascriptProvider.Localhost.AddEventListener(this, "zoomImage");
            // The token is kept so the observer can be removed in ViewWillDisappear.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);
        }
        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();

            laySlides.Frame = GetLayoutFrame();
            // Strip width is one thumbnail plus spacing per slide, e.g. 10 slides on a phone give
            // 10 × (44 + 3) = 470; Post slides are counted even though they get no thumbnail.
            string scrollW = (_slides.Count * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING)).ToString();
            // The scroll view frame, its content size and the container all take the same width,
            // so the container is never wider than the scrollable area.
            layScroll.Frame = new CoreGraphics.CGRect(layScroll.Frame.X, layScroll.Frame.Y, (nfloat)(double.Parse(scrollW, System.Globalization.NumberStyles.AllowThousands, new System.Globalization.NumberFormatInfo())), layScroll.Frame.Height);
            layScroll.LayoutIfNeeded();
            layScroll.ContentSize = new CoreGraphics.CGSize((nfloat)(double.Parse(scrollW, System.Globalization.NumberStyles.AllowThousands, new System.Globalization.NumberFormatInfo())), layScroll.Frame.Height);
            layScrollContainer.Frame = new CoreGraphics.CGRect(layScrollContainer.Frame.X, layScrollContainer.Frame.Y, (nfloat)(double.Parse(scrollW, System.Globalization.NumberStyles.AllowThousands, new System.Globalization.NumberFormatInfo())), layScrollContainer.Frame.Height);
            layScrollContainer.LayoutIfNeeded();
            // Thumbnails depend on layScrollContainer's height, so they are built only after the
            // first layout has sized it.
            if (!_scrollerReady) InitPadUI();
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);
            // ClosePage runs on every disappearance, but observer removal and the reset of
            // _scrollerReady happen only when the screen is actually leaving.
            this.ClosePage();
            if (IsMovingFromParentViewController || IsBeingDismissed)
            {
                _scrollerReady = false;
                NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
            }
        }

        /// <summary>
        /// On return from background, every pending cancellation source is cancelled and the list
        /// emptied before speech state is reset and the page is closed.
        /// </summary>
        void HandleAppWillEnterForeground(NSNotification notification)
        {
            foreach (System.Threading.CancellationTokenSource cts in _tokens)
            {
                cts.Cancel();
            }
            _tokens.Clear();
            CancelSpeech();
            ClosePage();
        }
        #endregion

        /// <summary>
        /// Reads the current slide's question aloud only when audio is in playlist mode; in other
        /// modes pressing play changes the button image and nothing more.
        /// </summary>
        void SetPlaying()
        {
            if (EngineSetup.AudioUse == AudioUse.Playlist)
                SpeakText(_slides[_index].Question.Text, _slides[_index].Id);
        }
        void SwipeRight()
        {
            this.PriorSlide(true);
        }
        void SwipeLeft()
        {
            this.NextSlide(true);
        }
        void NextSlide(bool swipe = false)
        {
            // Swipes are ignored on pad, where the Next and Prior buttons are the navigation path.
            if (swipe && !UserInterfaceIdiomIsPhone)
                return;
            // _index is incremented before the check, so past the last slide it equals
            // _slides.Count and ShowSlide is not called.
            if (++_index >= _slides.Count)
            {
                if (_fixed)
                    this.StopPlaying();
                else
                { 
                    // The completion prompt is shown on the main thread; what follows depends on
                    // the callback from GetTryAgainPermissionCallback.
                    InvokeOnMainThread(async () => 
                    {
                        await Messenger.GetUserPermission("Flashcard Completed!", "Would you like to try this Flashcard again?", GetTryAgainPermissionCallback());
                        
                    });
                }
            }
            else
                this.ShowSlide();
        }
        void PriorSlide(bool swipe = false)
        {
            if (swipe && !UserInterfaceIdiomIsPhone)
                return;
            // Stepping back from the first slide stays at index 0 and redraws that slide.
            if (--_index <= 0)
                _index = 0;
            this.ShowSlide();
        }


        public void CancelSpeech()
        {
            // Only resets the speak mode; the play button state and _playing are left as they are.
            this._speakType = AudioSpeakTypes.Stop;
        }

        void ShowSlide()
        {
            // Speech mode is reset before the new slide is drawn, so a slide change ends the
            // Question/Answer mode set by the script handlers.
            this.CancelSpeech();

            var slide = _slides[_index];

            lblSlide.Text = slide.Name;
            // The section label is hidden for an empty Tags string and gets an empty text.
            var tags = slide.Tags.Length > 0;
            lblSection.Hidden = !tags;
            PlaceLabel((int)lblSlide.Frame.X, (int)lblSlide.Frame.Width, lblSection, tags ? slide.Tags : "");
            this.ShowCard(this.webView);
        }

        void GoToSlide(int idx, bool animated = false)
        {
            // Only the upper bound is clamped, so an index past the end lands on the last slide.
            if (idx >= _slides.Count) idx = _slides.Count - 1;
            _index = idx;
            this.ShowSlide();
        }

        void InitPadUI()
        {
            // Set first so a later layout pass during this setup cannot run it again.
            _scrollerReady = true;
            //Get Shuffle Image
            string shuffleTitle = UserInterfaceIdiomIsPhone ? "SHUFFLE" : "Shuffle";
            UIColor shuffleColor = UIColor.White;

            btnGotoStart.TouchUpInside += delegate
            {
                GoToSlide(0, true);
            };

            btnGotoEnd.TouchUpInside += delegate
            {
                GoToSlide(_slides.Count - 1, true);
            };


            btnPrior.TouchUpInside += delegate
            {
                PriorSlide();
            };

            btnNext.TouchUpInside += delegate
            {
                NextSlide();
            };


            // The image shows what the next tap will do: SpeakStop while playing, SpeakOn while
            // stopped.
            btnPlay.TouchUpInside += delegate
            {
                if (_playing)
                {
                    btnPlay.SetImage(UIImage.FromBundle("SpeakOn"), UIControlState.Normal);
                    CancelSpeech();
                    _playing = false;
                    _speakType = AudioSpeakTypes.Stop;
                }
                else
                {
                    btnPlay.SetImage(UIImage.FromBundle("SpeakStop"), UIControlState.Normal);
                    _playing = true;
                    SetPlaying();
                }
            };

            btnClose.TouchUpInside += delegate
            {
                ButtonSound.Play(ButtonSound.BTN_CLOSE);
                ClosePage();
            };
            btnClose.Hidden = false;

            btnShuffle.SetTitle(shuffleTitle, UIControlState.Normal);
            btnShuffle.SetTitleColor(shuffleColor, UIControlState.Normal);
            btnShuffle.TouchUpInside += delegate
            {
                Shuffle();
            };

            laySwipe.Hidden = !UserInterfaceIdiomIsPhone;
            laySwipe.Layer.CornerRadius = 16;


            // Right and down swipes go back and up and left swipes go forward; on pad both are
            // ignored by PriorSlide and NextSlide.
            UISwipeGestureRecognizer swipeRight = new UISwipeGestureRecognizer(SwipeRight);
            swipeRight.Direction = UISwipeGestureRecognizerDirection.Down | UISwipeGestureRecognizerDirection.Right;
            UISwipeGestureRecognizer swipeLeft = new UISwipeGestureRecognizer(SwipeLeft);

            swipeLeft.Direction = UISwipeGestureRecognizerDirection.Up | UISwipeGestureRecognizerDirection.Left;

            this.View.AddGestureRecognizer(swipeRight);
            this.View.AddGestureRecognizer(swipeLeft);

            // These are hidden on phone here, but the thumbnail block below makes both visible
            // again when it ends.
            btnNext.Hidden = UserInterfaceIdiomIsPhone;
            btnPrior.Hidden = UserInterfaceIdiomIsPhone;

            btnPrior.Layer.CornerRadius = 16;
            btnNext.Layer.CornerRadius = 16;

            layNext.Layer.CornerRadius = 16;
            layPrior.Layer.CornerRadius = 8;
            laySwipe.Layer.CornerRadius = 8;

            btnClose.Layer.CornerRadius = 30;

            InvokeOnMainThread(() =>
            {
                // Each thumbnail starts one spacing after the previous one's right edge, e.g. on a
                // phone the first sits at x = 3 and the second at 3 + 44 + 3 = 50.
                CGRect lastFrame = new CGRect(0, 0, 0, 0);
                for (int idx = 0; idx < _slides.Count; idx++)
                {
                    var slide = _slides[idx];
                    // Post slides get no thumbnail, but idx still counts them, so tags stay equal
                    // to positions in _slides.
                    if (slide.Layout == SlideLayout.Post) continue;

                    UIView container = new UIView();
                    container.Layer.BorderWidth = UserInterfaceIdiomIsPhone ? 1.5f : 1f;
                    container.Layer.BorderColor = UIColor.White.CGColor;
                    container.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                    container.Frame = new CGRect(THUMBNAIL_SPACING + lastFrame.Right, 16, THUMBNAIL_WIDTH, layScrollContainer.Frame.Height - 74);
                    UIScrollView scrollView = new UIScrollView();
                    scrollView.Frame = new CGRect(-1, -1, container.Frame.Width + 1, container.Frame.Height + 1);
                    scrollView.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                    scrollView.BackgroundColor = UIColor.Clear;
                    scrollView.Alpha = 1.0f;
                    // The tag, not the thumbnail's position in the strip, picks the slide on tap,
                    // which keeps taps right when Post slides are skipped.
                    scrollView.Tag = idx;
                    UITapGestureRecognizer imageTap = new UITapGestureRecognizer((gesture) =>
                    {
                        ButtonSound.Play(ButtonSound.BTN_NAV);
                        GoToSlide((int)scrollView.Tag, true);
                    });
                    scrollView.AddGestureRecognizer(imageTap);

                    UIImageView iv = new UIImageView();
                    iv.Tag = idx;
                    iv.Frame = scrollView.Frame;
                    iv.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                    iv.BackgroundColor = UIColor.Clear;
                    // A bundled placeholder is shown until the slide's launch media, if any, is
                    // read and rendered.
                    iv.Image = UIImage.FromBundle("placeholder");
                    iv.ContentMode = UIViewContentMode.ScaleAspectFill;
                    iv.ClipsToBounds = true;
                    lastFrame = container.Frame;

                    container.AddSubview(scrollView);
                    container.AddSubview(iv);
                    layScrollContainer.AddSubview(container);

                    scrollView.AddSubview(iv);

                    WebkitOutput.ViewRenderInstructions images = Renderer.GetUrlToRender(slide, FoundationalQuestionType.Front);
                    for (var i = 0; i < images.instructions.Count; i++)
                    {
                        var ins = images.instructions[i];
                        // Only instructions with "setLaunchMedia" at index 3 or later are used for
                        // the thumbnail image.
                        if (ins.IndexOf("setLaunchMedia") >= 3)
                        {
                            // The argument is the text between the first parentheses with its
                            // first and last characters removed, e.g. setLaunchMedia('a.png')
                            // gives a.png, which is then turned into a local file path.
                            string quotedImage = ins.Split('(')[1].Split(')')[0];
                            string path = EngineSetup.GetFilePath($"{quotedImage.Substring(1, quotedImage.Length - 2)}");
                            // The file is read asynchronously and rendered into the thumbnail from
                            // the continuation, so images can appear after the strip is built and
                            // in any order.
                            ReadFileBytes(path).ContinueWith(async y =>
                            {
                                await this.RenderContainer(iv,  y.Result, true, true);
                            });
                        }
                    }
                }
                // The first slide is drawn only after all thumbnails have been queued.
                ShowSlide();
                btnNext.Hidden = false;
                btnPrior.Hidden = false;
            });
        }

        /// <summary>
        /// A single-argument script call always plays the nav sound and closes the page with that
        /// argument.
        /// </summary>
        public void CalledFromScript(string args)
        {
            ButtonSound.Play(ButtonSound.BTN_NAV);
            ClosePage(args);
        }
        public void CalledFromScript(string cmd, string args)
        {
            switch (cmd)
            {
                case "zoomImage":
                    ButtonSound.Play(ButtonSound.BTN_CLICK);
                    try
                    {
                        Dictionary<string, string> argsDict = new Dictionary<string, string>();
                        // Each ':'-separated entry is split on spaces, taking word 2 as the key
                        // and word 3 as the value; "image" and "data" keys must both be present.
                        foreach (string entry in args.Split(new Char[] { ':' }))
                        {
                            argsDict.Add(entry.Split(' ')[2], entry.Split(' ')[3]);
                        };

                        WebViewVC zoom = new WebViewVC(UIImage.FromFile(argsDict["image"]), argsDict["data"]);
                        zoom.ModalPresentationStyle = UIUserInterfaceIdiom.Pad == UIDevice.CurrentDevice.UserInterfaceIdiom ? UIModalPresentationStyle.FormSheet : UIModalPresentationStyle.FullScreen;
                        PresentViewController(zoom, true, null);
                    }
                    catch
                    {
                        Messenger.ShowSimpleAlert("Sorry", "Image zoom not available at the moment. Please try again later!");
                    }
                    break;
                case "focusTextbox":
                    ButtonSound.Play(ButtonSound.BTN_CLICK);
                    TextInputModal textInput = (TextInputModal)this.Storyboard.InstantiateViewController("textInputModal");
                    // An argument starting with "(op0)" asks for an email keyboard.
                    textInput.KeyboardType = args.StartsWith("(op0)") ? UIKeyboardType.EmailAddress : UIKeyboardType.Default;
                    textInput.ModalPresentationStyle = UIUserInterfaceIdiom.Pad == UIDevice.CurrentDevice.UserInterfaceIdiom ? UIModalPresentationStyle.FormSheet : UIModalPresentationStyle.FullScreen;
                    // With an "(op1)" marker the current value is the text between the first five
                    // characters and the marker, and the error text follows the marker, e.g.
                    // "(op0)abc(op1)bad" gives value "abc" and errors "bad".
                    textInput.ActiveValue = args.IndexOf("(op1)") >= 0 ? args.Substring(5, args.IndexOf("(op1)") - 5) : args.Substring(4);
                    textInput.LaunchAddErrors = args.IndexOf("(op1)") >= 0 ? args.Substring(args.IndexOf("(op1)") + 5) : null;
                    textInput.ActiveAddress = $"{args}";
                    textInput.Page = this;
                    PresentViewController(textInput, true, null);
                    break;
                case "playSound":
                    if (EngineSetup.AudioUse == AudioUse.InSlide)
                    {
                        ButtonSound.Play(ButtonSound.BTN_CLICK);
                       _updateSlide = _slides[_index];
                        _speakType = AudioSpeakTypes.Question;
                        // Back_to_top slides speak their own answer; back slides speak the answer
                        // of the first front card in the same group, falling back to their own
                        // question if none is found.
                        if (_updateSlide.Layout == SlideLayout.Back_to_top)
                            SpeakText(_updateSlide.Answer.Text, _updateSlide.Id);
                        else if (_updateSlide.Layout == SlideLayout.Back_Image || _updateSlide.Layout == SlideLayout.Back_Text)
                        {
                            _updateSlide = _slides[_index];
                            var frontCard = _slides.Find(f => f.GroupId == _updateSlide.GroupId && (f.Layout == SlideLayout.Front_Text || f.Layout == SlideLayout.Front_Image));
                            SpeakText(frontCard != null ? frontCard.Answer.Text : _updateSlide.Question.Text, _updateSlide.Id);
                        }
                        else
                            SpeakText(_updateSlide.Question.Text, _updateSlide.Id);
                    }
                    else ButtonSound.Play(ButtonSound.BTN_NOTALLOWED);
                    break;
                case "answerSound":
                    if (EngineSetup.AudioUse == AudioUse.InSlide)
                    {
                        ButtonSound.Play(ButtonSound.BTN_CLICK);
                        _updateSlide = _slides[_index];
                        _speakType = AudioSpeakTypes.Answer;
                        SpeakText(_updateSlide.Answer.Text, _updateSlide.Id);
                    }
                    else ButtonSound.Play(ButtonSound.BTN_NOTALLOWED);
                    break;
                case "shareSound":
                    // An empty, null or "undefined" id redraws the current slide instead of
                    // speaking.
                    if (args == "" || args == null || args == "undefined")
                    {
                        this.ShowSlide();
                    }
                    else
                    {
                        // The id is compared after an int round-trip, so "007" looks for a slide
                        // with Id "7"; non-numeric ids are ignored without feedback.
                        if (int.TryParse(args, out int result))
                        {
                            // Find returns the first matching slide, skipping Back_to_top layouts,
                            // so among duplicate ids only the earliest counts.
                            var answer = _slides.Find(x => x.Id == result.ToString() && x.Layout != SlideLayout.Back_to_top);
                            if (answer != null) SpeakText(answer.Answer.Text, answer.Id);
                        }
                    }
                    break;
                case "question":
                    if (args == "" || args == null || args == "undefined")
                    {
                        this.ShowSlide();
                    }
                    else
                    {
                        if (int.TryParse(args, out int result))
                        {
                            var question = _slides.Find(x => x.Id == result.ToString() && x.Layout != SlideLayout.Back_to_top);
                            if (question != null) SpeakText(question.Question.Text, question.Id);
                        }
                    }
                    break;
                case "answer":
                    if (args == "" || args == null || args == "undefined")
                    {
                        this.ShowSlide();
                    }
                    else
                    {
                        if (int.TryParse(args, out int result))
                        {
                            var answer = _slides.Find(x => x.Id == result.ToString() && x.Layout != SlideLayout.Back_to_top);
                            if (answer != null) SpeakText(answer.Answer.Text, answer.Id);
                        }
                    }
                    break;
                case "youtube":
                    // The link is handed to the system launcher, and the returned task is not
                    // awaited.
                    Uri url = new Uri(args);
                    Launcher.TryOpenAsync(url);
                    break;
                default:
                    Messenger.ShowSimpleAlert(
                        $"Script Event Alert ({cmd}, {args})",
                        "Cheech" + $"\n\n(This is a temporary popup to demonstrate the concept. Interpret this as script calling in event '{cmd}' with the parameters '{args}')"
                    );
                    break;
            }
        }
        public void CalledFromScript(Dictionary<string, string> args)
        {
            // Performs the segue whose identifier is the abCode value; other dictionary calls do
            // nothing.
            if (args.ContainsKey("abCode"))
            {
                this.PerformSegue(args["abCode"], this);
            }
        }
    }
}
