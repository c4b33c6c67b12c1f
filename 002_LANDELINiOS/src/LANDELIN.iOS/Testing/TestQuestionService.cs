using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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

        public TestQuestionService(TestSession session)
        {
            _session = session;
            CurrentSession = new StudySession(session);
            foreach (var q in session.Questions)
            {
                q.Status.PendingUserChoice = 0;
                TestQuestionExtensions.Forget(q);
            }
            Current = this;
        }

        public static TestQuestionService Current { get; private set; }

        public StudySession CurrentSession { get; }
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
        public bool IsRegularSizeClass => UIScreen.MainScreen.Bounds.Width >= 768;
        public bool IsUserInterfaceIdiomPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
        public NSUrl HttpRoot => NSBundle.MainBundle.BundleUrl;

        public string GetStatus() => $"{_session.Index + 1} of {_session.Questions.Count}";

        public void NextQuestion()
        {
            if (_session.Index < _session.Questions.Count - 1)
                _session.Index++;
        }

        public void PriorQuestion()
        {
            if (_session.Index > 0)
                _session.Index--;
        }

        /// <summary>Goes to question idx; null past the end</summary>
        public QuestionV2 GoToSlide(int idx)
        {
            if (idx < 0 || idx >= _session.Questions.Count)
                return null;
            _session.Index = idx;
            return CurrentQuestion;
        }

        public string Htmlize(QuestionV2 question, bool answer) => question.Html;

        public void GradeTest()
        {
            LearnModel.Current.GradeTestSession(_session);
        }
    }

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

    public class UserResponse
    {
        internal QuestionStatusV2 Status;
        string _responseId;
        public bool? BooleanResponse { get; set; }
        public DateTime? DateResponse { get; set; }
        public decimal? NumericResponse { get; set; }
        public string TextResponse { get; set; }
        public string EstimationResponse { get; set; }
        public string UserCheckMark { get; set; }
        /// <summary>The chosen answer, kept on the question's status (PendingUserChoice)</summary>
        public string ResponseID
        {
            get => _responseId;
            set
            {
                _responseId = value;
                if (Status != null)
                    Status.PendingUserChoice = int.TryParse(value, out var id) ? id : 0;
            }
        }
    }

    /// <summary>
    /// An answer option of a question: its AnswerChoice, or True/False
    /// </summary>
    public class ResponseOption
    {
        public string ResponseID { get; set; }
        public string ResponseText { get; set; }
        public string ResponseExplanation { get; set; }
        public bool? ResponseCorrectness { get; set; }
        public bool? ResponseCorrect => ResponseCorrectness;
        public bool UserSelected { get; set; }
        public double UserWeight { get; set; }
    }

    public partial class UserNote
    {
        public string NotePlayPoint { get; set; }
        public string NoteText => Note;
    }

    public enum EstimationContentType { String, Decimal, Integer }

    /// <summary>
    /// The test screen's view of a question
    /// </summary>
    public static class TestQuestionExtensions
    {
        class State
        {
            public List<ResponseOption> Options;
            public UserResponse Response;
            public List<UserResponse> Responses;
            public bool MultipleSelect;
        }

        static readonly ConditionalWeakTable<QuestionV2, State> states = new ConditionalWeakTable<QuestionV2, State>();

        internal static void Forget(QuestionV2 q) => states.Remove(q);

        static State StateOf(QuestionV2 q) => states.GetValue(q, k => new State());

        extension(QuestionV2 q)
        {
            public int Number => TestQuestionService.Current == null ? 1 : TestQuestionService.Current.CurrentSession.Questions.IndexOf(q) + 1;
            public string QuestionType => q.AnswerChoices != null && q.AnswerChoices.Count > 0 ? "Multiple Choice" : q.TrueFalseAnswer != null ? "True/False" : "Flash Card";
            /// <summary>Feedback (the answer and its explanations) shows once the question is answered</summary>
            public string SelfGradeModeType => q.Status.PendingUserChoice != 0 ? "NO_ANSWER" : "ANSWER_FIRST";
            public string AnswerChoiceModeType => q.QuestionType;
            public string EstimationInputMask => null;
            public EstimationContentType EstimationContentType => EstimationContentType.String;
            public bool? DecorateElementsOnInput => false;
            public string NotePlayPoint => null;
            public int UserFavoriteLANDELINQuestionID => q.Status.Bookmarked ? 1 : 0;
            public UserNote UserNote => q.Status.HasNotes ? new UserNote { Note = q.Status.UserNotes } : null;
            public List<string> References => string.IsNullOrEmpty(q.ReferenceId) ? new List<string>() : new List<string> { q.ReferenceId };

            public List<ResponseOption> ResponseOptions
            {
                get
                {
                    var state = StateOf(q);
                    if (state.Options == null)
                    {
                        if (q.AnswerChoices != null && q.AnswerChoices.Count > 0)
                            state.Options = q.AnswerChoices.Select(a => new ResponseOption { ResponseID = a.Id.ToString(), ResponseText = a.Choice, ResponseExplanation = a.Explanation, ResponseCorrectness = a.IsCorrect }).ToList();
                        else if (q.TrueFalseAnswer != null)
                            state.Options = new List<ResponseOption>
                            {
                                new ResponseOption { ResponseID = "1", ResponseText = "True", ResponseExplanation = q.TrueFalseAnswer.Explanation, ResponseCorrectness = q.TrueFalseAnswer.IsTrue },
                                new ResponseOption { ResponseID = "2", ResponseText = "False", ResponseExplanation = q.TrueFalseAnswer.Explanation, ResponseCorrectness = !q.TrueFalseAnswer.IsTrue }
                            };
                        else
                            state.Options = new List<ResponseOption>();
                        foreach (var o in state.Options)
                            o.UserSelected = o.ResponseID == q.Status.PendingUserChoice.ToString();
                    }
                    return state.Options;
                }
            }

            public UserResponse UserResponse
            {
                get => StateOf(q).Response;
                set
                {
                    if (value != null)
                        value.Status = q.Status;
                    StateOf(q).Response = value;
                }
            }

            public List<UserResponse> UserResponses
            {
                get => StateOf(q).Responses;
                set => StateOf(q).Responses = value;
            }

            public bool IsMultipleSelectQuestion
            {
                get => StateOf(q).MultipleSelect;
                set => StateOf(q).MultipleSelect = value;
            }

            /// <summary>Whether the chosen answer is right (false when none is chosen)</summary>
            public bool? ResponseCorrect => q.ResponseOptions.Any(o => o.UserSelected && o.ResponseCorrectness == true);
        }
    }
}
