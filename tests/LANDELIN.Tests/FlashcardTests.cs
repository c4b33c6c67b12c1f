/*
 * These tests drive the flashcard screen with StandIn commands such as "tap", "swipe", "text" and
 * "alert", checking the screen text each command returns. OpenFlashcards launches the app and
 * presents FlashcardVC on the root navigation controller with the first lesson's questions. It
 * returns that same list, so a test can read each card's Status after acting on the screen. Other
 * tests reach the cards through the UI instead, or push FlashcardVC directly, and compare
 * notification observer counts before and after closing.
 */
using System.Collections.Generic;
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using LANDELIN.iOS;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class FlashcardTests
    {
        /// <summary>
        /// Counts Refresh calls, so a test can check that closing the cards notified whoever opened
        /// them.
        /// </summary>
        class Caller : IRefresh
        {
            public int Refreshed;
            public void Refresh() => Refreshed++;
        }

        // as TestOptionsVC's btnFlash does: the folder's questions in a presented navigation controller
        static List<QuestionV2> OpenFlashcards(TestHome home, IRefresh caller = null, bool missed = false)
        {
            home.Launch();
            // The list handed to FlashcardVC is the same instance returned to the caller, so
            // status changes made by the screen show up on the returned items.
            var questions = LearnModel.Current.ActiveResource.Blocks[0].AllQuestions;
            RootVC.Instance.NavigationController.PresentViewController(new UINavigationController(new FlashcardVC(questions, caller, missed)), false, null);
            return questions;
        }

        [Fact]
        public void RevealingAndMarkingACardMissedPutsItInTheMissedSetAndRaisesTheSeenCount()
        {
            using var home = new TestHome();
            var cards = OpenFlashcards(home);
            // The first lesson holds four cards, and the label gives the position as "1 of 4".
            Assert.Contains("lblSlide: Question 1.1.1 (1 of 4)", StandIn.Screen());

            // "swipe right" reveals the answer text of the current card.
            Assert.Contains("Answer Twenty seconds removes most germs.", StandIn.Run("swipe right"));
            // Tapping btnAnswer after revealing marks the card missed, and btnNext then moves to
            // the second card.
            StandIn.Run("tap btnAnswer");
            Assert.Contains("lblSlide: Question 1.1.2 (2 of 4)", StandIn.Run("tap btnNext"));

            Assert.True(cards[0].Status.LastAttemptIncorrect > 0);
            Assert.Equal(1, cards[0].Status.FlashSeenCount);
            // The marked card's id must leave the unseen flashcard ids of the first unit's study
            // status.
            Assert.DoesNotContain(cards[0].Id, LearnModel.Current.Units[0].StudyStatus.UnseenFlashcardIds);
            // The second card is now on screen, yet its seen count is expected to stay 0.
            Assert.Equal(0, cards[1].Status.FlashSeenCount);
        }

        [Fact]
        public void ARevealedCardLeftAsGotItIsRecordedCorrect()
        {
            using var home = new TestHome();
            var cards = OpenFlashcards(home);

            StandIn.Run("swipe right");
            // The card is revealed but never marked missed before jumping to the end, and that
            // counts as a correct answer: CorrectCount 1 and LastAttemptIncorrect 0.
            StandIn.Run("tap btnGotoEnd");

            Assert.Equal(1, cards[0].Status.CorrectCount);
            Assert.Equal(0, cards[0].Status.LastAttemptIncorrect);
            Assert.Contains("lblSlide: Question 1.2.2 (4 of 4)", StandIn.Screen());
        }

        [Fact]
        public void ABookmarkSetOnACardIsOnItsStatus()
        {
            using var home = new TestHome();
            var cards = OpenFlashcards(home);

            Assert.Contains("btnFavorite: Favorite (selected)", StandIn.Run("tap btnFavorite"));

            Assert.True(cards[0].Status.Bookmarked);
            // The model returned by Restart must still show the bookmark on the first question.
            Assert.True(home.Restart().ActiveResource.Blocks[0].AllQuestions[0].Bookmarked);
        }

        [Fact]
        public void TheMissedOnlyConstructorShowsOnlyMissedCards()
        {
            using var home = new TestHome();
            home.Launch();
            var questions = LearnModel.Current.ActiveResource.Blocks[0].AllQuestions;
            // Only the third question is marked missed, so the missed-only deck is expected to
            // hold exactly one card, labelled "Missed 1.2.1 (1 of 1)".
            LearnModel.Current.MarkFlashcard(questions[2], false);

            RootVC.Instance.NavigationController.PushViewController(new FlashcardVC(questions, null, true), false);

            Assert.Contains("lblSlide: Missed 1.2.1 (1 of 1)", StandIn.Screen());
        }

        [Fact]
        public void TheNotesPanelSavesTheCardsNote()
        {
            using var home = new TestHome();
            var cards = OpenFlashcards(home);

            StandIn.Run("tap btnNotes");
            StandIn.Run("text txvNotes wash twice");
            StandIn.Run("tap btnSaveNotes");

            // The save is confirmed through the "Save" alert, after which the notes title reads
            // "Saved!".
            Assert.Contains("lblNotesTitle: Notes - Saved!", StandIn.Run("alert Save"));
            Assert.Equal("wash twice", cards[0].Status.UserNotes);
        }

        [Fact]
        public void HintsShowTheirFirstTier()
        {
            using var home = new TestHome();
            OpenFlashcards(home);

            Assert.Contains("lblHints: Think about handwashing.", StandIn.Run("tap btnHints"));
        }

        [Fact]
        public void AMarkIsRecordedAsItChangesAndAMissedCardIsCountedOnceInTheOptionsAndTheMissedTest()
        {
            using var home = new TestHome();
            home.Launch();
            // The path runs through the UI: test options, the second lesson's row, then its
            // flashcards. The card to check is therefore the first question of Blocks[1].
            StandIn.Run("tap btnTest");
            StandIn.Run("row 1");
            StandIn.Run("tap btnFlash");
            var card = LearnModel.Current.ActiveResource.Blocks[1].AllQuestions[0];

            StandIn.Run("swipe right");
            StandIn.Run("tap btnAnswer");

            // A tuple compares three counters at once: no correct answers, one incorrect, and a
            // last attempt marked incorrect.
            Assert.Equal((0, 1, 1), (card.Status.CorrectCount, card.Status.IncorrectCount, card.Status.LastAttemptIncorrect));
            var screen = StandIn.Run("tap btnClose");
            Assert.Contains("lblSeen: 1 of 4 Questions", screen);
            Assert.Contains("lblScore: 0% Accuracy", screen);
            // One card seen of four, none of one answered right, so accuracy is 0% with one
            // incorrect answer. The missed test then holds just that card, counted once.
            Assert.Contains("lblIncorrect: 1 Incorrect Answers", screen);
            Assert.Contains("lblSlide: 1 of 1", StandIn.Run("tap btnMissedTest"));
        }

        [Fact]
        public void TheDecksEndOffersStartOverAndCloseAndLeavesTheLastCardsMarkAsSet()
        {
            using var home = new TestHome();
            var cards = OpenFlashcards(home);
            StandIn.Run("tap btnGotoEnd");
            StandIn.Run("swipe right");
            StandIn.Run("tap btnAnswer");

            var screen = StandIn.Run("swipe left");

            // Carriage returns are removed and the text trimmed, so the end screen's exact text is
            // compared regardless of line endings.
            Assert.Equal("== FlashcardHolderVC\nbtnRestart: Start Over\nbtnClose: Close", screen.Replace("\r", "").Trim());
            // cards[3] is the last card, marked missed before the swipe that leaves the deck.
            Assert.Equal(1, cards[3].Status.LastAttemptIncorrect);
        }

        [Fact]
        public void CloseReturnsAndRefreshesTheCaller()
        {
            using var home = new TestHome();
            var caller = new Caller();
            OpenFlashcards(home, caller);

            Assert.StartsWith("== RootVC", StandIn.Run("tap btnClose").TrimStart());
            // The caller only has to be refreshed at least once, not exactly once.
            Assert.True(caller.Refreshed > 0);
        }

        [Fact]
        public void ClosingTheCardsLeavesNoForegroundObserverBehind()
        {
            using var home = new TestHome();
            home.Launch();
            // The foreground observers are counted before the screen opens, so closing it must
            // remove whatever observer it added.
            int before = Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");
            RootVC.Instance.NavigationController.PresentViewController(new UINavigationController(new FlashcardVC(LearnModel.Current.ActiveResource.Blocks[0].AllQuestions, null, false)), false, null);

            StandIn.Run("tap btnClose");

            Assert.Equal(before, Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));
        }

        [Fact]
        public void TheShareCommandPresentsTheShareSheet()
        {
            using var home = new TestHome();
            OpenFlashcards(home);

            // The "js share card" command is expected to present the system share sheet over the
            // cards.
            Assert.StartsWith("== UIActivityViewController", StandIn.Run("js share card").TrimStart());
        }
    }
}
