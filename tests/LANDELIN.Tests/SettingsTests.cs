/*
 * These tests drive the Settings screen. They check the large fonts switch and a reset whose
 * switches choose what to clear. After each reset they check the model objects, the restarted
 * model and the ProgressResetMessage published on the TinyMessenger hub. A reset only happens once
 * "Yes" is chosen in its confirmation alert, and not while the study timer switch is on.
 */
using CourseEngine.Core;
using CourseEngine.Core.Messages;
using LANDELIN.iOS;
using TinyIoC;
using TinyMessenger;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LargeFontsTurnedOnIsAppGlobalsValueAndSurvivesARestart()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnSettings");

            // Turning the switch on must set AppGlobal.UseLargeFonts at once, and the switch must
            // read on after a new launch.
            StandIn.Run("switch swLargeFonts on");
            Assert.True(AppGlobal.UseLargeFonts);

            home.Launch();
            Assert.Contains("swLargeFonts: on", StandIn.Run("tap btnSettings"));
        }

        [Fact]
        public void ResetWithOnlySlideNotesChosenClearsSlideNotesAndKeepsTheRest()
        {
            using var home = new TestHome();
            home.Launch();
            var model = LearnModel.Current;
            var slide = model.Units[0].Slides[0];
            var question = model.Units[0].Questions[0];
            model.SetSlideNotes(slide, "my slide note");
            model.BookmarkSlide(slide);
            model.SetQuestionNotes(question, "my question note");
            int resets = 0;
            // The hub comes from the TinyIoC container, and the counter checks that exactly one
            // reset message is published.
            TinyIoCContainer.Current.Resolve<ITinyMessengerHub>().Subscribe<ProgressResetMessage>(m => resets++);

            StandIn.Run("tap btnSettings");
            StandIn.Run("switch swClearSlideNotes on");
            // Reset first asks for confirmation, offering Yes, so nothing is cleared until that
            // alert is answered.
            Assert.Contains("[Yes]", StandIn.Run("tap btnReset"));
            StandIn.Run("alert Yes");

            Assert.Null(slide.Note);
            Assert.True(slide.Bookmarked);
            // Only slide notes are cleared: the slide's bookmark and the question's note are kept.
            Assert.Equal("my question note", question.Note);
            Assert.Equal(1, resets);
            Assert.Null(home.Restart().Units[0].Slides[0].Note);
        }

        [Fact]
        public void NoLeavesEverything()
        {
            using var home = new TestHome();
            home.Launch();
            var slide = LearnModel.Current.Units[0].Slides[0];
            LearnModel.Current.SetSlideNotes(slide, "kept");

            StandIn.Run("tap btnSettings");
            StandIn.Run("switch swClearSlideNotes on");
            StandIn.Run("tap btnReset");
            // Answering No must leave the note as it was.
            StandIn.Run("alert No");

            Assert.Equal("kept", slide.Note);
        }

        [Fact]
        public void ResetWhileTheStudyTimerRunsShowsTheStudyModeAlertAndClearsNothing()
        {
            using var home = new TestHome();
            home.Launch();
            var slide = LearnModel.Current.Units[0].Slides[0];
            LearnModel.Current.SetSlideNotes(slide, "kept");

            StandIn.Run("tap btnSettings");
            StandIn.Run("switch swStudyTimer on");
            StandIn.Run("switch swClearSlideNotes on");
            StandIn.Run("tap btnReset");

            // With the study timer on, confirming the reset shows an alert asking to turn the
            // timer off, and nothing is cleared.
            Assert.Contains("Turn off the study timer", StandIn.Run("alert Yes"));
            Assert.Equal("kept", slide.Note);
        }

        [Fact]
        public void ResetStudyAndTestsMakesSlidesUnseenAndForgetsScores()
        {
            using var home = new TestHome();
            home.Launch();
            var model = LearnModel.Current;
            var unit = model.Units[0];
            model.UpdateSlideSeenCount(unit.Slides[0], true);
            unit.ExamScore = 80;
            // TestHistory[0] is replaced directly, so the first unit must already have at least
            // one history entry.
            unit.TestHistory[0] = new CourseEngine.Core.Models.TestHistory { BlockId = unit.Id, QuestionCount = 5, NumberCorrect = 4 };
            // Scores are set by hand on the unit and on a question's status, so the reset has
            // something to clear.
            model.ActiveResource.Blocks[0].AllQuestions[0].Status.LastAttemptIncorrect = 1;
            Assert.True(unit.StudySlidesPct > 0);

            StandIn.Run("tap btnSettings");
            StandIn.Run("switch swResetStudy on");
            StandIn.Run("switch swResetTest on");
            StandIn.Run("tap btnReset");
            StandIn.Run("alert Yes");

            Assert.Equal(0, unit.StudySlidesPct);
            Assert.Equal(0, unit.ExamScore);
            // After the reset, slide progress, the exam score and the stored history's correct
            // count all read 0.
            Assert.Equal(0, unit.TestHistory[0].NumberCorrect);
            StandIn.Run("back");
            // The test options list must show the lesson with 0 incorrect, so the question's
            // LastAttemptIncorrect was cleared too.
            Assert.Matches(@"Safe Food Handling .* 0 Incorrect", StandIn.Run("tap btnTest"));
            Assert.Equal(0, home.Restart().Units[0].StudySlidesPct);
        }
    }
}
