/*
 * Shows a study folder's progress and lets the user start a flashcard list or a question test from
 * the settings chosen on screen. An instance is built around either a folder or a content item,
 * and only that one field is set. ViewDidLoad styles the buttons, hooks them up and fills the
 * status area through ShowProgress. Each test button reads the on-screen settings into TestOptions
 * and passes them to TestSessions.Create. It keeps the result in Session and pushes a
 * TestQuestionsVC for it. Refresh and the foreground handler re-run ShowProgress so the figures
 * stay current.
 */
using System;
using System.Threading.Tasks;

using Foundation;
using UIKit;


using Microsoft.AppCenter.Analytics;



using CourseEngine.Core.Models;
using CourseEngine.Core.Enums;
using TinyIoC;


namespace LANDELIN.iOS
{
    /// <summary>
    /// The registered name ties this managed class to the native class that the nib and outlets
    /// refer to.
    /// </summary>
    [Register("TestOptionsVC")]
    public class TestOptionsVC : UIViewController, CourseEngine.Core.Interfaces.IRefresh
    {
        /// <summary>
        /// Only one of these two fields is set, by whichever constructor was used; the other stays
        /// null, and the ShowProgress overloads return early on null.
        /// </summary>
        ContentV2 _content;
        LearnBlockV2 _folder;

        /// <summary>
        /// Runs once, before the type is first used; it registers a PlatformService only when none
        /// is registered yet, so an earlier registration is kept.
        /// </summary>
        static TestOptionsVC()
        {
            if (!TinyIoCContainer.Current.CanResolve<IPlatformService>())
                TinyIoCContainer.Current.Register<IPlatformService>(new PlatformService());
        }

        /// <summary>
        /// The session the last test button built
        /// </summary>
        public TestSession Session { get; private set; }

        /// <summary>
        /// Loads the nib named "TestOptionsVC" from the main bundle, since the bundle argument is
        /// null.
        /// </summary>
        public TestOptionsVC(LearnBlockV2 folder) : base("TestOptionsVC", null)
        {
            _folder = folder;
        }

        public TestOptionsVC(ContentV2 content) : base("TestOptionsVC", null)
        {
            _content = content;
        }

        /// <summary>
        /// 0 on iPhone and 50 on every other idiom, such as iPad.
        /// </summary>
        public static int FooterHeight => (UserInterfaceIdiomIsPhone) ? 0 : 50;

        // Return true if iPhone user interface
        static bool UserInterfaceIdiomIsPhone
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        [Outlet]
        UIButton btnAfh1 { get; set; }

        [Outlet]
        UIButton btnCancel { get; set; }

        [Outlet]
        UIButton btnFlash { get; set; }

        [Outlet]
        UIButton btnGotIt { get; set; }

        [Outlet]
        UIButton btnMc { get; set; }

        [Outlet]
        UIButton btnMissed { get; set; }

        [Outlet]
        UIButton btnMissedTest { get; set; }

        [Outlet]
        UIImageView imgPending { get; set; }

        [Outlet]
        UIView layProgress { get; set; }

        [Outlet]
        UIView layStatus { get; set; }

        [Outlet]
        UIView layTips { get; set; }

        [Outlet]
        UILabel lblAccessDate { get; set; }

        [Outlet]
        UILabel lblIncorrect { get; set; }

        [Outlet]
        UILabel lblScore { get; set; }

        [Outlet]
        UILabel lblSeen { get; set; }

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UIProgressView prgProgress { get; set; }

        [Outlet]
        UISwitch swFeedback { get; set; }

        [Outlet]
        UISwitch swShowAll { get; set; }

        [Outlet]
        UISwitch swShuffle { get; set; }

        [Outlet]
        UITextField txtCount { get; set; }


        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Resolves the service that the static constructor guarantees is registered.
            var services = TinyIoCContainer.Current.Resolve<IPlatformService>();
            services.UpdateStatusBar(this);
            // Returning false stops the field's default Return handling; the keyboard closes
            // through ResignFirstResponder instead.
            txtCount.ShouldReturn = delegate {
                txtCount.ResignFirstResponder();
                return false;
            };
            var tapGesture = new UITapGestureRecognizer(HideKeyboard);
            // With CancelsTouchesInView off, a tap that closes the keyboard still reaches the
            // buttons and switches under it.
            tapGesture.CancelsTouchesInView = false;
            View.AddGestureRecognizer(tapGesture);

