/*
 * Runs a screen that shows one test or study question at a time: the question's HTML loads into a
 * web view, and native answer buttons, an estimation text field, and note, bookmark, hint and
 * self-grade controls are built or toggled around it. Swipes, NextSlide, PriorSlide and GoToSlide
 * move the current-question cursor held on srvc, then call ShowSlide, which rebuilds the whole
 * screen from srvc.CurrentQuestion and srvc.CurrentSession. A tapped answer goes through
 * SetAnswerChoice, which records the response, starts the session on its first answer and logs
 * analytics, before ShowSlide redraws. At the last question the user is offered GradeTest, which
 * posts a changed session, grades it and calls GoToSlide(-1) to show review or results.
 */
using System;
using Foundation;
using UIKit;
using CoreGraphics;
using LANDELIN.Core;
using System.Threading.Tasks;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using WebKit;
using LANDELIN.iOS.Providers;
using System.Collections.Generic;
using Estimation;

namespace LANDELIN.iOS {
    [Register("TestQuestionsVC")]
    public partial class TestQuestionsVC : UIViewController, IJavascriptListener {
        #region Properties
        private TestSession _session;
        /// <summary>
        /// ShowSlide hands the current question to this provider before loading the HTML, so script
        /// callbacks raised while the page loads see the question on screen.
        /// </summary>
        private SlideJavascriptProvider _javascriptProvider;
        private List<string> _links;

        /// <summary>
        /// CalledFromScript(string) reads Links[0] and passes the whole list to the web view's
        /// navigation delegate, so the list must be non-null and hold at least one entry before a
        /// script calls in.
        /// </summary>
        public List<string> Links {
            get { return _links; }
        }
        private bool _favorites = false;
        private bool _search = false;
        private bool _notes = false;
        private QuestionV2 _updateSlide = null;
        /// <summary>
        /// Optional. ViewWillDisappear calls Refresh on it every time the screen disappears,
        /// including when another screen is pushed on top, and skips the call when it is null.
        /// </summary>
        private IRefresh _caller = null;
        private int THUMBNAIL_WIDTH;
        private int THUMBNAIL_SPACING;
        private int THUMBNAIL_CORNER_RADIUS;
        /// <summary>
        /// Set by whichever of ViewWillAppear or ViewDidLayoutSubviews first runs while it is
        /// clear, so the initial ShowSlide and the delayed web view resize are each set up once and
        /// not on every later layout pass.
        /// </summary>
        private bool _scrollerReady;
        /// <summary>
        /// Kept so ShowSlideBarFeedback can detach the previous closure before attaching a new one.
        /// Without it, each redraw would add one more handler, and a single tap would toggle the
        /// check mark once per handler.
        /// </summary>
        private EventHandler _correctHandler;
        private EventHandler _incorrectHandler;
        /// <summary>
        /// Kept so ViewWillDisappear can unsubscribe from the static AdFreeUpdated event. A handler
        /// left on a static event keeps this controller reachable and keeps it reacting after the
        /// screen is gone.
        /// </summary>
        private EventHandler _adFreeHandler;
        #endregion

        /// <summary>
        /// Loads the view from the nib registered as "TestQuestionsVC" in the main bundle (a null
        /// bundle means the main one). Nothing is drawn here; the first ShowSlide waits for the
        /// view lifecycle calls below.
        /// </summary>
        public TestQuestionsVC(TestSession session, IRefresh caller = null) : base("TestQuestionsVC", null) {
            _session = session;
            _caller = caller;
        }

        #region Behavior Overrides
        public override void DidReceiveMemoryWarning() {
            base.DidReceiveMemoryWarning();
            // Release any cached data, images, etc that aren't in use.
        }

        /// <summary>
        /// Sets up navigation gestures and button wiring. Only when ads are enabled and the user is
        /// not subscribed does it subscribe to AdFreeUpdated, whose handler moves the shared ad
        /// banner into this view and constrains it to the bottom edge.
        /// </summary>
        public override void ViewDidLoad() {
            base.ViewDidLoad();

            // Paired with EndReceivingRemoteControlEvents in ViewWillDisappear, so remote-control
            // events are received only while this screen is showing.
            UIApplication.SharedApplication.BeginReceivingRemoteControlEvents();

            // add swipe gestures
            var swipeLeft = new UISwipeGestureRecognizer(SwipeLeft) {
                Direction = UISwipeGestureRecognizerDirection.Left
            };

            // A left swipe moves to the next question and a right swipe to the prior one, like
            // turning a page.
            var swipeRight = new UISwipeGestureRecognizer(SwipeRight) {
                Direction = UISwipeGestureRecognizerDirection.Right
            };

            // Gestures sit on laySwipe, the area that also supplies the size used to lay out the
            // web view and the notes panel.
            laySwipe.AddGestureRecognizer(swipeLeft);
            laySwipe.AddGestureRecognizer(swipeRight);
            WireButtons();

            if (srvc.ShowAds && !srvc.IsSubscribed) {
                // The handler is stored in _adFreeHandler in the same expression, so the identical
                // delegate instance can be removed later with -=.
                CourseEngineApp.AdFreeUpdated += _adFreeHandler = (sender, e) => {
                    // Does nothing when there is no ad object, or when a view tagged 9999 already
                    // exists anywhere under this view.
                    if (CourseEngineApp.Ads != null && this.View.ViewWithTag(9999) == null) {
                        // save the ad banner
                        var ad = CourseEngineApp.Ads.ContentView;
                        // A view has a single superview, so the banner is detached from its
                        // current parent before it is added here.
                        ad.RemoveFromSuperview();

                        // With multiplier 0 this resolves to laySlides.Top = 0 × View.Bottom + 0,
                        // so the top of laySlides is held at 0 in the shared coordinate space
                        // rather than following the bottom of View.
                        var frame = NSLayoutConstraint.Create(laySlides,
                                                              NSLayoutAttribute.Top,
                                                              NSLayoutRelation.Equal,
                                                              View, NSLayoutAttribute.Bottom, 0, 0);

                        // Aligns the top of the navigation controller's view with the top of the
                        // banner, at multiplier 1 and offset 0.
                        var verticalCenter = NSLayoutConstraint.Create(NavigationController.View,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       ad, NSLayoutAttribute.Top, 1, 0);
                        // Grows laySlides by the banner's height while keeping its origin and
                        // width. For example, a 600-point-tall area with a 50-point banner becomes
                        // 650 points tall.
                        laySlides.Frame = new CGRect(laySlides.Frame.X, laySlides.Frame.Y, laySlides.Frame.Width, laySlides.Frame.Height + ad.Frame.Height);
                        // add the layout view as the rule setter
                        View.AddSubview(ad);
                        // add autolayout constraints
                        View.TranslatesAutoresizingMaskIntoConstraints = false;
                        // add the rule setter
                        View.AddConstraints(new NSLayoutConstraint[] {
                        frame, verticalCenter
                    });
                        this.View.AddSubview(ad);
                        // Keeps the banner above the slide content, which may overlap the bottom
                        // edge after laySlides was made taller.
                        this.View.BringSubviewToFront(ad);
                        // Fixes the banner's width and height to its current frame size (the
                        // multiplier-plus-constant overload with no second item), centres it
                        // horizontally in View and pins its bottom to View's bottom.
                        View.AddConstraints(new NSLayoutConstraint[] {
                        NSLayoutConstraint.Create(ad,
                                                  NSLayoutAttribute.Width,
                                                  NSLayoutRelation.Equal,
                                                  1.0f,
                                                  ad.Frame.Width),
                        NSLayoutConstraint.Create(ad,
                                                  NSLayoutAttribute.CenterX,
                                                  NSLayoutRelation.Equal,
                                                  View,
                                                  NSLayoutAttribute.CenterX,
                                                  1.0f,
                                                  0.0f),
                        NSLayoutConstraint.Create(ad,
                                                  NSLayoutAttribute.Bottom,
                                                  NSLayoutRelation.Equal,
                                                  View,
                                                  NSLayoutAttribute.Bottom,
                                                  1.0f,
                                                  0.0f),
                        NSLayoutConstraint.Create(ad,
                                                  NSLayoutAttribute.Height,
                                                  NSLayoutRelation.Equal,
                                                  1.0f,
                                                  ad.Frame.Height),
                    });
                    }
                };
            }
        }

        /// <summary>
        /// Hides the navigation bar on every appearance. Only the first appearance, while
        /// _scrollerReady is still clear, claims the flag and draws the first question.
        /// </summary>
        public override void ViewWillAppear(bool animated) {
            base.ViewWillAppear(animated);
            this.NavigationController.NavigationBarHidden = true;
            if (!_scrollerReady) {
                _scrollerReady = true;
                ShowSlide();
            }
        }

        /// <summary>
        /// Runs on every layout pass, but acts only while _scrollerReady is clear. It schedules a
        /// delayed web view resize and redraw, then sets the flag at once so later passes during
        /// the delay schedule nothing more.
        /// </summary>
        public override void ViewDidLayoutSubviews() {
            if (!_scrollerReady) {
                // The web view's origin is captured now. Width and height are read from laySwipe
                // again after the delay, once layout has settled.
                CGRect swipeFrame = laySwipe.Frame;
                CGRect webFrame = webView.Frame;
                
                Task.Run(async () => {
                    // interface freak outs onload
                    await Task.Delay(333);
                    InvokeOnMainThread(() => {
                        // setup the swipe view
                        webView.Frame = new CGRect(webFrame.X, webFrame.Y, laySwipe.Frame.Width, laySwipe.Frame.Height);
                        // Sizes the HTML element with id question-and-action to the laySwipe size
                        // in pixels, then calls the page's showQuestion(). For example, a 768 ×
                        // 900 area produces style.width='768px' and style.height='900px'. The
                        // completion delegate ignores both result and error.
                        webView.EvaluateJavaScript(string.Format("document.getElementById('question-and-action').style.width='{0}px'; document.getElementById('question-and-action').style.height='{1}px'; showQuestion()", laySwipe.Frame.Width, laySwipe.Frame.Height), delegate (NSObject result, NSError error) { });
                        ShowSlide();
                    });
                });
                _scrollerReady = true;
            }
        }

