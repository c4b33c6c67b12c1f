using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    public enum UnitType { Market1, Market2, Market3 }

    public class TestingException : Exception
    {
        public TestingException(string message) : base(message) { }
    }

    /// <summary>
    /// The test screens' view of a block, from its questions' statuses and its test history (LearnModel)
    /// </summary>
    public static class TestBlockExtensions
    {
        /// <summary>
        /// This is false when the block has no questions or every question is unseen.
        /// </summary>
        public static bool HasProgress(this LearnBlockV2 block) => block.AllQuestions.Any(q => !q.Status.Unseen);
        /// <summary>
        /// Progress is counted over every question in the block.
        /// </summary>
        public static TestProgress GetProgress(this LearnBlockV2 block) => new TestProgress(block.AllQuestions);
        /// <summary>A lesson of flashcards (block type "flashcard") or of multiple-choice questions</summary>
        public static CourseType GetCourseType(this LearnBlockV2 block) => block.BlockType == "flashcard" ? CourseType.FlashCard : CourseType.MultipleChoice;
        public static DateTime GetDateTime(this LearnBlockV2 block) => block.AccessDate;
    }

    public class TestProgress
    {
        public TestProgress(List<QuestionV2> questions)
        {
            TotalQuestions = questions.Count;
            // This counts the questions that are not unseen.
            SeenQuestions = questions.Count(q => !q.Status.Unseen);
            // the cards a flashcard lesson's seen ones are counted against: all of its questions
            TotalSeen = questions.Count;
            TotalCorrect = questions.Sum(q => q.Status.CorrectCount);
            // Every answer counts, so a question answered right 3 times and wrong once adds 4.
            TotalResponses = questions.Sum(q => q.Status.CorrectCount + q.Status.IncorrectCount);
            // This counts questions whose last attempt was wrong, not wrong answers; repeated
            // misses on one question count once.
            IncorrectQuestions = questions.Count(q => q.Status.LastAttemptIncorrect > 0);
            // One point is counted per correct answer.
            TotalPoints = TotalCorrect;
        }
        public int TotalQuestions { get; }
        public int SeenQuestions { get; }
        public int TotalSeen { get; }
        public int TotalCorrect { get; }
        public int TotalResponses { get; }
        public int IncorrectQuestions { get; }
        public double TotalPoints { get; }
    }

    public enum CourseType { MultipleChoice, FlashCard, AdvancedFlashcard }

    public static class CourseTypeExtensions
    {
        /// <summary>
        /// Every course type gets the same icon.
        /// </summary>
        public static string GetAFHIcon(this CourseType type) => "afh_icon.png";
        /// <summary>The area test (btnAfh1) is offered for multiple-choice courses</summary>
        public static bool HasArea(this CourseType type) => type == CourseType.MultipleChoice;
        /// <summary>
        /// Matching uses default equality, and with no values given the result is false.
        /// </summary>
        public static bool ValueEqualsAny<T>(this T value, params T[] values) => values.Contains(value);
        /// <summary>
        /// The MKTS modes read as market names; every other mode reads as its member name, such as
        /// "Readiness".
        /// </summary>
        public static string GetDescription(this StudySortModeTypes mode) => mode switch
        {
            StudySortModeTypes.MKTS1 => "Market One",
            StudySortModeTypes.MKTS2 => "Market Two",
            StudySortModeTypes.MKTS3 => "Market Three",
            _ => mode.ToString()
        };
    }

    /// <summary>
    /// The settings of a custom test being made: how many items it may hold, and how many were found
    /// </summary>
    public class TestSettings
    {
        public int MinimumTestItems { get; set; }
        public int MaximumTestItems { get; set; }
        public double PassingPercentage { get; set; }
        public int BestOf { get; set; }
        public int Retries { get; set; }
        public bool Refresh { get; set; }
        public int ResultsBlockID { get; set; }
        public string SectionID { get; set; }
        public int TestLength { get; private set; }
        public int CountedTestItems { get; set; }

        /// <summary>
        /// This must run after the min and max are set, and TestLength stays 0 until it does. With
        /// min 10 and max 25 it is 25.
        /// </summary>
        public void CalcTestLength() => TestLength = Math.Max(MinimumTestItems, MaximumTestItems);
    }

    /// <summary>
    /// The course's study guide: hands on to LearnModel
    /// </summary>
    public static class StudyGuide
    {
        /// <summary>
        /// An index past the end appends the block. A negative index still throws from Insert.
        /// </summary>
        public static void AddUnitToContent(ContentV2 content, LearnBlockV2 block, int index) => content.Blocks.Insert(Math.Min(index, content.Blocks.Count), block);

        /// <summary>A custom test under its content's own new id (the market name is not kept)</summary>
        public static CustomTest CreateCustomTest(ContentV2 content, string market) => new CustomTest { Id = content.Id, Name = content.Name, TestConfig = new BlockTestConfig { SupportsMc = true }, Units = new List<LearnBlockV2>(content.Blocks), FolderIdentifiers = new List<string>() };

        /// <summary>The units of the test's lessons go in the test</summary>
        public static void SelectTestLearningItems(CustomTest test, TestSettings settings)
        {
            // Only one level is flattened. A lesson with units is replaced by them, and one
            // without units stays as itself. So A(A1, A2) followed by B gives A1, A2, B.
            test.Units = test.Units.SelectMany(l => l.Children.Count > 0 ? l.Children : new List<LearnBlockV2> { l }).ToList();
            // The ids follow the order of Units.
            test.FolderIdentifiers = test.Units.Select(u => u.Id).ToList();
        }

        /// <summary>
        /// Run this after CalcTestLength. It takes the smaller of the length and the questions on
        /// hand, so a length of 25 over 18 questions gives 18.
        /// </summary>
        public static void CalcTestItemCount(CustomTest test, TestSettings settings) => settings.CountedTestItems = Math.Min(settings.TestLength, test.Units.Sum(u => u.AllQuestions.Count));

        public static void CreateTest(CustomTest test, TestSettings settings)
        {
            test.TestConfig.QuestionCount = settings.CountedTestItems;
            test.TestConfig.RetryCount = settings.Retries;
            // PassingPercentage is a fraction: 0.7 gives a MinScore of 70. The cast truncates
            // toward zero.
            test.TestConfig.MinScore = (int)(settings.PassingPercentage * 100);
            // Each built test starts with a fresh status under its own id.
            test.TestStatus = new BlockTestStatusV2 { Id = test.Id };
        }

        /// <summary>
        /// This gives the model's resources, or an empty list when it has none.
        /// </summary>
        public static IEnumerable<ContentV2> GetContentByPackageManifest(string package, bool refresh) => LearnModel.Current.Resources ?? new List<ContentV2>();

        /// <summary>The course, or the saved custom test's content, of that id</summary>
        public static ContentV2 GetContent(string id, string contentId) => LearnModel.Current.Resources.Concat(Kryptonite.Instance.CustomContents).First(c => c.CourseId == contentId);
    }

    public static class TestContentExtensions
    {
        public static void Init(this ContentV2 content)
        {
            // Id and CourseId get the same new GUID as 32 hex digits without hyphens. Any existing
            // blocks are replaced by an empty list.
            content.Id = content.CourseId = Guid.NewGuid().ToString("N");
            content.Blocks = new List<LearnBlockV2>();
        }

        /// <summary>A custom test's content as a row of the test list</summary>
        public static LearnBlockV2 ToLearnBlock(this ContentV2 content)
        {
            var test = LearnModel.Current.SavedCustomTests.FirstOrDefault(t => t.Id == content.Id);
            // With no saved test or status, the score is 0 and the completion date is
            // default(DateTime).
            return new LearnBlockV2 { Id = content.Id, CourseId = content.CourseId, Name = content.Name, Children = content.Blocks, ExamScore = test?.TestStatus?.LastTestScore ?? 0, TestCompletionDate = test?.TestStatus?.LastCompletedTestDate ?? default, BlockType = "custom" };
        }
    }

    /// <summary>
    /// The saved custom tests (LearnModel's SavedCustomTests); the last one set is the one being made (SaveCustomTest)
    /// </summary>
    public class Kryptonite
    {
        public static Kryptonite Instance { get; } = new Kryptonite();

        public List<CustomTest> CustomTests
        {
            get
            {
                // Units are rebuilt from FolderIdentifiers only when null. Ids with no matching
                // lesson are dropped. This writes to the saved tests themselves.
                foreach (var test in LearnModel.Current.SavedCustomTests)
                    test.Units ??= (test.FolderIdentifiers ?? new List<string>()).Select(id => LearnModel.Current.Lessons.FirstOrDefault(l => l.Id == id)).Where(u => u != null).ToList();
                // The list is a new one, so adding or removing items leaves the saved set
                // unchanged. The tests in it are the saved objects.
                return new List<CustomTest>(LearnModel.Current.SavedCustomTests);
            }
            // Only the last test is passed on; a null or empty list passes null.
            set => LearnModel.Current.SetCustomTest(value?.LastOrDefault());
        }

        /// <summary>
        /// Each content has both Id and CourseId set to the test's id, which is what GetContent
        /// matches on.
        /// </summary>
        public List<ContentV2> CustomContents => (CustomTests ?? new List<CustomTest>()).Select(t => new ContentV2 { Id = t.Id, CourseId = t.Id, Name = t.Name, Blocks = t.Units }).ToList();

        public void Save() => LearnModel.Current.SaveCustomTest();
    }

    /// <summary>
    /// Alerts and prompts on a controller, awaited until the user chooses
    /// </summary>
    public class AlertService
    {
        public Task PresentAlertAsync(UIViewController vc, string title, string message)
        {
            var done = new TaskCompletionSource<bool>();
            var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
            // The task completes only when OK is tapped. TrySetResult keeps a second completion
            // from throwing.
            alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, a => done.TrySetResult(true)));
            vc.PresentViewController(alert, true, null);
            return done.Task;
        }

        /// <summary>Asks for a number (a number pad of the given keyboard type); null when cancelled</summary>
        public Task<string> PresentPromptAsync(UIViewController vc, string title, string message, string accept, string cancel, int keyboard)
        {
            var done = new TaskCompletionSource<string>();
            var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
            // The caller passes a UIKeyboardType as its numeric value.
            alert.AddTextField(t => t.KeyboardType = (UIKeyboardType)keyboard);
            // The field's text is read when Accept is tapped.
            alert.AddAction(UIAlertAction.Create(accept, UIAlertActionStyle.Default, a => done.TrySetResult(alert.TextFields[0].Text)));
            // Cancel gives null, so a caller can tell it apart from an accepted empty string.
            alert.AddAction(UIAlertAction.Create(cancel, UIAlertActionStyle.Cancel, a => done.TrySetResult(null)));
            vc.PresentViewController(alert, true, null);
            return done.Task;
        }
    }

    /// <summary>
    /// The user's account: no one is signed in here, so there is no study package
    /// </summary>
    public class AccountProfile
    {
        public string StudyPackage { get; set; }
    }

    public class DataAccess
    {
        static readonly DataAccess instance = new DataAccess();
        public static DataAccess Instance() => instance;
        /// <summary>
        /// A new profile is made on each call, with StudyPackage null.
        /// </summary>
        public AccountProfile GetAccountProfile() => new AccountProfile();

        /// <summary>The market quizzes (the course's three MKTS categories) picked by the context's query</summary>
        public IEnumerable<Quiz> GetQuizzes(GetQuizzesContext context)
        {
            var model = LearnModel.Current;
            // Position gives PrimaryMKTS 1–3. A missing lesson is skipped, but the others keep
            // their numbers, so without Mkts1Lesson the quizzes are 2 and 3.
            var quizzes = new[] { model.Mkts1Lesson, model.Mkts2Lesson, model.Mkts3Lesson }
                .Select((c, i) => c == null ? null : new Quiz { ID = c.Id, PrimaryMKTS = i + 1, QuizToSection = c.Children.Select(u => new QuizSection { SectionId = u.Id }).ToList() })
                .Where(q => q != null);
            // A null Where returns every quiz. Otherwise each quiz is expanded by Where, and
            // Distinct drops repeats by reference, since Quiz keeps default equality.
            return context.Where == null ? quizzes : quizzes.SelectMany(context.Where).Distinct();
        }

        /// <summary>The quiz's kept test results</summary>
        public IEnumerable<QuizResult> GetQuizResults(string quizId) =>
            (LearnModel.Current.Lessons.FirstOrDefault(l => l.Id == quizId)?.TestHistory ?? new List<TestHistory>())
                .Where(h => h.Id != null).Select(h => new QuizResult { Answered = h.QuestionCount, Duration = 5 * h.NumberCorrect });
    }

    public class GetQuizzesContext
    {
        public Func<Quiz, IEnumerable<Quiz>> Where { get; set; }
    }

    public class Quiz
    {
        public string ID { get; set; }
        public int PrimaryMKTS { get; set; }
        public List<QuizSection> QuizToSection { get; set; }
    }

    public class QuizSection
    {
        public string SectionId { get; set; }
    }

    /// <summary>A quiz result: questions answered, and the time counted for them (5 s a right answer)</summary>
    public class QuizResult
    {
        public int Answered { get; set; }
        public double Duration { get; set; }
    }

    public static class CanvasSizes
    {
        public static CoreGraphics.CGSize Size => UIScreen.MainScreen.Bounds.Size;
        /// <summary>
        /// This is always 0.
        /// </summary>
        public static int Orientation => 0;
    }

    /// <summary>
    /// The study package's subscription: the stand-in answers expired (nothing is bought here)
    /// </summary>
    public static class AccountStatusHelpers
    {
        /// <summary>
        /// The default is Expired; setting State changes what Status returns.
        /// </summary>
        public static CourseEngine.Core.DataStore.StudyPackageState State { get; set; } = CourseEngine.Core.DataStore.StudyPackageState.Expired;
        public static CourseEngine.Core.DataStore.StudyPackageState Status() => State;
    }

    public static class BenchmarkHelpers
    {
        public static void Start(string name) => System.Diagnostics.Debug.WriteLine("start " + name);
        public static void LogTrace(string text) { }
        public static void Stop(string name) { }
        public static void LogError(string text, Exception ex) => System.Diagnostics.Debug.WriteLine(text + ": " + ex.Message);
    }

    public static class GlobalExceptionHandler
    {
        /// <summary>
        /// Only these two exception types count as fatal.
        /// </summary>
        public static bool IsFatal(Exception ex) => ex is OutOfMemoryException || ex is StackOverflowException;
    }

    /// <summary>
    /// The loading overlay; the list shows at once here, so it is hidden when the token is cancelled
    /// </summary>
    public class LoadingOverlay
    {
        public static LoadingOverlay Instance { get; } = new LoadingOverlay();
        public string Text { get; private set; }
        public void Show(string text, CancellationTokenSource token)
        {
            Text = text;
            // If the token is already cancelled, Register runs the callback at once, so Text is
            // null straight away.
            token.Token.Register(() => Text = null);
        }
    }

    /// <summary>
    /// A lesson's quiz: its test options (TestOptionsVC)
    /// </summary>
    public static class LessonVC2
    {
        /// <summary>
        /// A custom unit opens the saved test whose id equals the content's Id, and First throws if
        /// there is none. Any other unit opens the options screen.
        /// </summary>
        public static UIViewController Instance(LearnBlockV2 unit, ContentV2 content, List<LearnBlockV2> lessons, Dictionary<string, List<LearnBlockV2>> units, List<LearnBlockV2> mkts1, List<LearnBlockV2> mkts2, List<LearnBlockV2> mkts3, StudySortModeTypes sortMode) =>
            unit.IsCustom ? new CustomTestVC(Kryptonite.Instance.CustomTests.First(t => t.Id == content.Id)) : new TestOptionsVC(unit);
    }
}

namespace CourseEngine.Core.DataStore
{
    /// <summary>
    /// Active is 0, Expired is 1.
    /// </summary>
    public enum StudyPackageState { Active, Expired }
}