            // Both overloads are called; only the one whose argument is non-null does any work.
            ShowProgress(_folder);
            ShowProgress(_content);
            var bgColor = ApplicationHelper.PrimaryColor;
            // A folder screen goes back to the root of the stack. A class-wide review goes back to
            // the controller just below the top: with three controllers, Length - 2 is index 1, so
            // the stack needs at least two. Any other case is dismissed as a modal.
            btnCancel.TouchUpInside += (object sender, EventArgs e) => {
                if (_folder != null)
                {
                    NavigationController.PopToViewController(NavigationController.ViewControllers[0], true);
                }
                else if (ApplicationHelper.IsClassWideReview)
                {
                    NavigationController.PopToViewController(NavigationController.ViewControllers[
                        NavigationController.ViewControllers.Length - 2], true);
                }
                else
                {
                    DismissModalViewController(true);
                }
            };
            btnCancel.BackgroundColor = UIColor.Clear;
            btnCancel.SetTitleColor(ApplicationHelper.PrimaryColor, UIControlState.Normal);
            btnCancel.Layer.CornerRadius = 4;
            btnCancel.Layer.BorderColor = ApplicationHelper.PrimaryColor.CGColor;
            btnCancel.Layer.BorderWidth = 1;
            layTips.Hidden = !ApplicationHelper.IsClassWideReview;

            // In class-wide review, nothing below runs, so the option buttons keep their nib look
            // and get no touch handlers.
            if (ApplicationHelper.IsClassWideReview)
                return;
            var test = _folder;

            //Options
            btnFlash.SetImage(UIImage.FromBundle("flashcard_light_icon.png"), UIControlState.Normal);
            btnFlash.TintColor = bgColor;
            btnFlash.SetTitleColor(bgColor, UIControlState.Normal);
            btnFlash.Layer.CornerRadius = 5;
            btnFlash.Layer.BorderColor = bgColor.CGColor;
            btnFlash.Layer.BorderWidth = 1;
            // TouchDown starts the action on the first touch rather than on release; the returned
            // Task is discarded.
            btnFlash.TouchDown += delegate {
                initFlashcardList();
            };
            // The course-type icon needs a folder, so a content-only screen keeps the nib's image.
            if (test != null)
                btnAfh1.SetImage(UIImage.FromBundle(test.GetCourseType().GetAFHIcon()), UIControlState.Normal);
            btnAfh1.TintColor = bgColor;
            btnAfh1.SetTitleColor(bgColor, UIControlState.Normal);
            btnAfh1.Layer.CornerRadius = 5;
            btnAfh1.Layer.BorderColor = bgColor.CGColor;
            btnAfh1.Layer.BorderWidth = 1;
            btnAfh1.TouchDown += delegate {
                initOptionQuestions();
            };
            btnMc.SetImage(UIImage.FromBundle("quest_multiple_choice.png"), UIControlState.Normal);
            btnMc.Layer.CornerRadius = 5;
            btnMc.Layer.BorderColor = bgColor.CGColor;
            btnMc.Layer.BorderWidth = 1;
            btnMc.TouchDown += delegate {
                initQuestions(false);
            };
            btnMissedTest.SetImage(UIImage.FromBundle("QuestionsMissedIcon.png"), UIControlState.Normal);
            btnMissedTest.Layer.CornerRadius = 5;
            btnMissedTest.Layer.BorderColor = bgColor.CGColor;
            btnMissedTest.Layer.BorderWidth = 1;
            btnMissedTest.TouchDown += delegate {
                initQuestions(true);
            };

            // For a content item, only multiple choice of these three buttons is shown. For a
            // folder, the flashcard course type hides multiple choice and every other type hides
            // flashcards. The AFH button is also hidden when the course type has no area.
            if (_content != null)
            {
                btnMc.Hidden = false;
                btnFlash.Hidden = true;
                btnAfh1.Hidden = true;
            }
            else
            {
                if (test.GetCourseType() == CourseType.FlashCard)
                {
                    btnMc.Hidden = true;
                }
                else
                {
                    btnFlash.Hidden = true;
                }
                if (!test.GetCourseType().HasArea())
                    btnAfh1.Hidden = true;
            }

            //Status
            layStatus.Layer.BorderWidth = 1;
            layStatus.Layer.BorderColor = UIColor.FromRGB(176, 186, 190).CGColor;
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            // Marks the view for layout, which leads to ViewDidLayoutSubviews logging the margins.
            View.SetNeedsLayout();
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();
            Console.WriteLine("main bottom: " + ApplicationHelper.BottomMargin + " menu bar: " + ApplicationHelper.ToolbarHeight);
        }