        /// <summary>
        /// Stops remote-control events and refreshes the caller on every disappearance. The ad
        /// handler is removed only when the controller is actually popped or dismissed, so a screen
        /// pushed on top and later popped returns to a controller that still gets ad updates.
        /// </summary>
        public override void ViewWillDisappear(bool animated) {
            base.ViewWillDisappear(animated);
            UIApplication.SharedApplication.EndReceivingRemoteControlEvents();
            _caller?.Refresh();
            if (IsMovingFromParentViewController || IsBeingDismissed) {
                CourseEngineApp.AdFreeUpdated -= _adFreeHandler;
            }
        }

        /// <summary>
        /// Handles the app will enter foreground.
        /// </summary>
        /// <param name="notification">Notification.</param>
        private void HandleAppWillEnterForeground(NSNotification notification) {
            // The whole check runs on the main thread because it may present alerts and change the
            // navigation stack.
            InvokeOnMainThread(() => {
                var duration = DateTimeOffset.Now - CourseEngineApp.ResponseChartBackendedAt;
                // Chart data older than one hour is reloaded. For example, 3601 seconds since the
                // last backend time triggers a reload, while 3599 falls through to the
                // subscription checks. The branches are exclusive, so a reload skips both
                // subscription checks on that pass.
                if (duration.TotalSeconds > 3600) {
                    // clear the cache
                    srvc.ResponseChartData = null;
                    // load fresh data
                    srvc.ResponseChartData = apisrvc.GetResponseChart(srvc.LoggedInUser?.UserProfileId, srvc.Course?.CourseVersionID, srvc.CurrentSession.SessionID, 60);
                    // The stored timestamp comes from the returned data's SessionDatetimeStart, so
                    // the next one-hour comparison is measured from the server's value rather than
                    // from the local clock.
                    CourseEngineApp.ResponseChartBackendedAt = srvc.ResponseChartData.SessionDatetimeStart;
                } else if (srvc.SubscriptionUpdated == true && srvc.LoggedInUser.UserRole == "Guest") {
                    var alertController = UIAlertController.Create("Your Access Has Expired", "Your subscription has expired. Renew now to continue your study plan.", UIAlertControllerStyle.ActionSheet);
                    alertController.AddAction(UIAlertAction.Create("Renew Now", UIAlertActionStyle.Destructive, (action) => {
                        var sb = UIStoryboard.FromName("StudyPlanMasterDetail", null);
                        // Finds the first ActivityIndicatorButton in the new controller's
                        // hierarchy and starts its purchase before pushing. The cast throws if no
                        // such button is found.
                        var vc = sb.InstantiateViewController("StudyPlanNav");
                        var controls = vc.FindViewInHierarchy<ActivityIndicatorButton>(v => v.GetType() == typeof(ActivityIndicatorButton));
                        ((ActivityIndicatorButton)controls).Purchase();
                        NavigationController.PushViewController(vc, false);
                        // After the push, removes the child at index 1 from the navigation stack,
                        // so the stack must hold at least two controllers at this point.
                        NavigationController.ChildViewControllers[1].RemoveFromParentViewController();
                    }));
                    alertController.AddAction(UIAlertAction.Create("OK, Close and Save my Work", UIAlertActionStyle.Default, (action) => {
                        // Leaves this screen without an animation.
                        NavigationController.PopViewController(false);
                    }));
                    // After the sheet is shown, sets the first UILabel found in its view hierarchy
                    // to Lines = 0, so the message wraps over as many lines as it needs.
                    PresentViewController(alertController, true, () => {
                        (alertController.View).FindViewInHierarchy<UILabel>(v => v.GetType() == typeof(UILabel)).Lines = 0;
                    });
                } else if (srvc.LoggedInUser != null && !srvc.IsSubscribed) {
                    NavigationController.PopViewController(false);
                }

                // Checked after and independently of the branches above; it removes the root child
                // controller from the navigation stack.
                if (srvc.DeleteAccount == true) {
                    NavigationController.ChildViewControllers[0].RemoveFromParentViewController();
                }
            });
        }

        /// <summary>
        /// Only acts when the current question number is above 1, so a right swipe on the first
        /// question does nothing and logs nothing. Above 1, the "prior" event is logged even in
        /// Simulation courses, where PriorSlide declines to move.
        /// </summary>
        private void SwipeRight() {
            if (srvc.CurrentQuestion.Number > 1) {
                PriorSlide(true);
                CourseEngineApp.Analytics.TrackEvent("Study Session Question Navigation", new Dictionary<string, string> {
                        {
                            "direction","prior"
                        }
                    });
            }
        }

        /// <summary>
        /// Always logs a "next" event, whether NextSlide advances, shows the score prompt or is
        /// blocked by an unanswered Simulation question.
        /// </summary>
        private void SwipeLeft() {
            NextSlide(true);
            CourseEngineApp.Analytics.TrackEvent("Study Session Question Navigation", new Dictionary<string, string> {
                    {
                        "direction","next"
                    }
                });
        }

        /// <summary>
        /// Advances the shared cursor and redraws, or offers scoring at the end. Swipes in
        /// Simulation courses are blocked until the current question has an answer; button presses
        /// (swipe false) are not.
        /// </summary>
        private void NextSlide(bool swipe = false) {
            // The end test compares the 1-based question number with the count of
            // QuestionsAnsweredOrDefault. With 20 entries, question 20 shows the score prompt
            // instead of advancing.
            if (srvc.CurrentQuestion.Number == srvc.CurrentSession.QuestionsAnsweredOrDefault.Count) {
                var alert = UIAlertController.Create("Score Your Test?", "You have reached the end of the test.  Would you like to score your test now?", UIAlertControllerStyle.Alert);
                alert.AddAction(UIAlertAction.Create("Score Test", UIAlertActionStyle.Destructive, (action) => GradeTest()));
                // "Review Test" has no handler, so the alert only closes and the user stays on the
                // current question.
                alert.AddAction(UIAlertAction.Create("Review Test", UIAlertActionStyle.Default, null));
                PresentViewController(alert, true, null);
            } else {
                if (swipe) {
                    // Number − 1 turns the 1-based question number into a list index: question 3
                    // reads element 2. Outside Simulation courses the response check is not
                    // reached, because the || stops evaluating at the first true operand.
                    if (srvc.Course.CourseTypeDesc != "Simulation" || srvc.CurrentSession.QuestionsAnsweredOrDefault[srvc.CurrentQuestion.Number - 1].UserResponse != null) {
                        srvc.NextQuestion();
                        ShowSlide();
                    } else {
                        return;
                    }
                } else {
                    srvc.NextQuestion();
                    ShowSlide();
                }
            }
        }

        /// <summary>
        /// In a Simulation course a swipe back is ignored entirely; a button press always moves
        /// back. There is no lower-bound check here: SwipeRight checks Number &gt; 1 itself before
        /// calling.
        /// </summary>
        private void PriorSlide(bool swipe = false) {
            if (swipe) {
                if (srvc.Course.CourseTypeDesc == "Simulation") {
                    return;
                } else {
                    srvc.PriorQuestion();
                    ShowSlide();
                }
            } else {
                srvc.PriorQuestion();
                ShowSlide();
            }
        }

        /// <summary>
        /// The single redraw path: clear old choice buttons, set labels, bookmark and note icons,
        /// then either hide all feedback or show it, then set button states, show choice buttons
        /// and load the question HTML. ResetButtonStates runs after HideAll, so it un-hides some of
        /// the buttons HideAll just hid.
        /// </summary>
        private void ShowSlide() {
            ClearChoiceButtons();
            lblSlide.Text = srvc.GetStatus();
            lblUnit.Text = String.Format("{0} - {1}", srvc.Course.CourseShortName, srvc.Course.CourseTitle);

            // There is nothing before question 1, so the back button is hidden there.
            btnPrior.Hidden = srvc.CurrentQuestion.Number == 1;

            // A saved favourite id above 0 marks the question as bookmarked and selects the
            // highlighted "-h" image.
            if (srvc.CurrentQuestion.UserFavoriteLANDELINQuestionID > 0) {
                btnFavorite.SetImage(UIImage.FromBundle("bookmark-h"), UIControlState.Normal);
            } else {
                btnFavorite.SetImage(UIImage.FromBundle("bookmark"), UIControlState.Normal);
            }

            // The user's own note wins. If it carries a play point, a "WEBINAR NOTE AT:" header
            // and a blank line are placed before its text. With no user note but a play point on
            // the question, only the header is filled in, leaving room for the user to type under
            // it.
            if (srvc.CurrentQuestion.UserNote != null) {
                if(srvc.CurrentQuestion.UserNote.NotePlayPoint != null) {
                    //This is a playable note item
                    txvNotes.Text = "WEBINAR NOTE AT: " + srvc.CurrentQuestion.UserNote.NotePlayPoint + Environment.NewLine + Environment.NewLine + srvc.CurrentQuestion.UserNote.NoteText;
                }
                else
                {
                    txvNotes.Text = srvc.CurrentQuestion.UserNote.NoteText;
                }
                btnNotes.SetImage(UIImage.FromBundle("note-h"), UIControlState.Normal);
            } else {
                if (srvc.CurrentQuestion.NotePlayPoint != null)
                {
                    txvNotes.Text = "WEBINAR NOTE AT: " + srvc.CurrentQuestion.NotePlayPoint + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    txvNotes.Text = String.Empty;
                }
                btnNotes.SetImage(UIImage.FromBundle("note"), UIControlState.Normal);
            }

            // All feedback is hidden for graded sessions, for any answer mode containing "Test",
            // and when explanations are switched off. Otherwise NO_ANSWER self-grade questions get
            // answer feedback and all others get the self-score bar, and in both cases the user's
            // selection is drawn afterwards.
            if (srvc.CurrentSession.IsGraded == true || srvc.CurrentSession.AnswerModeType.Contains("Test")) {
                HideAll();
            } else if (CourseEngineApp.ShowAnswerAndExplanationText == false) {
                HideAll();
            } else {
                if (srvc.CurrentQuestion.SelfGradeModeType == "NO_ANSWER") {
                    ShowAnswerFeedback(srvc.CurrentQuestion);
                    ShowUserSelection(srvc.CurrentQuestion);
                } else {
                    ShowSlideBarFeedback(srvc.CurrentQuestion);
                    ShowUserSelection(srvc.CurrentQuestion);
                }
            }
            ResetButtonStates();
            ShowChoiceButtons();
            // The provider must know the question before the HTML starts loading, because the page
            // can call back into the provider as it loads.
            _javascriptProvider.Slide = srvc.CurrentQuestion;
            // srvc.HttpRoot is the base URL, so relative links and resources in the generated HTML
            // resolve against it.
            webView.LoadHtmlString(srvc.Htmlize(srvc.CurrentQuestion, false), srvc.HttpRoot);
        }

