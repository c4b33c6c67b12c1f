/*
 * These tests check three question lists: search, flagged and notes. Each screen is pushed onto
 * the root navigation controller, lists matching questions as "[0.n]" rows, and opens a chosen row
 * in FlashcardVC. The flagged list can also build a test from its questions, and that test is then
 * scored.
 */
using System.Linq;
using CourseEngine.Core;
using LANDELIN.iOS;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class QuestionListTests
    {
        /// <summary>
        /// Pushes without animation, so the screen is visible as soon as the call returns.
        /// </summary>
        static void Open(UIViewController screen) => RootVC.Instance.NavigationController.PushViewController(screen, false);

        [Fact]
        public void ASearchListsExactlyTheQuestionsHoldingTheWordsAndOpensThemAsFlashcards()
        {
            using var home = new TestHome();
            home.Launch();
            Open(new SearchQuestionsVC());

            var screen = StandIn.Run("text barSearch temperature");
            // Exactly two questions contain "temperature", and a third row must not appear.
            Assert.Contains("[0.0] Which range is the temperature danger zone?", screen);
            Assert.Contains("[0.1] To what temperature must poultry be cooked?", screen);
            Assert.DoesNotContain("[0.2]", screen);
            // Every word must match, and case is ignored: "POULTRY" finds lowercase "poultry", and
            // only one question also has "cooked".
            screen = StandIn.Run("text barSearch cooked POULTRY");
            Assert.Contains("[0.0] To what temperature must poultry be cooked?", screen);
            Assert.DoesNotContain("[0.1]", screen);

            screen = StandIn.Run("row 0");
            Assert.Contains("lblSlide: Question 1.2.2 (Search 1 of 1)", screen);
            // "back" from the opened card returns to the search list.
            Assert.StartsWith("== SearchQuestionsVC", StandIn.Run("back").TrimStart());
        }

        [Fact]
        public void AQuestionFlaggedInFlashcardsIsListedAndATestOnTheFlaggedHoldsJustThem()
        {
            using var home = new TestHome();
            home.Launch();
            var questions = LearnModel.Current.ActiveResource.Blocks[0].AllQuestions;
            // This constructor takes 1 as its third argument, and the card flagged by the next tap
            // is expected to be questions[1].
            Open(new FlashcardVC(questions, null, 1));
            StandIn.Run("tap btnFavorite");
            StandIn.Run("tap btnClose");

            var flagged = new FlaggedQuestionsVC();
            Open(flagged);
            var screen = StandIn.Screen();
            Assert.Contains("[0.0] Hand sanitizer can replace handwashing after handling raw meat.", screen);
            Assert.DoesNotContain("[0.1]", screen);
            Assert.Contains("btnTest: Test Flagged Questions", screen);
            // CreateTest must build a test holding exactly the flagged question.
            Assert.Equal(new[] { questions[1] }, flagged.CreateTest().Questions);

            Assert.Contains("lblSlide: Question 1.1.2 (1 of 1)", StandIn.Run("row 0"));
        }

        [Fact]
        public void ATestOnTheFlaggedIsScoredAndKeptInItsLessonsHistory()
        {
            using var home = new TestHome();
            home.Launch();
            var lesson = LearnModel.Current.ActiveResource.Blocks[1];
            LearnModel.Current.BookmarkQuestion(lesson.AllQuestions[0]);
            Open(new FlaggedQuestionsVC());
            StandIn.Run("tap btnTest");
            StandIn.Run("tap btnB");
            // btnB is expected to be the right answer, and swiping left past the only question
            // ends the test.
            StandIn.Run("swipe left");

            Assert.Contains("lblScore: Score: 100%", StandIn.Run("alert Score Test"));
            // The flagged-question test is filed in the second lesson's history as one question
            // with one correct answer.
            Assert.Equal((1, 1), (lesson.TestHistory[0].QuestionCount, lesson.TestHistory[0].NumberCorrect));
        }

        [Fact]
        public void WithNoneFlaggedTheTestAndAudioButtonsAreDisabled()
        {
            using var home = new TestHome();
            home.Launch();
            Open(new FlaggedQuestionsVC());

            // Tapping the disabled audio button must leave the flagged list on screen.
            var screen = StandIn.Run("tap btnAudio");
            Assert.Contains("btnTest: No Flagged Questions in this course (disabled)", screen);
            Assert.Contains("btnAudio: Audio Flashcards (disabled)", screen);
            Assert.IsType<FlaggedQuestionsVC>(StandIn.Visible);
        }

        [Fact]
        public void AQuestionWithANoteIsListedWithItAndOpensInTheNotesMode()
        {
            using var home = new TestHome();
            home.Launch();
            var question = LearnModel.Current.ActiveResource.Blocks[1].AllQuestions.Last();
            LearnModel.Current.SetQuestionNotes(question, "keep off the floor");
            Open(new QuestionNotesVC());

            var screen = StandIn.Screen();
            // A row shows the question text and its note separated by " | ", and only questions
            // with a note are listed.
            Assert.Contains("[0.0] Food may be stored directly on the floor. | keep off the floor", screen);
            Assert.DoesNotContain("[0.1]", screen);

            screen = StandIn.Run("row 0");
            // The card opens in notes mode with the note already filled in, at "Question 2.2.2",
            // the last question of the second lesson.
            Assert.Contains("txvNotes: \"keep off the floor\"", screen);
            Assert.Contains("lblSlide: Question 2.2.2 (1 of 1)", screen);
        }
    }
}