        public override void ViewWillDisappear(bool animated)
        {
            // Disables the swipe-back gesture on the shared navigation controller. Unless this
            // instance is a FlashcardVC, it forces the device to portrait through the
            // "orientation" key. It then limits the app delegate's allowed orientations to
            // portrait.
            EdgesForExtendedLayout = UIRectEdge.None;
            NavigationController.InteractivePopGestureRecognizer.Enabled = false;
            if (!(this is FlashcardVC))
            {
                UIDevice.CurrentDevice.SetValueForKey(NSNumber.FromInt32((int)UIInterfaceOrientation.Portrait), new NSString("orientation"));
            }
            AppDelegate app = (AppDelegate)UIApplication.SharedApplication.Delegate;
            app.DefaultInterfaceOrientations = UIInterfaceOrientationMask.Portrait;
            base.ViewWillDisappear(animated);
        }

        /// <summary>
        /// Brings the folder's figures up to date when the app returns to the foreground.
        /// </summary>
        void HandleAppWillEnterForeground(NSNotification notification)
        {
            ShowProgress(_folder);
        }

        /// <summary>
        /// A folder with progress shows its counts, progress bar and accuracy; without progress the
        /// status and progress areas are hidden. Either way it sets the title, the AFH button
        /// title, the last-access date and the Study or Re-Study title.
        /// </summary>
        void ShowProgress(LearnBlockV2 value)
        {
            if (value == null) return;
            if (value.HasProgress())
            {
                var progress = value.GetProgress();
                layStatus.Hidden = layProgress.Hidden = false;
                // Flashcard course types measure against cards seen rather than the total question
                // count.
                int totalQuestions = (value.GetCourseType().ValueEqualsAny(CourseType.FlashCard, CourseType.AdvancedFlashcard)) ? progress.TotalSeen : progress.TotalQuestions;
                float totalCorrect = progress.TotalCorrect;
                float totalResponses = progress.TotalResponses;
                int totalPoints = (int)progress.TotalPoints;
                int seen = progress.SeenQuestions;
                int accuracy = 0;
                // Example: 15 seen of 60 gives percentDone 25 and a bar at 0.25. With 0 questions
                // the bar is left as it was.
                if (totalQuestions > 0)
                {
                    float percentDone = seen * 100f / totalQuestions;
                    prgProgress.SetProgress(percentDone / 100, false);
                    prgProgress.Hidden = false;
                }
                // Example: 7 correct of 9 responses gives 77.7…, which the int cast truncates to
                // 77. With no responses, accuracy stays 0.
                if (totalResponses > 0)
                {
                    float percentCorrect = totalCorrect * 100f / totalResponses;
                    accuracy = (int)percentCorrect;
                }
                lblSeen.Text = progress.SeenQuestions + " of " + totalQuestions + " Questions";
                lblScore.Text = accuracy + "% Accuracy";
                lblIncorrect.Text = progress.IncorrectQuestions + " Incorrect Answers";
                lblTitle.Text = value.Name;
            }
            else
            {
                layStatus.Hidden = layProgress.Hidden = true;
                lblTitle.Text = value.Name;
            }
            if (value.GetCourseType().ValueEqualsAny(CourseType.FlashCard, CourseType.AdvancedFlashcard))
            {
                btnAfh1.SetTitle(" " + value.QuestionCount + " AFH Cards", UIControlState.Normal);
            }
            else
            {
                btnAfh1.SetTitle(" " + value.QuestionCount + " Questions", UIControlState.Normal);
            }
            lblAccessDate.Hidden = false;
            lblAccessDate.Text = "Last Accessed: " + AppHelpers.DateTimeToRelativeString(value.GetDateTime());
            if (value.HasProgress())
                btnGotIt.SetTitle(" Re-Study", UIControlState.Normal);
            else
                btnGotIt.SetTitle(" Study", UIControlState.Normal);
        }
        /// <summary>
        /// Content items have no progress to show, so only the null check happens.
        /// </summary>
        void ShowProgress(ContentV2 value)
        {
            if (value == null) return;
        }
        /// <summary>
        /// Matches the handler signature of the tap recognizer set up in ViewDidLoad.
        /// </summary>
        public void HideKeyboard(object sender, EventArgs e)
        {
            HideKeyboard();
        }
        void HideKeyboard()
        {
            // The null-conditional skips the call once the outlet has been released.
            txtCount?.ResignFirstResponder();
        }