        /// <summary>
        /// Applies the general rules first, then the answer-mode rules, then the question-type
        /// rules, so the type-specific settings always win where they overlap.
        /// </summary>
        private void ResetButtonStates() {
            // The grade button is hidden until at least one question is answered, and hidden again
            // once the session is graded.
            btnGrade.Hidden = srvc.CurrentSession.QuestionsAnswered == 0 || srvc.CurrentSession.IsGraded == true ;

            btnRef.Hidden = btnHints.Hidden = btnNotes.Hidden = btnFavorite.Hidden = false;
            // References are enabled only when the list has entries, and hints only when the hint
            // text is not null or empty.
            btnRef.Enabled = srvc.CurrentQuestion.References.Count > 0;
            btnHints.Enabled = !string.IsNullOrEmpty(srvc.CurrentQuestion.Hints);

            btnNotes.SetImage(UIImage.FromBundle("note"), UIControlState.Normal);
            if (srvc.CurrentQuestion.UserNote != null) {
                btnNotes.SetImage(UIImage.FromBundle("note-h"), UIControlState.Normal);
            }

            // Next is hidden while IsGraded equals false and shown otherwise. Study navigation
            // goes through swipes until grading is done.
            btnNext.Hidden = srvc.CurrentSession.IsGraded == false;

            // Matches only the exact mode "Simulation". Start is disabled on question 1; End is
            // disabled on the last answered question or once graded. Next needs more than one
            // answered question, the current one before the last answered, and either a graded
            // session or an answer on the current question. With 5 answered, answered question 3
            // enables Next; question 5 disables it.
            if (srvc.CurrentSession.AnswerModeType == "Simulation") {
                // only allow go thu in order mode
                btnGotoStart.Enabled = srvc.CurrentQuestion.Number != 1;
                btnGotoEnd.Enabled = (srvc.CurrentQuestion.Number != srvc.CurrentSession.QuestionsAnswered && srvc.CurrentSession.IsGraded == false);
                btnNext.Enabled = srvc.CurrentSession.QuestionsAnswered > 1 && srvc.CurrentSession.QuestionsAnswered > srvc.CurrentQuestion.Number && (srvc.CurrentSession.IsGraded == true ? true : srvc.CurrentQuestion.UserResponse != null);
                btnCorrect.Hidden = btnIncorrect.Hidden = btnAnswer.Hidden = btnNotes.Hidden = btnFavorite.Hidden = true;
            } else {
                btnGotoStart.Enabled = srvc.CurrentQuestion.Number != 1;
                // In a graded session the last question is the last of Questions; otherwise it is
                // the last of QuestionsAnsweredOrDefault. On question 50 of a graded 50-question
                // test, End is disabled.
                btnGotoEnd.Enabled = srvc.CurrentQuestion.Number != (srvc.CurrentSession.IsGraded == true ? srvc.CurrentSession.Questions.Count : srvc.CurrentSession.QuestionsAnsweredOrDefault.Count);
                
                // Next is enabled only while the current number is below the count answered. With
                // 10 answered, question 9 enables it and question 10 disables it.
                btnNext.Enabled = srvc.CurrentQuestion.Number < srvc.CurrentSession.QuestionsAnswered && (srvc.CurrentSession.IsGraded == false || srvc.CurrentSession.IsGraded == true);
                btnCorrect.Hidden = btnIncorrect.Hidden = btnAnswer.Hidden = true;
            }

            if (srvc.CurrentQuestion.QuestionType == "Multiple Choice" && srvc.CurrentSession.IsGraded == false) {
                // For an ungraded multiple-choice question, the grade button shows exactly when
                // Next is hidden, which overrides the answered-count rule set above.
                btnGrade.Hidden = !btnNext.Hidden;
            } else if (srvc.CurrentQuestion.QuestionType == "Multiple Choice" && srvc.CurrentSession.IsGraded == true) {
                // Once a multiple-choice session is graded, only review remains, so Next, grade,
                // hints and references are all hidden.
                btnNext.Hidden = true;
                btnGrade.Hidden = btnHints.Hidden = btnRef.Hidden = true;
            } else if (srvc.CurrentQuestion.QuestionType == "Flash Card") {
                // Flash cards always show the correct, incorrect and next buttons and disable
                // hints. The answer button shows only when answers and explanations are enabled.
                btnCorrect.Hidden = false;
                btnIncorrect.Hidden = false;
                btnNext.Hidden = false;
                btnHints.Enabled = false;
                btnAnswer.Hidden = CourseEngineApp.ShowAnswerAndExplanationText == false;
                btnAnswer.Enabled = true;
                btnGrade.Hidden = true;
                btnRef.Hidden = false;
                btnNotes.Hidden = false;
                btnFavorite.Hidden = false;
            } else if (srvc.CurrentQuestion.QuestionType == "True/False") {
                // True/False questions show the correct and incorrect buttons plus an enabled
                // answer button, and hide Next and grade.
                btnCorrect.Hidden = btnIncorrect.Hidden = false;
                btnNext.Hidden = true;
                btnAnswer.Hidden = false;
                btnAnswer.Enabled = true;
                btnGrade.Hidden = true;
            }
        }

