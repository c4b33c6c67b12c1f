/*
 * Walks the test tab with scripted StandIn.Run commands: the test list, the options screen that
 * builds a TestSession, the question screen, grading and review, and the custom quiz screens. The
 * helpers chain these steps: Options opens the first lesson's options and returns its session,
 * StartTest builds a multiple-choice session of a given size and returns the question screen, and
 * NewCustomQuiz creates a custom quiz and selects its units. Results are checked on the screen
 * text, on the session, on the lesson's history and question statuses, and after home.Restart on
 * what the model saved.
 */
using System;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using LANDELIN.iOS;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class TestTakingTests
    {
        /// <summary>
        /// Opens the test list, takes row 0 (the first lesson's options), runs each
        /// newline-separated command and returns the options screen's Session; the screen is
        /// captured first because the commands may push another one.
        /// </summary>
        static TestSession Options(string commands)
        {
            StandIn.Run("tap btnTest");
            StandIn.Run("row 0");
            var options = (TestOptionsVC)StandIn.Visible;
            foreach (var command in commands.Split('\n', StringSplitOptions.RemoveEmptyEntries))
                StandIn.Run(command);
            return options.Session;
        }

        [Fact]
        public void TheTestListShowsTheLessonsWithTheirLastScores()
        {
            using var home = new TestHome();
            home.Launch();
            var lesson = LearnModel.Current.ActiveResource.Blocks[1];
            // Records one graded session and its history for the second lesson directly in the
            // model, so the list shows 75% and one attempt for Kitchen Hygiene while the first
            // lesson stays at 0%.
            LearnModel.Current.UpdateTestSession(new TestSession { AssessmentUnitId = lesson.Id, CourseId = lesson.Parent.Id, ExamScore = 75, State = TestSessionStates.Graded },
                new TestHistory { Id = "h1", FolderId = lesson.Id, QuestionCount = 4, NumberCorrect = 3, Date = DateTime.Now });

            var screen = StandIn.Run("tap btnTest");

            Assert.Contains("[0.0] 0% | Safe Food Handling", screen);
            Assert.Contains("[0.1] 75% | Kitchen Hygiene", screen);
            Assert.Contains("1 Attempt(s)", screen);
        }

        [Fact]
        public void OptionsWithCountThreeAndShuffleBuildASessionOfThreeQuestionsOfTheLesson()
        {
            using var home = new TestHome();
            home.Launch();

            // A count of 3 with shuffle on builds a session from lesson L1, whose question ids all
            // start with L1U.
            var session = Options("text txtCount 3\nswitch swShuffle on\ntap btnMc");

            Assert.Equal(3, session.Questions.Count);
            Assert.All(session.Questions, q => Assert.StartsWith("L1U", q.Id));
            Assert.Equal("L1", session.AssessmentUnitId);
        }

        [Fact]
        public void ACountThatIsNotANumberTakesAllTheLessonsQuestions()
        {
            using var home = new TestHome();
            home.Launch();

            // A count that does not parse falls back to all of the first lesson's questions, four
            // here.
            Assert.Equal(4, Options("text txtCount many\ntap btnMc").Questions.Count);
        }

        [Fact]
        public void TheMissedQuestionsTestHoldsOnlyTheQuestionsLastAnsweredWrong()
        {
            using var home = new TestHome();
            home.Launch();
            // Flags only the third question of the first lesson as last answered wrong, so the
            // missed-questions test holds just that one, L1U2Q1.
            LearnModel.Current.ActiveResource.Blocks[0].AllQuestions[2].Status.LastAttemptIncorrect = 1;

            var session = Options("tap btnMissedTest");

            Assert.Equal(new[] { "L1U2Q1" }, session.Questions.Select(q => q.Id));
        }

        [Fact]
        public void TheCustomRowCreatesACustomQuizThatIsSavedAndListed()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnTest");

            // Row 2 of the test list is the custom quiz row; confirming Start Test creates a quiz
            // named after the course that expires in twelve days.
            StandIn.Run("row 2");
            var screen = StandIn.Run("alert Start Test");

            Assert.Contains("Custom Quiz Created / Test 'Safe Food Handling' created and will expire in 12 days.", screen);
            StandIn.Run("alert OK");
            home.Restart();
            var test = LearnModel.Current.SavedCustomTest;
            // After Restart the saved custom test lists both units of the first lesson, and only
            // the date part of its expiry is compared.
            Assert.Equal(new[] { "L1U1", "L1U2" }, test.FolderIdentifiers);
            Assert.Equal(DateTime.Now.AddDays(12).Date, test.Expired.Date);
        }

        /// <summary>
        /// Builds a multiple-choice session of count questions and returns the question screen that
        /// appears.
        /// </summary>
        static TestQuestionsVC StartTest(int count)
        {
            Options($"text txtCount {count}\ntap btnMc");
            return (TestQuestionsVC)StandIn.Visible;
        }

        [Fact]
        public void ThreeAnswersTwoRightGradeToSixtySevenPercentWithAHistoryShownOnTheList()
        {
            using var home = new TestHome();
            home.Launch();
            var vc = StartTest(3);

            // Answers B, B, then A, swiping to the next question after each; two of the three are
            // right, so 2 of 3 rounds to 67%.
            StandIn.Run("tap btnB");
            StandIn.Run("swipe left");
            StandIn.Run("tap btnB");
            StandIn.Run("swipe left");
            StandIn.Run("tap btnA");
            StandIn.Run("swipe left");
            StandIn.Run("alert Score Test");

            Assert.Contains("lblScore: Score: 67%", StandIn.Run("alert OK"));
            var lesson = LearnModel.Current.ActiveResource.Blocks[0];
            // The grade is also written to the lesson's first history entry, and the session state
            // becomes Graded.
            Assert.Equal((3, 2), (lesson.TestHistory[0].QuestionCount, lesson.TestHistory[0].NumberCorrect));
            Assert.Equal(TestSessionStates.Graded, vc.Session.State);
            StandIn.Run("tap btnClose");
            // Two backs leave the options screen and reach the test list, which now shows 67% for
            // the lesson.
            StandIn.Run("back");
            Assert.Contains("[0.0] 67% | Safe Food Handling", StandIn.Run("back"));
        }

        [Fact]
        public void ScoringShowsTheScoreAlertThenTheReviewWhereAnUnansweredQuestionCountsAsWrong()
        {
            using var home = new TestHome();
            home.Launch();
            var vc = StartTest(2);

            // Only the first of two questions is answered before grading; the unanswered second
            // counts as wrong, giving 50% and a LastAttemptIncorrect of 1.
            StandIn.Run("tap btnB");
            StandIn.Run("tap btnGrade");
            Assert.Contains("ALERT: Test Score", StandIn.Run("alert Score Test"));
            var review = StandIn.Run("alert OK");

            Assert.Contains("== TestReviewQnaVC", review);
            Assert.Contains("lblScore: Score: 50%", review);
            // Once OK closes the score alert, the review screen must show no further alert.
            Assert.DoesNotContain("ALERT", review);
            Assert.Equal(1, vc.Session.Questions[1].Status.LastAttemptIncorrect);
        }

        [Fact]
        public void GradingTheSameSessionAgainDoesNotCountItAgain()
        {
            using var home = new TestHome();
            home.Launch();
            var vc = StartTest(2);
            StandIn.Run("tap btnB");
            // Grades the same session twice; the list must still show one attempt, and the second
            // question's IncorrectCount must stay at 1.
            for (int i = 0; i < 2; i++)
                foreach (var command in new[] { "tap btnGrade", "alert Score Test", "alert OK", "tap btnClose" })
                    StandIn.Run(command);

            StandIn.Run("back");

            Assert.Contains("| 1 Attempt(s) | 1 Incorrect", StandIn.Run("back"));
            Assert.Equal(1, vc.Session.Questions[1].Status.IncorrectCount);
        }

        [Fact]
        public void TheFavouriteButtonBookmarksTheQuestionOnItsStatus()
        {
            using var home = new TestHome();
            home.Launch();
            var vc = StartTest(2);

            StandIn.Run("tap btnFavorite");
            // Restart reloads the model, so the bookmark is read from the question's saved status,
            // matched by the session question's id.
            home.Restart();

            Assert.True(LearnModel.Current.ActiveResource.Blocks[0].AllQuestions.First(q => q.Id == vc.Session.Questions[0].Id).Status.Bookmarked);
        }

        [Fact]
        public void AQuestionsNoteShowsInTheNotesPanel()
        {
            using var home = new TestHome();
            home.Launch();
            // The note is set through the model before the test starts, and opening the notes
            // panel must show it.
            LearnModel.Current.SetQuestionNotes(LearnModel.Current.ActiveResource.Blocks[0].AllQuestions[0], "rinse first");
            StartTest(2);

            Assert.Contains("txvNotes: \"rinse first\"", StandIn.Run("tap btnNotes"));
        }

        /// <summary>
        /// Depth-first search for the first view that carries a swipe recognizer; returns null when
        /// there is none.
        /// </summary>
        static UIView SwipeArea(UIView view) =>
            view.GestureRecognizers.Any(g => g is UISwipeGestureRecognizer) ? view : view.Subviews.Select(SwipeArea).FirstOrDefault(v => v != null);

        [Fact]
        public void ShowingAndHidingTheNotesPanelLeavesTheSwipeAreaWhereItWas()
        {
            using var home = new TestHome();
            home.Launch();
            // Answers once, then records the swipe area's frame before the notes panel is toggled.
            var area = SwipeArea(StartTest(2).View);
            StandIn.Run("tap btnB");
            var frame = area.Frame;

            for (int i = 0; i < 2; i++)
            {
                StandIn.Run("tap btnNotes");
                StandIn.Run("tap btnHideNotes");
                // Waits 1.5 seconds after each round so the panel has settled before the next
                // toggle and before the frame check.
                System.Threading.Thread.Sleep(1500);
            }

            Assert.Equal(frame, area.Frame);
        }

        [Fact]
        public void TheOptionsScreenOpensOnAWholeCourse()
        {
            using var home = new TestHome();
            home.Launch();

            // Pushes the options screen for the whole active resource rather than for one lesson;
            // it must still show the multiple-choice button.
            RootVC.Instance.NavigationController.PushViewController(new TestOptionsVC(LearnModel.Current.ActiveResource), false);

            Assert.Contains("btnMc:", StandIn.Screen());
        }

        /// <summary>
        /// Creates a custom quiz from row 2, opens unit selection, clears it, taps the given unit
        /// rows and goes back, returning the CustomTestVC; with no arguments it leaves no unit
        /// selected.
        /// </summary>
        static CustomTestVC NewCustomQuiz(params int[] units)
        {
            StandIn.Run("tap btnTest");
            StandIn.Run("row 2");
            StandIn.Run("alert Start Test");
            StandIn.Run("alert OK");
            var vc = (CustomTestVC)StandIn.Visible;
            StandIn.Run("tap btnSelectSubjects");
            StandIn.Run("tap btnClear");
            foreach (var unit in units)
                StandIn.Run($"row {unit}");
            StandIn.Run("tap btnBack");
            return vc;
        }

        [Fact]
        public void TwoUnitsAndACountOfFourBuildASessionOfFourQuestionsFromThoseUnitsOnly()
        {
            using var home = new TestHome();
            home.Launch();
            // Unit rows 0 and 3 are L1U1 and L2U2, so all four questions must come from those two
            // units.
            var vc = NewCustomQuiz(0, 3);
            Assert.Contains("lblSubjects: 2 Units Selected", StandIn.Screen());

            StandIn.Run("text txtCount 4");
            StandIn.Run("tap btnMc");

            Assert.Equal(4, vc.Session.Questions.Count);
            Assert.All(vc.Session.Questions, q => Assert.Contains(q.ParentId, new[] { "L1U1", "L2U2" }));
        }

        [Fact]
        public void TheCustomTestsChoicesSurviveARestart()
        {
            using var home = new TestHome();
            home.Launch();
            // Rows 1 and 2 select L1U2 and L2U1, and the count of 3 and the shuffle setting must
            // be saved with them.
            NewCustomQuiz(1, 2);
            StandIn.Run("text txtCount 3");
            StandIn.Run("switch swShuffle on");
            StandIn.Run("tap btnMc");

            var test = home.Restart().SavedCustomTest;

            Assert.Equal(new[] { "L1U2", "L2U1" }, test.FolderIdentifiers);
            Assert.Equal((3, true), (test.Count, test.Shuffle));
        }

        [Fact]
        public void ClearingTheChoiceLeavesNoneSelected()
        {
            using var home = new TestHome();
            home.Launch();
            NewCustomQuiz(0);
            StandIn.Run("tap btnSelectSubjects");

            Assert.Contains("lblSubjects: 0 Selected", StandIn.Run("tap btnClear"));
        }

        [Fact]
        public void StartingWithNoUnitChosenAsksForUnits()
        {
            using var home = new TestHome();
            home.Launch();
            var vc = NewCustomQuiz();

            // With no unit chosen, the multiple-choice button raises an alert and builds no
            // session.
            Assert.Contains("ALERT: No Units Selected", StandIn.Run("tap btnMc"));
            Assert.Null(vc.Session);
        }

        [Fact]
        public void AGradedCustomTestShowsItsScoreOnItsRow()
        {
            using var home = new TestHome();
            home.Launch();
            NewCustomQuiz(0, 3);
            StandIn.Run("text txtCount 4");
            StandIn.Run("tap btnMc");

            // One right answer out of four gives 25% on the custom quiz's row, and after Restart
            // the same score is read from its TestStatus.
            StandIn.Run("tap btnB");
            StandIn.Run("tap btnGrade");
            StandIn.Run("alert Score Test");
            StandIn.Run("alert OK");
            StandIn.Run("tap btnClose");
            StandIn.Run("back");

            Assert.Contains("[0.2] 25% | Safe Food Handling", StandIn.Run("back"));
            Assert.Equal(25, home.Restart().SavedCustomTest.TestStatus.LastTestScore);
        }

        [Fact]
        public void TwoCustomQuizzesShowTheirOwnScoresAndReopenWithTheirOwnUnits()
        {
            using var home = new TestHome();
            home.Launch();
            NewCustomQuiz(0, 3);
            // Grades the first custom quiz with one answer, returns to the list, then creates a
            // second quiz from row 3 with only unit row 1 chosen.
            foreach (var command in new[] { "tap btnMc", "tap btnB", "tap btnGrade", "alert Score Test", "alert OK", "tap btnClose", "back", "back",
                "row 3", "alert Start Test", "alert OK", "tap btnSelectSubjects", "tap btnClear", "row 1", "tap btnBack" })
                StandIn.Run(command);

            var list = StandIn.Run("back");
            Assert.Contains("[0.2] 25% | Safe Food Handling", list);
            Assert.Contains("[0.3] 0% | Safe Food Handling", list);
            // Reopening each row must bring back its own units: row 3 has one unit, and row 2 has
            // two whose questions come only from L1U1 and L2U2.
            Assert.Contains("lblSubjects: 1 Units Selected", StandIn.Run("row 3"));
            StandIn.Run("back");
            Assert.Contains("lblSubjects: 2 Units Selected", StandIn.Run("row 2"));
            var vc = (CustomTestVC)StandIn.Visible;
            StandIn.Run("tap btnMc");
            Assert.All(vc.Session.Questions, q => Assert.Contains(q.ParentId, new[] { "L1U1", "L2U2" }));
        }
    }
}