        /// <summary>
        /// Presents a FlashcardVC with all of the folder's questions inside its own navigation
        /// controller. There is no await, so the method runs synchronously and returns 0.
        /// </summary>
        async Task<int> initFlashcardList()
        {
            var flashcards = new FlashcardVC(_folder.AllQuestions, this, false);
            var nav = new UINavigationController(flashcards);
            PresentViewController(nav, false, null);
            return 0;
        }

        /// <summary>
        /// Session is overwritten even when Create returns null. In that case nothing is pushed,
        /// and the old session is lost.
        /// </summary>
        async Task<int> initQuestions(bool missed)
        {
            Session = TestSessions.Create(_folder, ReadOptions(missed), swFeedback.On);
            if (Session == null) return 0;
            var questions = new TestQuestionsVC(Session, this);
            NavigationController.PushViewController(questions, false);
            return 0;
        }

        /// <summary>
        /// Builds its session the same way as initQuestions(false), with missed questions off.
        /// </summary>
        async Task<int> initOptionQuestions()
        {
            Session = TestSessions.Create(_folder, ReadOptions(false), swFeedback.On);
            if (Session == null) return 0;
            var questions = new TestQuestionsVC(Session, this);
            NavigationController.PushViewController(questions, false);
            return 0;
        }

        /// <summary>
        /// The options as set on the screen; a count that isn't a number, or is 0, means all the folder's questions
        /// </summary>
        TestOptions ReadOptions(bool missed)
        {
            int count;
            // Negative input falls back too. Examples: "abc" and "-3" both give the folder's full
            // count, while "10" gives 10.
            if (!int.TryParse(txtCount.Text, out count) || count <= 0)
                count = _folder.AllQuestions.Count;
            // The folder list holds only this screen's folder, and its Id becomes the options' Id.
            return new TestOptions { Id = _folder.Id, QuestionCount = count, Shuffle = swShuffle.On, IsMissedQuestions = missed, Folders = new System.Collections.Generic.List<LearnBlockV2> { _folder } };
        }

        /// <summary>
        /// Updates only the folder view; a content-only screen shows nothing new.
        /// </summary>
        public void Refresh()
        {
            ShowProgress(_folder);
        }

        /// <summary>
        /// Disposes each outlet that is set and then nulls it. After that, null-checked code such
        /// as HideKeyboard skips the released views.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (btnAfh1 != null)
            {
                btnAfh1.Dispose();
                btnAfh1 = null;
            }

            if (btnCancel != null)
            {
                btnCancel.Dispose();
                btnCancel = null;
            }

            if (btnFlash != null)
            {
                btnFlash.Dispose();
                btnFlash = null;
            }

            if (btnGotIt != null)
            {
                btnGotIt.Dispose();
                btnGotIt = null;
            }

            if (btnMc != null)
            {
                btnMc.Dispose();
                btnMc = null;
            }

            if (btnMissed != null)
            {
                btnMissed.Dispose();
                btnMissed = null;
            }

            if (btnMissedTest != null)
            {
                btnMissedTest.Dispose();
                btnMissedTest = null;
            }

            if (imgPending != null)
            {
                imgPending.Dispose();
                imgPending = null;
            }

            if (layProgress != null)
            {
                layProgress.Dispose();
                layProgress = null;
            }

            if (layStatus != null)
            {
                layStatus.Dispose();
                layStatus = null;
            }

            if (layTips != null)
            {
                layTips.Dispose();
                layTips = null;
            }

            if (lblAccessDate != null)
            {
                lblAccessDate.Dispose();
                lblAccessDate = null;
            }

            if (lblIncorrect != null)
            {
                lblIncorrect.Dispose();
                lblIncorrect = null;
            }

            if (lblScore != null)
            {
                lblScore.Dispose();
                lblScore = null;
            }

            if (lblSeen != null)
            {
                lblSeen.Dispose();
                lblSeen = null;
            }

            if (lblTitle != null)
            {
                lblTitle.Dispose();
                lblTitle = null;
            }

            if (prgProgress != null)
            {
                prgProgress.Dispose();
                prgProgress = null;
            }

            if (swFeedback != null)
            {
                swFeedback.Dispose();
                swFeedback = null;
            }

            if (swShowAll != null)
            {
                swShowAll.Dispose();
                swShowAll = null;
            }

            if (swShuffle != null)
            {
                swShuffle.Dispose();
                swShuffle = null;
            }

            if (txtCount != null)
            {
                txtCount.Dispose();
                txtCount = null;
            }
        }
    }
}