        /// <summary>
        /// Records a choice on srvc.CurrentQuestion. choice is the index into ResponseOptions;
        /// estimation is the typed text for estimation questions. It also starts the session on its
        /// first answer, logs analytics and, for self-grade questions, prompts for or clears the
        /// check mark. Any UserResponse missing at the start is created first.
        /// </summary>
        private void SetAnswerChoice(int choice, string estimation = null) {
            if (srvc.CurrentQuestion.UserResponse == null) {
                srvc.CurrentQuestion.UserResponse = new UserResponse();
            }

            int count = 0;
            // count walks the options in order, while respCount stays equal to choice and is the
            // index used for every lookup below.
            int respCount = choice;

            // Single select: only the option at index choice ends up selected. With choice 2 of 4
            // options, options 0, 1 and 3 become false and 2 becomes true. An index outside the
            // list clears every option in the loop and then throws at the ResponseOptions lookup.
            if (!CourseEngineApp.IsMultipleSelectQuestion(srvc.CurrentQuestion)) {
                foreach (var response in srvc.CurrentQuestion.ResponseOptions) {
                    response.UserSelected = (choice == count);
                    count += 1;
                }
                srvc.CurrentQuestion.UserResponse.BooleanResponse = null;
                srvc.CurrentQuestion.UserResponse.DateResponse = null;
                srvc.CurrentQuestion.UserResponse.NumericResponse = null;
                srvc.CurrentQuestion.UserResponse.ResponseID = srvc.CurrentQuestion.ResponseOptions[respCount].ResponseID;
                srvc.CurrentQuestion.UserResponse.TextResponse = null;
                if (CourseEngineApp.IsEstimationQuestion(srvc.CurrentQuestion))
                {
                    // The typed text is stored when given; otherwise the chosen option's own text
                    // is used as the estimation answer.
                    srvc.CurrentQuestion.UserResponse.EstimationResponse = estimation ?? srvc.CurrentQuestion.ResponseOptions[respCount].ResponseText;
                }
            } else {
                // Multi-select toggles: an unselected option is selected and a new UserResponse
                // for it is appended to UserResponses, while UserResponse always mirrors the
                // option toggled last. Selecting the same option twice in a row therefore adds it
                // and then removes it.
                if (!srvc.CurrentQuestion.ResponseOptions[respCount].UserSelected) {
                    srvc.CurrentQuestion.ResponseOptions[respCount].UserSelected = true;
                    if (srvc.CurrentQuestion.UserResponses == null) {
                        srvc.CurrentQuestion.UserResponses = new List<UserResponse>();
                    }
                    srvc.CurrentQuestion.UserResponses.Add(new UserResponse { BooleanResponse = null, DateResponse = null, NumericResponse = null, ResponseID = srvc.CurrentQuestion.ResponseOptions[respCount].ResponseID, TextResponse = null });
                    srvc.CurrentQuestion.UserResponse.BooleanResponse = null;
                    srvc.CurrentQuestion.UserResponse.DateResponse = null;
                    srvc.CurrentQuestion.UserResponse.NumericResponse = null;
                    srvc.CurrentQuestion.UserResponse.ResponseID = srvc.CurrentQuestion.ResponseOptions[respCount].ResponseID;
                    srvc.CurrentQuestion.UserResponse.TextResponse = null;

                } else {
                    srvc.CurrentQuestion.ResponseOptions[respCount].UserSelected = false;
                    if(srvc.CurrentQuestion.UserResponses != null)
                    {
                        // Removes only the first entry with a matching ResponseID. The break right
                        // after Remove ends the loop before the enumerator moves on, which a
                        // modified List would reject with an exception.
                        foreach (UserResponse r in srvc.CurrentQuestion.UserResponses) {
                            if (r.ResponseID == srvc.CurrentQuestion.ResponseOptions[respCount].ResponseID) {
                                srvc.CurrentQuestion.UserResponses.Remove(r);
                                break;
                            }
                        }
                        srvc.CurrentQuestion.UserResponse.BooleanResponse = null;
                        srvc.CurrentQuestion.UserResponse.DateResponse = null;
                        srvc.CurrentQuestion.UserResponse.NumericResponse = null;
                        srvc.CurrentQuestion.UserResponse.ResponseID = srvc.CurrentQuestion.ResponseOptions[respCount].ResponseID;
                        srvc.CurrentQuestion.UserResponse.TextResponse = null;
                    }
                }
            }

            // Any mode containing "Test" marks the session dirty, so GradeTest posts it. The three
            // modes chosen on the first answer all contain "Test" too, so every later answer stays
            // on this branch.
            if (srvc.CurrentSession.AnswerModeType.Contains("Test")) {
                srvc.CurrentSession.IsDirty = true;
                
                // The first answer, while QuestionsAnswered is 0, turns the pending session into a
                // real one: it is added to Sessions, stamped with the user and start time, and
                // given its mode. Simulation courses get "Simulation_Test_Immediate"; otherwise
                // explanations off gives "Test" and on gives "Assessment_Test_Immediate".
                if (srvc.CurrentSession.QuestionsAnswered == 0) {
                    // this is when we actually create the session
                    srvc.Sessions.Add(srvc.CurrentSession);
                    srvc.CurrentSession.UserID = srvc.LoggedInUser.UserProfileId;
                    srvc.CurrentSession.SessionDatetimeStart = DateTimeOffset.Now;
                    if (srvc.Course.CourseTypeDesc == "Simulation") {
                        srvc.CurrentSession.AnswerModeType = "Simulation_Test_Immediate";
                    } else {
                        if (CourseEngineApp.ShowAnswerAndExplanationText == false) {
                            srvc.CurrentSession.AnswerModeType = "Test";
                        } else {
                            srvc.CurrentSession.AnswerModeType = "Assessment_Test_Immediate";
                        }
                    }
                    srvc.CurrentSession.AnswerModeDesc = srvc.CurrentSession.AnswerModeType;
                    // "type" is logged as Untimed when answers and explanations are shown and
                    // Timed otherwise. CourseVersionID.Value throws if the session has no course
                    // version.
                    CourseEngineApp.Analytics.TrackEvent("Test Session Started", new Dictionary<string, string> {
                        { "id", srvc.CurrentSession.SessionID.ToString() },
                        { "questions", srvc.CurrentSession.QuestionCount.ToString() },
                        { "type", CourseEngineApp.ShowAnswerAndExplanationText ? "Untimed" : "Timed" },
                        { "course", srvc.CurrentSession.CourseVersionID.Value.ToString() }
                    });
                    // Logged only on the session's first answer. A non-null AnswerChoiceModeType
                    // reports a multiple-choice index; otherwise the estimation text is reported.
                    if (srvc.CurrentQuestion.AnswerChoiceModeType != null) {
                        CourseEngineApp.Analytics.TrackEvent("Test Session Question Answered Additional", new Dictionary<string, string> {
                            { "Type", "Multiple Choice" },
                            { "Sequence", srvc.CurrentQuestion.Number.ToString() },
                            { "Response", respCount.ToString() },
                            { "id", srvc.CurrentSession.SessionID.ToString() }
                        });
                    } else 
                    {
                        CourseEngineApp.Analytics.TrackEvent("Test Session Question Answered Additional", new Dictionary<string, string> {
                            { "Type", "Estimation" },
                            { "Sequence", srvc.CurrentQuestion.Number.ToString() },
                            { "Estimation", srvc.CurrentQuestion.UserResponse.EstimationResponse },
                            { "id", srvc.CurrentSession.SessionID.ToString() }
                        });
                    }
                }
            } else {
                // Study answers are logged every time. A null estimation is sent as an empty
                // string. Because the first answer sets the mode to "Study", which contains no
                // "Test", later answers keep taking this branch.
                var responseType = (CourseEngineApp.IsEstimationQuestion(srvc.CurrentQuestion)) ? "Estimation" : "Multiple Choice";
                CourseEngineApp.Analytics.TrackEvent("Study Session Question Answer", new Dictionary<string, string> {
                    { "Type", responseType },
                    { "Sequence", srvc.CurrentQuestion.Number.ToString() },
                    { "Estimation",  (srvc.CurrentQuestion.UserResponse.EstimationResponse == null) ? "" : srvc.CurrentQuestion.UserResponse.EstimationResponse },
                    { "Response", respCount.ToString() },
                    { "id", srvc.CurrentSession.SessionID.ToString() }
                });

                if (srvc.CurrentSession.QuestionsAnswered == 0) {
                    // this is when we actually create the session
                    srvc.Sessions.Add(srvc.CurrentSession);
                    srvc.CurrentSession.UserID = srvc.LoggedInUser.UserProfileId;
                    srvc.CurrentSession.SessionDatetimeStart = DateTimeOffset.Now;
                    srvc.CurrentSession.AnswerModeType = "Study";
                    srvc.CurrentSession.AnswerModeDesc = "Study";
                    CourseEngineApp.Analytics.TrackEvent("Study Session Started", new Dictionary<string, string> {
                        { "id", srvc.CurrentSession.SessionID.ToString() },
                        { "questions", srvc.CurrentSession.QuestionCount.ToString() },
                        { "type", CourseEngineApp.ShowAnswerAndExplanationText ? "Untimed" : "Timed" },
                        { "course", srvc.CurrentSession.CourseVersionID.Value.ToString() }
                    });
                }
            }

            // Each call toggles the self-grade mark. With no mark yet, an alert explains
            // self-grading, and only "Check" sets "Y" (Cancel changes nothing). With a mark
            // already set, it is cleared at once. In both cases the self-score bar is redrawn.
            if (CourseEngineApp.isSelfGradeQuestion(srvc.CurrentQuestion)) {
                if (srvc.CurrentQuestion.UserResponse.UserCheckMark == null) {
                    var alert = UIAlertController.Create("Self Grade", "Try to answer the question herself/himself, and then click the check mark or X button to indicate whether or not your self-answer is correct or not.  This is important as it relates to your performance and your ultimate certification.\n\nEnsure you answered the Multiple-Choice question before you self-grade.", UIAlertControllerStyle.Alert);
                    alert.AddAction(UIAlertAction.Create("Cancel", UIAlertActionStyle.Cancel, (action) => {
                    }));
                    alert.AddAction(UIAlertAction.Create("Check", UIAlertActionStyle.Default, (action) => {
                        srvc.CurrentQuestion.UserResponse.UserCheckMark = "Y";
                        ShowSlideBarFeedback(srvc.CurrentQuestion);

                        // After a check mark in an ungraded session, Next is revealed unless the
                        // mode is STRICT, and it is enabled only when more questions have been
                        // answered than the current number.
                        if (srvc.CurrentSession.IsGraded == false && srvc.CurrentQuestion.SelfGradeModeType != "STRICT") {
                            btnNext.Hidden = false;
                            btnNext.Enabled = srvc.CurrentSession.QuestionsAnswered > srvc.CurrentQuestion.Number;
                        }
                    }));
                    PresentViewController(alert, true, null);
                } else {
                    srvc.CurrentQuestion.UserResponse.UserCheckMark = null;
                    ShowSlideBarFeedback(srvc.CurrentQuestion);
                }
            }
        }

