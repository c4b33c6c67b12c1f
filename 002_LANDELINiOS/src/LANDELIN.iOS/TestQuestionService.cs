using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The test screen's session service: the TestSession it is given, the current question its QuestionV2 at the
    /// session's index; grading goes to LearnModel (TestHistory, UpdateTestSession)
    /// </summary>
    public class TestQuestionService
    {
        readonly TestSession _session;

        /// <summary>
        /// Every question's PendingUserChoice is reset to 0. StudySession.QuestionsAnswered counts
        /// the nonzero ones, so a new service always starts with 0 answered.
        /// </summary>
        public TestQuestionService(TestSession session)
        {
            _session = session;
            CurrentSession = new StudySession(session);
            for (var i = 0; i < session.Questions.Count; i++)
            {
                session.Questions[i].Status.PendingUserChoice = 0;
                // StartTest is given the 1-based position, so the question at index 4 gets 5. The
                // view controller treats Number 1 as the first question and Number == count as the
                // last.
                session.Questions[i].StartTest(i + 1);
            }
            // The most recently built service replaces any earlier one. CourseEngineApp.State and
            // ShowAnswerAndExplanationText read whichever service was built last.
            Current = this;
        }

        public static TestQuestionService Current { get; private set; }

        public StudySession CurrentSession { get; }
        /// <summary>
        /// This reads the session's list by its index. An empty Questions list makes this property
        /// throw.
        /// </summary>
        public QuestionV2 CurrentQuestion => _session.Questions[_session.Index];
        public List<StudySession> Sessions { get; } = new List<StudySession>();
        public TestCourse Course { get; } = new TestCourse();

        /// <summary>No one is signed in: a guest with no profile</summary>
        public TestUser LoggedInUser { get; } = new TestUser();
        /// <summary>Nothing is bought here: the stand-in answers unsubscribed; a test may set it</summary>
        public static bool Subscribed { get; set; }
        public bool IsSubscribed => Subscribed;
        public bool ShowAds => false;
        public bool? SubscriptionUpdated => false;
        public bool? DeleteAccount => false;
        public ResponseChart ResponseChartData { get; set; }
        /// <summary>
        /// The cut-off is 768 points of screen width, not view width. It chooses the custom fade
        /// presentation over the popover one.
        /// </summary>
        public bool IsRegularSizeClass => UIScreen.MainScreen.Bounds.Width >= 768;
        public bool IsUserInterfaceIdiomPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
        public NSUrl HttpRoot => NSBundle.MainBundle.BundleUrl;

        /// <summary>
        /// The count is 1-based for display: index 0 of 20 questions shows "1 of 20".
        /// </summary>
        public string GetStatus() => $"{_session.Index + 1} of {_session.Questions.Count}";

        public void NextQuestion()
        {
            // At the last question the index stays put; it never wraps to the start.
            if (_session.Index < _session.Questions.Count - 1)
                _session.Index++;
        }

        public void PriorQuestion()
        {
            // At the first question the index stays at 0.
            if (_session.Index > 0)
                _session.Index--;
        }

        /// <summary>Goes to question idx; null past the end</summary>
        public QuestionV2 GoToSlide(int idx)
        {
            // An out-of-range idx, including the -1 the view controller passes for "review",
            // leaves the index unchanged and returns null.
            if (idx < 0 || idx >= _session.Questions.Count)
                return null;
            _session.Index = idx;
            return CurrentQuestion;
        }

        public string Htmlize(QuestionV2 question, bool answer) => question.Html;

        public void GradeTest()
        {
            // LearnModel does the grading. After that, StudySession.IsGraded reports true only if
            // it set the session's State to Graded.
            LearnModel.Current.GradeTestSession(_session);
        }
    }

    /// <summary>
    /// Each value follows LearnModel.Current.ActiveResource. All of them are null while there is no
    /// active resource.
    /// </summary>
    public class TestCourse
    {
        public string CourseShortName => LearnModel.Current.ActiveResource?.ShortName;
        public string CourseTitle => LearnModel.Current.ActiveResource?.Name;
        /// <summary>A test here is taken as an exam simulation: answer, then swipe on</summary>
        public string CourseTypeDesc => "Simulation";
        public int? CourseVersionID => (int?)LearnModel.Current.ActiveResource?.Version;
    }

    public class TestUser
    {
        /// <summary>
        /// GradeTest posts a session only when this is non-null.
        /// </summary>
        public string UserProfileId => null;
        public string UserRole => "Guest";
    }

    /// <summary>
    /// The session as the test screen reads it
    /// </summary>
    public class StudySession
    {
        readonly TestSession _session;

        public StudySession(TestSession session)
        {
            _session = session;
            AnswerModeType = session.ShowFeedback ? "Study" : "Test";
        }

        public TestSession Session => _session;
        public List<QuestionV2> Questions => _session.Questions;
        public List<QuestionV2> QuestionsAnsweredOrDefault => _session.Questions;
        public int QuestionsAnswered => _session.Questions.Count(q => q.Status.PendingUserChoice != 0);
        public int QuestionCount => _session.Questions.Count;
        public bool? IsGraded => _session.State == TestSessionStates.Graded;
        public string AnswerModeType { get; set; }
        public string AnswerModeDesc { get; set; }
        public bool? IsDirty { get; set; }
        public string SessionID { get => _session.Id; set => _session.Id = value; }
        public string UserID { get; set; }
        public DateTimeOffset SessionDatetimeStart { get; set; }
        public int? CourseVersionID => (int?)LearnModel.Current.ActiveResource?.Version;
    }

    public static class CourseEngineApp
    {
        public static event EventHandler AdFreeUpdated;
        public static AdBanner Ads => null;
        public static DateTimeOffset ResponseChartBackendedAt { get; set; }
        public static TestAnalytics Analytics { get; } = new TestAnalytics();
        /// <summary>The session's feedback option</summary>
        public static bool ShowAnswerAndExplanationText => TestQuestionService.Current?.CurrentSession.Session.ShowFeedback ?? false;
        public static TestQuestionService State => TestQuestionService.Current;
        public static bool IsMultipleSelectQuestion(QuestionV2 q) => q.IsMultipleSelectQuestion;
        public static bool IsEstimationQuestion(QuestionV2 q) => q.QuestionType == "Estimation";
        public static bool isSelfGradeQuestion(QuestionV2 q) => q.QuestionType == "Self Grade";
    }

    public class AdBanner
    {
        public UIView ContentView { get; set; }
    }

    public class TestAnalytics
    {
        public void TrackEvent(string name, Dictionary<string, string> properties = null) => Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, properties);
    }

    /// <summary>
    /// Posting a session goes through the program's own saving of it: nothing is sent anywhere
    /// </summary>
    public class TestApiService
    {
        public Task<StudySession> PostStudySession(StudySession session, bool isNew)
        {
            LearnModel.Current.SaveTestSessionToDisk(session.Session);
            return Task.FromResult(session);
        }

        /// <summary>The response chart is kept on a server; here it holds only when it was asked for</summary>
        public ResponseChart GetResponseChart(string user, int? course, string session, int minutes) => new ResponseChart { SessionDatetimeStart = DateTimeOffset.Now };
    }

    public class TestAlertService
    {
        public TestAlert Alert(string title, string message = null) => new TestAlert(title, message);
    }

    /// <summary>
    /// An alert in its own window (UIAlertView), above the screen: what the controller presents next (the
    /// graded test's review) comes up beneath it and shows once OK dismisses it
    /// </summary>
    public class TestAlert
    {
        readonly string _title, _message;
        public TestAlert(string title, string message) { _title = title; _message = message; }
        public void OK() => new UIAlertView(_title, _message, null, "OK").Show();
    }
}