        /// <summary>
        /// Builds the input for the current question inside laySlideFadeInUI. Multiple choice gets
        /// one stacked button per option, estimation gets a text field, and Self Grade and Flash
        /// Card questions add nothing here.
        /// </summary>
        private void ShowUserSelection(QuestionV2 question) {
            switch (question.QuestionType) {
                case "Multiple Choice":
                    // Each button's Tag is its option index, which the tap handler passes straight
                    // to SetAnswerChoice.
                    for (int x = 0; x <= srvc.CurrentQuestion.ResponseOptions.Count - 1; x += 1) {
                        var button = new UIButton(UIButtonType.RoundedRect);
                        // Estimation options show the option text parsed and formatted with the
                        // question's input mask. Other options are labelled by letter: (char)(x +
                        // 65) gives 'A' for 0, so index 2 reads "C. text".
                        if (CourseEngineApp.IsEstimationQuestion(srvc.CurrentQuestion))
                        {
                            var newEstimation = Estimation.Estimation.parse(srvc.CurrentQuestion.ResponseOptions[x].ResponseText, question.EstimationInputMask);
                            button.SetTitle(newEstimation.ToString(), UIControlState.Normal);
                        }
                        else
                        {
                            button.SetTitle(String.Format("{0} {1}", String.Concat(((char)(x + 65)).ToString(), "."), srvc.CurrentQuestion.ResponseOptions[x].ResponseText), UIControlState.Normal);
                        }
                        button.Font = UIFont.PreferredSubheadline;
                        button.SetTitleColor(UIColor.Black, UIControlState.Normal);
                        button.SetBackgroundImage(UIImage.FromBundle("HairButton"), UIControlState.Normal);

                        button.Tag = x;
                        button.TranslatesAutoresizingMaskIntoConstraints = false;

                        // Auto Layout sizes the button from its constraints, so once layout runs
                        // the 50-point height constraint governs, not the 60-point frame height
                        // set just after.
                        var buttonHeightConstraint = NSLayoutConstraint.Create(
                            button,
                            NSLayoutAttribute.Height,
                            NSLayoutRelation.Equal,
                            null,
                            NSLayoutAttribute.NoAttribute,
                            1,
                            50
                        );

                        var btnFrame = button.Frame;
                        btnFrame.Height = 60;

                        button.Frame = btnFrame;

                        // The title label is inset 10 points from each side of the button. Lines =
                        // 0 below lets long answers wrap inside that width.
                        var buttonContentHorizontalAlignmentConstraint1 = NSLayoutConstraint.Create(
                            button.TitleLabel,
                            NSLayoutAttribute.Left,
                            NSLayoutRelation.Equal,
                            button,
                            NSLayoutAttribute.Left,
                            1.0f,
                            10f
                        );

                        var buttonContentHorizontalAlignmentConstraint2 = NSLayoutConstraint.Create(
                            button.TitleLabel,
                            NSLayoutAttribute.Right,
                            NSLayoutRelation.Equal,
                            button,
                            NSLayoutAttribute.Right,
                            1.0f,
                            -10f
                        );

                        // A selected option is drawn as white text on a solid blue image made from
                        // RGB 51, 85, 255; unselected options keep black text on the "HairButton"
                        // image.
                        var responseColor = UIColor.Black;
                        if (srvc.CurrentQuestion.ResponseOptions[x].UserSelected) {
                            responseColor = UIColor.White;
                            button.SetBackgroundImage(UIColor.FromRGB(51, 85, 255).CGColor.ToImage(), UIControlState.Normal);
                        }

                        button.TitleLabel.Lines = 0;
                        button.SetTitleColor(responseColor, UIControlState.Normal);

                        laySlideFadeInUI.AddSubview(button);
                        var buttonXLocationConstraint = NSLayoutConstraint.Create(
                            button,
                            NSLayoutAttribute.CenterX,
                            NSLayoutRelation.Equal,
                            laySlideFadeInUI,
                            NSLayoutAttribute.CenterX,
                            1,
                            0
                        );
                        // Buttons stack from the top at 30 + 70 × index points. The third option
                        // (index 2) sits at 170, and with 50-point-tall buttons this leaves a
                        // 20-point gap between them.
                        var buttonYLocationConstraint = NSLayoutConstraint.Create(
                            button,
                            NSLayoutAttribute.Top,
                            NSLayoutRelation.Equal,
                            laySlideFadeInUI,
                            NSLayoutAttribute.Top,
                            1,
                            (x * 70) + 30
                        );

                        // Each button is as wide as the container minus 20 points, and is centred
                        // by the X constraint above.
                        var buttonWidthConstraint = NSLayoutConstraint.Create(
                            button,
                            NSLayoutAttribute.Width,
                            NSLayoutRelation.Equal,
                            laySlideFadeInUI,
                            NSLayoutAttribute.Width,
                            1f,
                            -20f
                        );
                        // setup button controls
                        button.UserInteractionEnabled = srvc.CurrentSession.IsGraded == false && (CourseEngineApp.ShowAnswerAndExplanationText == true);
                        button.TranslatesAutoresizingMaskIntoConstraints = false;
                        // Buttons take taps only while the session is ungraded and explanations
                        // are shown. A tap records the choice, rebuilds the whole slide through
                        // ShowSlide, and then recolours the rebuilt buttons: the one whose tag
                        // matches the tapped index turns blue and white, and every other turns
                        // white and black.
                        button.TouchUpInside += (sender, e) => {
                            var btn = sender as UIButton;
                            SetAnswerChoice((int)btn.Tag);
                            ShowSlide();
                                foreach (var view in laySlideFadeInUI.Subviews) {
                                    if (view.GetType() == typeof(UIButton)) {
                                        var viewButton = view as UIButton;
                                        if ((int)viewButton.Tag == (int)btn.Tag) {
                                            viewButton.SetBackgroundImage(UIColor.FromRGB(51, 85, 255).CGColor.ToImage(), UIControlState.Normal);
                                            viewButton.SetTitleColor(UIColor.White, UIControlState.Normal);
                                        } else
                                        {
                                            viewButton.SetBackgroundImage(UIColor.White.CGColor.ToImage(), UIControlState.Normal);
                                            viewButton.SetTitleColor(UIColor.Black, UIControlState.Normal);
                                        }
                                    }
                                }
                        };
                        // Constraints that relate the button to the container go on View, a common
                        // ancestor of both. Constraints on the button alone or its title label go
                        // on the button.
                        View.AddConstraints(new NSLayoutConstraint[] {
                                                    buttonXLocationConstraint,
                                                    buttonYLocationConstraint,
                                                    buttonWidthConstraint
                                                });
                        button.AddConstraints(new NSLayoutConstraint[] {
                                                    buttonHeightConstraint,
                                                    buttonContentHorizontalAlignmentConstraint1,
                                                    buttonContentHorizontalAlignmentConstraint2
                                                });
                    }
                    break;
                // These types get no input here; their controls come from ResetButtonStates and
                // ShowSlideBarFeedback.
                case "Self Grade":
                    break;
                case "Flash Card":
                    break;
                case "Estimation":
                    // The keyboard follows the content type: String uses the default keyboard,
                    // Decimal the decimal pad, and any other type the number pad.
                    var textView = new UIPlainTextView();
                    switch (question.EstimationContentType)
                    {
                        case EstimationContentType.String:
                            textView.KeyboardType = UIKeyboardType.Default;
                            break;
                        case EstimationContentType.Decimal:
                            textView.KeyboardType = UIKeyboardType.DecimalPad;
                            break;
                        default:
                            textView.KeyboardType = UIKeyboardType.NumberPad;
                            break;
                    }
                    textView.TranslatesAutoresizingMaskIntoConstraints = false;
                    textView.Layer.ShadowOffset = new CGSize(32, 32);
                    textView.Layer.ShadowOpacity = 0.3f;
                    textView.Layer.ShadowRadius = 16;
                    textView.Layer.ShadowColor = UIColor.Black.CGColor;
                    textView.TextContainerInset = new UIEdgeInsets(5, 5, 5, 5);
                    textView.BackgroundColor = UIColor.Clear;
                    textView.ScrollEnabled = false;
                    // When editing ends with non-blank text, the text is decorated with the input
                    // mask (unless decoration is switched off) and then recorded through
                    // SetAnswerChoice(0, text), so the stored answer includes the decoration.
                    // Blank or whitespace-only input leaves any earlier answer unchanged.
                    textView.EditingEnded += (sender, e) =>
                    {
                        var tv = (UIPlainTextView)sender;
                        if (!string.IsNullOrWhiteSpace(tv.Text))
                        {
                            // Decoration runs unless the flag is false.
                            if(question.DecorateElementsOnInput != false)
                            {
                                tv.DecorateText(question.EstimationInputMask, tv.Text);
                            }
                            SetAnswerChoice(0, tv.Text);
                        }
                    };
                    // Return never inserts a newline. If the field has an input accessory toolbar,
                    // the Return key fires the action of its item at index 3, just as tapping that
                    // item would; the toolbar must then have at least four items.
                    textView.ShouldReturn = delegate (UITextView arg)
                    {
                        var tv = (UIPlainTextView)arg;
                        if (tv.InputAccessoryView != null)
                        {
                            var doneItem = ((UIToolbar)tv.InputAccessoryView)?.Items[3];
                            if (doneItem != null)
                            {
                                UIApplication.SharedApplication.SendAction(doneItem.Action, doneItem.Target, doneItem, null);
                            }
                        }
                        return false;
                    };
                    laySlideFadeInUI.AddSubview(textView);
                    // Width 60 and height 40 are constants (multiplier 0 with no second item). The
                    // field sits 25 points in from the leading edge and 30 down from the top, with
                    // its bottom pinned to the container's bottom.
                    View.AddConstraints(new NSLayoutConstraint[]
                    {
                        NSLayoutConstraint.Create(textView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 0.0f, 60),
                        NSLayoutConstraint.Create(textView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 0.0f, 40),
                        NSLayoutConstraint.Create(textView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, laySlideFadeInUI, NSLayoutAttribute.Leading, 1.0f, 25),
                        NSLayoutConstraint.Create(textView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, laySlideFadeInUI, NSLayoutAttribute.Top, 1.0f, 30.0f),
                        NSLayoutConstraint.Create(textView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, laySlideFadeInUI, NSLayoutAttribute.Bottom, 1.0f, 0)
                    });
                    // Restores the saved answer by stripping the literal marker "*{{%%}}*" and
                    // reparsing with the mask. This expects EstimationResponse to be non-null
                    // whenever a UserResponse exists.
                    if(question.UserResponse == null)
                    {
                        textView.Text = String.Empty;
                    }
                    else
                    {
                        var newEstimation = Estimation.Estimation.parse(question.UserResponse.EstimationResponse.Replace("*{{%%}}*", ""), question.EstimationInputMask);
                        textView.Text = newEstimation.ToString();
                    }
                    if(question.DecorateElementsOnInput != false)
                    {
                        textView.DecorateText();
                    }
                    textView.UseAppInputDetails(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Colours correctness for NO_ANSWER self-grade questions. A selected wrong option turns
        /// its button's title red, and each option then updates the type-specific labels. Flash
        /// Card and True/False are handled per option; other types update labels only for selected
        /// options.
        /// </summary>
        private void ShowAnswerFeedback(QuestionV2 question) {
            foreach (var response in question.ResponseOptions) {
                if (response.UserSelected) {
                    if (response.ResponseCorrectness == false) {
                        foreach (var view in laySlideFadeInUI.Subviews) {
                            if (view.GetType() == typeof(UIButton)) {
                                var button = view as UIButton;
                                // Matches buttons to options through the button's Tag used as an
                                // index into ResponseOptions, comparing ResponseIDs.
                                if (response.ResponseID == question.ResponseOptions[(int)button.Tag].ResponseID) {
                                    button.SetTitleColor(UIColor.Red, UIControlState.Normal);
                                }
                            }
                        }
                    }
                }

                // Runs once per option, so the flash-card label's final visibility comes from the
                // last option in the list: it stays shown only if that option's text is "True".
                if (question.QuestionType == "Flash Card") {
                    if (response.ResponseText == "True") {
                        lblFlashCardResponse.TextColor = response.ResponseCorrectness.Value == true ? UIColor.Black : UIColor.Red;
                        lblFlashCardResponse.Hidden = false;
                    } else {
                        lblFlashCardResponse.Hidden = true;
                    }
                } else if (question.QuestionType == "True/False") {
                    layTrueFalse.Hidden = false;
                    // "True" fills the true-side label and button; any other text fills the false
                    // side. The text is black with a check icon when ResponseCorrect is true and
                    // red with an X icon otherwise. ResponseCorrect.Value throws if it is null.
                    if (response.ResponseText == "True") {
                        lblTrueExplanation.Text = response.ResponseExplanation;
                        lblTrueExplanation.TextColor = response.ResponseCorrect.Value == true ? UIColor.Black : UIColor.Red;
                        lblTrueExplanation.Hidden = false;
                        btnTrue.SetImage(UIImage.FromBundle(response.ResponseCorrect.Value ? "icocheck" : "icoX"), UIControlState.Normal);
                    } else {
                        lblFalseExplanation.Text = response.ResponseExplanation;
                        lblFalseExplanation.TextColor = response.ResponseCorrect.Value == true ? UIColor.Black : UIColor.Red;
                        lblFalseExplanation.Hidden = false;
                        btnFalse.SetImage(UIImage.FromBundle(response.ResponseCorrect.Value ? "icocheck" : "icoX"), UIControlState.Normal);
                    }
                } else {
                    // A selected wrong option on a question answered wrongly shows two
                    // explanations: the chosen one in red, and in black the one from the first
                    // option marked correct. If no option is marked correct, FindIndex returns −1
                    // and the lookup throws.
                    if (response.UserSelected && question.ResponseCorrect.Value == false && response.ResponseCorrectness.Value == false) {
                        lblIncorrectExplanation.Hidden = false;
                        lblCorrectExplanation.Hidden = true;
                        btnCorrect.SetImage(UIImage.FromBundle("icocheck"), UIControlState.Normal);
                        lblIncorrectExplanation.Text = response.ResponseExplanation;
                        lblIncorrectExplanation.TextColor = UIColor.Red;
                        lblIncorrectExplanation.Hidden = false;

                        lblCorrectExplanation.Hidden = false;
                        lblCorrectExplanation.Text = question.ResponseOptions[question.ResponseOptions.FindIndex(r => r.ResponseCorrectness == true)].ResponseExplanation;
                        lblCorrectExplanation.TextColor = UIColor.Black;
                    } else if (response.UserSelected) {
                        lblCorrectExplanation.Text = response.ResponseExplanation;
                        lblCorrectExplanation.TextColor = response.ResponseCorrectness.Value == true ? UIColor.Black : UIColor.Red;
                        lblCorrectExplanation.Hidden = false;
                        btnCorrect.SetImage(UIImage.FromBundle(response.ResponseCorrectness.Value ? "icocheck" : "icoX"), UIControlState.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Only Self Grade questions show the score bar. The correct circle is filled when the mark
        /// is "Y"; the incorrect circle is filled when a response exists with no mark. With no
        /// response at all, both circles are outlined.
        /// </summary>
        private void ShowSlideBarFeedback(QuestionV2 question) {
            if (question.QuestionType == "Self Grade") {
                laySelfScore.Hidden = false;
                btnCorrect.SetImage(UIImage.FromBundle((question.UserResponse != null && question.UserResponse.UserCheckMark == "Y") ? "CircleFull" : "CircleOutline"), UIControlState.Normal);
                btnIncorrect.SetImage(UIImage.FromBundle((question.UserResponse != null && question.UserResponse.UserCheckMark == null) ? "CircleFull" : "CircleOutline"), UIControlState.Normal);
                // The previous closure is detached before a new one is attached, so exactly one
                // handler per button is ever live. The closure captures this question, so taps
                // apply to it until the next call replaces the handler.
                if (_correctHandler != null) {
                    btnCorrect.TouchUpInside -= _correctHandler;
                }
                _correctHandler = (sender, e) => {
                    if (question.UserResponse == null) {
                        question.UserResponse = new UserResponse();
                    }
                    // The correct button toggles the mark between "Y" and null and then redraws
                    // itself. The incorrect button below always clears the mark.
                    question.UserResponse.UserCheckMark = (question.UserResponse.UserCheckMark == null) ? "Y" : null;
                    ShowSlideBarFeedback(question);
                };
                btnCorrect.TouchUpInside += _correctHandler;
                if (_incorrectHandler != null) {
                    btnIncorrect.TouchUpInside -= _incorrectHandler;
                }
                _incorrectHandler = (sender, e) => {
                    if (question.UserResponse == null) {
                        question.UserResponse = new UserResponse();
                    }
                    question.UserResponse.UserCheckMark = null;
                    ShowSlideBarFeedback(question);
                };
                btnIncorrect.TouchUpInside += _incorrectHandler;
            }
        }

        /// <summary>
        /// Posts the session only when it has unsaved changes and the user has a profile id. The
        /// second argument is true when the session has no id yet, and the returned id is stored.
        /// It then grades locally, logs completion, shows the score alert and moves on through
        /// GoToSlide(-1). As an async void method, any exception from the post is not caught here.
        /// </summary>
        private async void GradeTest() {
            if (srvc.CurrentSession.IsDirty == true && srvc.LoggedInUser.UserProfileId != null) {
                var result = await apisrvc.PostStudySession(srvc.CurrentSession, srvc.CurrentSession.SessionID == null);
                srvc.CurrentSession.SessionID = result.SessionID;
            }
            // app logic for the slide
            srvc.GradeTest();
            // analytics
            CourseEngineApp.Analytics.TrackEvent("Test Session Completed", new Dictionary<string, string> {
                        {
                            "id",srvc.CurrentSession.SessionID.ToString()
                        }
                    });
            alertsrvc.Alert("Test Score").OK();
            GoToSlide(-1, false);
        }

        /// <summary>
        /// Goes to slide.
        /// </summary>
        /// <param name="idx">Idx.</param>
        /// <param name="animated">Animated.</param>
        private void GoToSlide(int idx, bool animated = false) {
            // idx −1 means "no particular question". A graded session with questions shows the
            // review list when idx is −1. Any other graded case sends phones back and shows
            // results elsewhere. For ungraded sessions, phones go to the requested question (or
            // back, for −1), while other devices present the study review list whatever idx is.
            if (srvc.CurrentSession.IsGraded == true) {
                // only show the review screen if results screen is active
                if (srvc.CurrentSession.Questions.Count > 0 && idx == -1) {
                    UIViewController popUpViewController = new TestReviewQnaVC(this);
                    UINavigationController nav = null;
                    // Regular size classes get a custom fade transition, set on both the
                    // navigation controller and its content; others use popover presentation with
                    // a cross-dissolve.
                    if (srvc.IsRegularSizeClass) {
                        nav = new UINavigationController(popUpViewController) {
                            ModalPresentationStyle = UIModalPresentationStyle.Custom,
                            TransitioningDelegate = new GenericModalTransition(TransitionType.Fade),
                            ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve,
                            ModalPresentationCapturesStatusBarAppearance = true
                        };
                        nav.ModalPresentationStyle = UIModalPresentationStyle.Custom;
                        nav.TransitioningDelegate = new GenericModalTransition(TransitionType.Fade);
                        popUpViewController.ModalPresentationStyle = UIModalPresentationStyle.Custom;
                        popUpViewController.TransitioningDelegate = new GenericModalTransition(TransitionType.Fade);
                        popUpViewController.ModalPresentationCapturesStatusBarAppearance = true;
                    } else {
                        nav = new UINavigationController(popUpViewController) {
                            ModalPresentationStyle = UIModalPresentationStyle.Popover,
                            ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve,
                            ModalPresentationCapturesStatusBarAppearance = true
                        };
                        popUpViewController.ModalPresentationCapturesStatusBarAppearance = true;
                    }
                    PresentViewController(nav, true, null);
                } else {
                    if (srvc.IsUserInterfaceIdiomPhone) {
                        // Any controller presented over the parent is dismissed before this screen
                        // is popped without an animation.
                        var presented = ParentViewController.PresentedViewController;
                        if (presented != null) {
                            ParentViewController.DismissViewController(true, null);
                        }
                        _navController.PopViewController(false);
                    } else {
                        UINavigationController nav = null;
                        if (srvc.IsRegularSizeClass) {
                            nav = new UINavigationController(new TestResultsVC(CourseEngineApp.State.Course, CourseEngineApp.State.CurrentSession)) {
                                ModalPresentationStyle = UIModalPresentationStyle.Custom,
                                TransitioningDelegate = new GenericModalTransition(TransitionType.Fade),
                                ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve,
                                ModalPresentationCapturesStatusBarAppearance = true
                            };
                            nav.ModalPresentationStyle = UIModalPresentationStyle.Custom;
                            nav.TransitioningDelegate = new GenericModalTransition(TransitionType.Fade);
                        } else {
                            nav = new UINavigationController(new TestResultsVC(CourseEngineApp.State.Course, CourseEngineApp.State.CurrentSession)) {
                                ModalPresentationStyle = UIModalPresentationStyle.Popover,
                                ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve,
                                ModalPresentationCapturesStatusBarAppearance = true
                            };
                        }
                        PresentViewController(nav, true, null);
                    }
                }
            } else {
                // idx −1 asks srvc for nothing and leaves q null, which on a phone leads back out
                // of the test. A phone with a valid index redraws in place.
                var q = idx == -1 ? null : srvc.GoToSlide(idx);
                if (srvc.IsUserInterfaceIdiomPhone) {
                    if (q == null) {
                        var presented = ParentViewController.PresentedViewController;
                        if (presented != null) {
                            ParentViewController.DismissViewController(true, null);
                        }
                        _navController.PopViewController(false);
                    } else {
                        ShowSlide();
                    }
                } else {
                    UINavigationController nav = null;
                    if (srvc.IsRegularSizeClass) {
                        nav = new UINavigationController(new StudyReviewNav(this, false)) {
                            ModalPresentationStyle = UIModalPresentationStyle.Custom,
                            TransitioningDelegate = new GenericModalTransition(TransitionType.Fade),
                            ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve,
                            ModalPresentationCapturesStatusBarAppearance = true
                        };
                        nav.ModalPresentationStyle = UIModalPresentationStyle.Custom;
                        nav.TransitioningDelegate = new GenericModalTransition(TransitionType.Fade);
                    } else {
                        nav = new UINavigationController(new StudyReviewNav(this, false)) {
                            ModalPresentationStyle = UIModalPresentationStyle.Popover,
                            ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve,
                            ModalPresentationCapturesStatusBarAppearance = true
                        };
                    }
                    PresentViewController(nav, true, null);
                }
            }
        }

        /// <summary>
        /// Shows the notes panel and shrinks the question area to make room. The panel is 800
        /// points wide and centred when laySwipe is at least 800 wide; otherwise it spans the
        /// screen minus 25 points on each side. A 375-wide screen gives x = 187.5 − 162.5 = 25 and
        /// width 325.
        /// </summary>
        private void ShowNotes() {
            // Get screen and frame dimensions
            CGRect scrnRect = UIScreen.MainScreen.Bounds;
            CGRect myRect = new CGRect(scrnRect.X + (scrnRect.Width / 2) - (laySwipe.Frame.Width < 800 ? (scrnRect.Width / 2f - 25) : 400), View.Frame.Height - 130 - 120, laySwipe.Frame.Width < 800 ? (scrnRect.Width - 50) : 800, 225);
            // The threshold is 150 + 130 + 10 = 290 points of laySwipe height. Shorter areas only
            // recompute the rectangle's Y. Taller areas animate the panel in 15 steps of about 10
            // ms, growing its height from 187.5 by i / 75 × 37.5 points, so i = 70 gives 222.5.
            if (laySwipe.Frame.Height < 150 + 130 + 10) {
                myRect.Y = View.Frame.Height - myRect.Height - 120;
            } else {
                myRect = new CGRect(scrnRect.X + (scrnRect.Width / 2) - (laySwipe.Frame.Width < 800 ? (scrnRect.Width / 2f - 25) : 400), View.Frame.Height - (150 + 130 + 10) - 120, laySwipe.Frame.Width < 800 ? (scrnRect.Width - 50) : 800, 225 - (150 - 225f / 2f));
                Task.Factory.StartNew(async () => {
                    for (int i = 0; i < 75; i += 5) {
                        await Task.Delay(10);
                        InvokeOnMainThread(() => {
                            myRect.Height = 225 - (150 - 225f / 2f) + ((float)i / 75f * (150 - (225f / 2f)));
                            layNotesHolder.Frame = myRect;
                            // During each step the fade-in container and the web view lose 95
                            // points of height, and the page element is resized to the web view
                            // height minus 150 before updateQuestionWidth(0) is called.
                            laySlideFadeInUI.Frame = new CGRect(0, 0, laySwipe.Frame.Width - 20, laySwipe.Frame.Height - 20 - 75);
                            webView.Frame = new CGRect(webView.Frame.X, webView.Frame.Y, laySwipe.Frame.Width - 20, laySwipe.Frame.Height - 20 - 75);
                            webView.EvaluateJavaScript(string.Format("document.getElementById('question-and-action').style.width='{0}px'; document.getElementById('question-and-action').style.height='{1}px'; updateQuestionWidth({2});", laySwipe.Frame.Width, webView.Frame.Height - 150, 0), delegate (NSObject result, NSError error) { });
                        });
                    }
                });
            }

            // When the panel is not yet visible, the content is resized at once, with the web view
            // reserving 85 points instead of the 95 used in the animation.
            if (layNotesHolder.Hidden == true) {
                laySlideFadeInUI.Frame = new CGRect(0, 0, laySwipe.Frame.Width - 20, laySwipe.Frame.Height - 20 - 75);
                webView.Frame = new CGRect(webView.Frame.X, webView.Frame.Y, laySwipe.Frame.Width - 20, laySwipe.Frame.Height - 20 - 65);
                webView.EvaluateJavaScript(string.Format("document.getElementById('question-and-action').style.width='{0}px'; document.getElementById('question-and-action').style.height='{1}px'; updateQuestionWidth({2});", laySwipe.Frame.Width, webView.Frame.Height - 150, 0), delegate (NSObject result, NSError error) { });
            }

            layNotesHolder.Hidden = false;
        }

        /// <summary>
        /// Animates the notes panel back down in 15 steps of about 10 ms: height = 95 + i / 75 ×
        /// 55, from 150 at i = 75 down to about 98.7 at i = 5. After 300 ms more it hides the panel
        /// and the self-score bar and dismisses any presented controller.
        /// </summary>
        private void HideNotes() {
            // Get screen and frame dimensions
            CGRect scrnRect = UIScreen.MainScreen.Bounds;
            CGRect myRect = new CGRect(scrnRect.X + (scrnRect.Width / 2) - (laySwipe.Frame.Width < 800 ? (scrnRect.Width / 2f - 25) : 400), View.Frame.Height - 130 - 75, laySwipe.Frame.Width < 800 ? (scrnRect.Width - 50) : 800, 150);
            if (laySwipe.Frame.Height < 150 + 130 + 10) {
                // laySwipe areas shorter than 290 points place the panel 60 points above the
                // bottom edge instead of 205 points up.
                myRect.Y = View.Frame.Height - myRect.Height - 60;
            }

            // Transform
            Task.Factory.StartNew(async () => {
                for (int i = 75; i > 0; i -= 5) {
                    await Task.Delay(10);
                    InvokeOnMainThread(() => {
                        myRect.Height = (150 - 55) + ((float)i / 75f * (150 - (150 - 55)));
                        layNotesHolder.Frame = myRect;
                        laySlideFadeInUI.Frame = new CGRect(0, 0, laySwipe.Frame.Width - 20, laySwipe.Frame.Height - 20 - 65);
                        webView.Frame = new CGRect(webView.Frame.X, webView.Frame.Y, laySwipe.Frame.Width - 20, laySwipe.Frame.Height - 20 - 65);
                        webView.EvaluateJavaScript(string.Format("document.getElementById('question-and-action').style.width='{0}px'; document.getElementById('question-and-action').style.height='{1}px'; updateQuestionWidth({2});", laySwipe.Frame.Width, webView.Frame.Height - 150, 0), delegate (NSObject result, NSError error) { });
                    });
                }
                await Task.Delay(300);
                InvokeOnMainThread(() => {
                    myRect = new CGRect(scrnRect.X + (scrnRect.Width / 2) - (laySwipe.Frame.Width < 800 ? (scrnRect.Width / 2f - 25) : 400), View.Frame.Height + 10, laySwipe.Frame.Width < 800 ? (scrnRect.Width - 50) : 800, 150);
                    // When feedback is hidden or in NO_ANSWER mode, the question is not Self
                    // Grade, the self-score bar is visible and Next is not first responder,
                    // laySwipe moves to x 46, shifts down 50 points and grows by the bar's height
                    // to fill the space the bar leaves.
                    if (((srvc.CurrentSession.IsGraded == true || srvc.CurrentSession.AnswerModeType.Contains("Test")) ||
                        CourseEngineApp.ShowAnswerAndExplanationText == false ||
                        (CourseEngineApp.ShowAnswerAndExplanationText &&
                        srvc.CurrentQuestion.SelfGradeModeType == "NO_ANSWER")) &&
                        srvc.CurrentQuestion.QuestionType != "Self Grade" &&
                        !laySelfScore.Hidden &&
                        !btnNext.IsFirstResponder) {

                        laySwipe.Frame = new CGRect(46, laySwipe.Frame.Y + 50, laySwipe.Frame.Width, laySwipe.Frame.Height + laySelfScore.Frame.Height);
                    }
                    laySelfScore.Hidden = true;
                    layNotesHolder.Hidden = true;
                    PresentedViewController?.DismissViewController(true, null);
                });
            });

            // The note icon is set at once, not after the animation: the plain icon when the notes
            // text is null or only whitespace, and the highlighted one otherwise.
            if (txvNotes.Text == null || txvNotes.Text.Trim() == string.Empty) {
                btnNotes.SetImage(UIImage.FromBundle("note"), UIControlState.Normal);
            } else {
                btnNotes.SetImage(UIImage.FromBundle("note-h"), UIControlState.Normal);
            }

            txvNotes.ResignFirstResponder();
        }

        /// <summary>
        /// Hides every action button and every feedback label. Callers that need some of them back
        /// must run ResetButtonStates afterwards, as ShowSlide does.
        /// </summary>
        private void HideAll() {
            btnCorrect.Hidden = btnIncorrect.Hidden = btnNext.Hidden = btnGrade.Hidden = btnAnswer.Hidden = btnRef.Hidden = btnHints.Hidden = btnNotes.Hidden = btnFavorite.Hidden = true;
            lblIncorrectExplanation.Hidden = lblCorrectExplanation.Hidden = lblFlashCardResponse.Hidden = lblFalseExplanation.Hidden = layHints.Hidden = layTrueFalse.Hidden = true;
        }

        private void InitPadUI() {
            // Both scroll frames start below the status bar and are made shorter by its height.
            // The content is twice the frame width and 75 points less than its height, and then
            // GoToSlide(-1) chooses what to show.
            layScroll.Frame = layScrollContainer.Frame = new CGRect(0, UIApplication.SharedApplication.StatusBarFrame.Height, View.Frame.Width, View.Frame.Height - UIApplication.SharedApplication.StatusBarFrame.Height);
            layScroll.ContentSize = new CGSize(layScroll.Frame.Width * 2, layScroll.Frame.Height - 75);
            layScroll.SetNeedsDisplay();
            GoToSlide(-1, false);
        }
        #endregion

        #region IJavascriptListener implementation
        public void CalledFromScript(string args) {
            // Script callbacks may arrive off the main thread, so the web view is only touched
            // inside InvokeOnMainThread. A TestWebViewDelegate receives the first link and the
            // full list before the HTML in args loads against the app bundle URL.
            InvokeOnMainThread(() => {
                var navigationDelegate = ((webView.NavigationDelegate) as TestWebViewDelegate);
                if (navigationDelegate != null) {
                    navigationDelegate.Link = Links[0];
                    navigationDelegate.Links = Links;
                }
                webView.LoadHtmlString(new NSString(args), NSBundle.MainBundle.BundleUrl);
            });
        }

        public void CalledFromScript(string cmd, string args) {
            switch (cmd) {
                // Turns the current question into a multi-select question whose correct options
                // are those whose UserWeight, cast to int, equals 1, then grades the test. Without
                // a current question nothing happens; any other command, and args, are ignored.
                case "ReweightAnswer":
                    InvokeOnMainThread(() => {
                        var q = srvc.CurrentQuestion;
                        if (q == null) {
                            return;
                        }
                        q.IsMultipleSelectQuestion = true;
                        foreach (var ro in q.ResponseOptions) {
                            ro.ResponseCorrectness = (int)ro.UserWeight == 1;
                        }
                        GradeTest();
                    });
                    break;
                default:
                    break;
            }
        }

        public void CalledFromScript(Dictionary<string, string> args) {
        }

        public void SetNotes(string notes) {
        }
        #endregion

        #region Outlets
        /// <summary>
        /// Each [Outlet] property is bound by name to a view in the nib and stays null until the
        /// view has loaded.
        /// </summary>
        [Outlet]
        UIButton btnA { get; set; }

        [Outlet]
        UIButton btnAnswer { get; set; }

        [Outlet]
        UIButton btnB { get; set; }

        [Outlet]
        UIButton btnC { get; set; }

        [Outlet]
        UIButton btnClose { get; set; }

        [Outlet]
        UIButton btnCloseDropdown { get; set; }

        [Outlet]
        UIButton btnCorrect { get; set; }

        [Outlet]
        UIButton btnD { get; set; }

        [Outlet]
        UIButton btnDeleteNotes { get; set; }

        [Outlet]
        UIButton btnFalse { get; set; }

        [Outlet]
        UIButton btnFavorite { get; set; }

        [Outlet]
        UIButton btnGotoEnd { get; set; }

        [Outlet]
        UIButton btnGotoStart { get; set; }

        [Outlet]
        UIButton btnGrade { get; set; }

        [Outlet]
        UIButton btnHideNotes { get; set; }

        [Outlet]
        UIButton btnHints { get; set; }

        [Outlet]
        UIButton btnIncorrect { get; set; }

        [Outlet]
        UIButton btnNavVisibility { get; set; }

        [Outlet]
        UIButton btnNext { get; set; }

        [Outlet]
        UIButton btnNotes { get; set; }

        [Outlet]
        UIButton btnPrior { get; set; }

        [Outlet]
        UIButton btnRef { get; set; }

        [Outlet]
        UIButton btnSaveNotes { get; set; }

        [Outlet]
        UIButton btnTrue { get; set; }

        [Outlet]
        UIImageView imgHints { get; set; }

        [Outlet]
        UIImageView imgNavVisibility { get; set; }

        [Outlet]
        UIActivityIndicatorView indLoading { get; set; }

        [Outlet]
        UIView layFlashcard { get; set; }

        [Outlet]
        UIView layHints { get; set; }

        [Outlet]
        UIView layMc { get; set; }

        [Outlet]
        UIView layNavVisibility { get; set; }

        [Outlet]
        UIView layNext { get; set; }

        [Outlet]
        UIView layNotes { get; set; }

        /// <summary>
        /// The notes panel whose frame ShowNotes and HideNotes animate.
        /// </summary>
        [Outlet]
        UIView layNotesHolder { get; set; }

        [Outlet]
        UIView layPrior { get; set; }

        [Outlet]
        UIView laySaving { get; set; }

        [Outlet]
        UIScrollView layScroll { get; set; }

        [Outlet]
        UIView layScrollContainer { get; set; }

        [Outlet]
        UIView laySelfScore { get; set; }

        [Outlet]
        UIView laySlides { get; set; }

        /// <summary>
        /// The area that receives the swipe gestures and whose size drives the web view, notes
        /// panel and JavaScript sizing.
        /// </summary>
        [Outlet]
        UIView laySwipe { get; set; }

        [Outlet]
        UIView layTrueFalse { get; set; }

        [Outlet]
        UILabel lblHints { get; set; }

        [Outlet]
        UILabel lblNavVisibility { get; set; }

        [Outlet]
        UILabel lblNotesTitle { get; set; }

        [Outlet]
        UILabel lblSlide { get; set; }

        [Outlet]
        UILabel lblUnit { get; set; }

        [Outlet]
        UITextView txvNotes { get; set; }

        /// <summary>
        /// Shows the HTML built for each question and runs the JavaScript that sizes its
        /// question-and-action element.
        /// </summary>
        [Outlet]
        WKWebView webView { get; set; }

        /// <summary>
        /// Disposes each outlet's native wrapper and sets the property to null. Each call is
        /// guarded by a null check, so calling this again only skips outlets already released.
        /// </summary>
        void ReleaseDesignerOutlets() {
            if (btnA != null) { btnA.Dispose(); btnA = null; }
            if (btnAnswer != null) { btnAnswer.Dispose(); btnAnswer = null; }
            if (btnB != null) { btnB.Dispose(); btnB = null; }
            if (btnC != null) { btnC.Dispose(); btnC = null; }
            if (btnClose != null) { btnClose.Dispose(); btnClose = null; }
            if (btnCloseDropdown != null) { btnCloseDropdown.Dispose(); btnCloseDropdown = null; }
            if (btnCorrect != null) { btnCorrect.Dispose(); btnCorrect = null; }
            if (btnD != null) { btnD.Dispose(); btnD = null; }
            if (btnDeleteNotes != null) { btnDeleteNotes.Dispose(); btnDeleteNotes = null; }
            if (btnFalse != null) { btnFalse.Dispose(); btnFalse = null; }
            if (btnFavorite != null) { btnFavorite.Dispose(); btnFavorite = null; }
            if (btnGotoEnd != null) { btnGotoEnd.Dispose(); btnGotoEnd = null; }
            if (btnGotoStart != null) { btnGotoStart.Dispose(); btnGotoStart = null; }
            if (btnGrade != null) { btnGrade.Dispose(); btnGrade = null; }
            if (btnHideNotes != null) { btnHideNotes.Dispose(); btnHideNotes = null; }
            if (btnHints != null) { btnHints.Dispose(); btnHints = null; }
            if (btnIncorrect != null) { btnIncorrect.Dispose(); btnIncorrect = null; }
            if (btnNavVisibility != null) { btnNavVisibility.Dispose(); btnNavVisibility = null; }
            if (btnNext != null) { btnNext.Dispose(); btnNext = null; }
            if (btnNotes != null) { btnNotes.Dispose(); btnNotes = null; }
            if (btnPrior != null) { btnPrior.Dispose(); btnPrior = null; }
            if (btnRef != null) { btnRef.Dispose(); btnRef = null; }
            if (btnSaveNotes != null) { btnSaveNotes.Dispose(); btnSaveNotes = null; }
            if (btnTrue != null) { btnTrue.Dispose(); btnTrue = null; }
            if (imgHints != null) { imgHints.Dispose(); imgHints = null; }
            if (imgNavVisibility != null) { imgNavVisibility.Dispose(); imgNavVisibility = null; }
            if (indLoading != null) { indLoading.Dispose(); indLoading = null; }
            if (layFlashcard != null) { layFlashcard.Dispose(); layFlashcard = null; }
            if (layHints != null) { layHints.Dispose(); layHints = null; }
            if (layMc != null) { layMc.Dispose(); layMc = null; }
            if (layNavVisibility != null) { layNavVisibility.Dispose(); layNavVisibility = null; }
            if (layNext != null) { layNext.Dispose(); layNext = null; }
            if (layNotes != null) { layNotes.Dispose(); layNotes = null; }
            if (layNotesHolder != null) { layNotesHolder.Dispose(); layNotesHolder = null; }
            if (layPrior != null) { layPrior.Dispose(); layPrior = null; }
            if (laySaving != null) { laySaving.Dispose(); laySaving = null; }
            if (layScroll != null) { layScroll.Dispose(); layScroll = null; }
            if (layScrollContainer != null) { layScrollContainer.Dispose(); layScrollContainer = null; }
            if (laySelfScore != null) { laySelfScore.Dispose(); laySelfScore = null; }
            if (laySlides != null) { laySlides.Dispose(); laySlides = null; }
            if (laySwipe != null) { laySwipe.Dispose(); laySwipe = null; }
            if (layTrueFalse != null) { layTrueFalse.Dispose(); layTrueFalse = null; }
            if (lblHints != null) { lblHints.Dispose(); lblHints = null; }
            if (lblNavVisibility != null) { lblNavVisibility.Dispose(); lblNavVisibility = null; }
            if (lblNotesTitle != null) { lblNotesTitle.Dispose(); lblNotesTitle = null; }
            if (lblSlide != null) { lblSlide.Dispose(); lblSlide = null; }
            if (lblUnit != null) { lblUnit.Dispose(); lblUnit = null; }
            if (txvNotes != null) { txvNotes.Dispose(); txvNotes = null; }
            if (webView != null) { webView.Dispose(); webView = null; }
        }
        #endregion
    }
}
