/*
 * Checks the study list, a lesson's unit list and the lesson row cell, either by tapping through
 * the app with StandIn.Run and reading the returned screen text or by setting a LessonCellView's
 * Lesson directly. Progress is set up by marking slides seen through LearnModel.Current before the
 * list opens, so the percentages on screen come from the model. Each test owns a TestHome for its
 * data folder.
 */
using System.Linq;
using CourseEngine.Core;
using Foundation;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class StudyTests
    {
        [Fact]
        public void TheStudyButtonListsTheLessonsWithTheirProgress()
        {
            using var home = new TestHome();
            home.Launch();

            var screen = StandIn.Run("tap btnStudy");

            // With nothing studied, both lessons show 0%, listed in course order.
            Assert.Contains("== StudyVC", screen);
            Assert.Contains("[0.0] 0% | Safe Food Handling", screen);
            Assert.Contains("[0.1] 0% | Kitchen Hygiene", screen);
        }

        [Fact]
        public void ALessonRowListsItsUnitsAndBackReturns()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");

            // Row 1 is the second lesson, Kitchen Hygiene; its units list opens, and btnBack
            // returns to the study list.
            var screen = StandIn.Run("row 1");

            Assert.Contains("== LessonUnitsVC", screen);
            Assert.Contains("1. Cleaning and Sanitizing", screen);
            Assert.Contains("2. Pest Control", screen);
            Assert.Contains("== StudyVC", StandIn.Run("tap btnBack"));
        }

        [Fact]
        public void TheFlaggedSlidesAndReferenceScreensShowTheirWordsNotTheirKeys()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");

            // The titles must show display words rather than key strings; segment 2 then opens a
            // reference whose favourite button reads Save Favorite while it is not bookmarked.
            Assert.Contains("lblTitle: Flagged Slides", StandIn.Run("tap btnFavorites"));
            StandIn.Run("back");
            StandIn.Run("segment segment 2");
            Assert.Contains("btnFavorite: Save Favorite", StandIn.Run("row 0"));
        }

        [Fact]
        public void AUnitWhoseSlidesWereSeenShowsItsHigherPercentage()
        {
            using var home = new TestHome();
            home.Launch();
            var unit = LearnModel.Current.Units.First(u => u.Id == "L1U1");
            // Marks every slide of unit L1U1 as seen, so its row shows 100% and the slide count,
            // while unit 2 stays at 0% with a count of 0.
            unit.Slides.ForEach(s => LearnModel.Current.UpdateSlideSeenCount(s, true));

            StandIn.Run("tap btnStudy");
            var screen = StandIn.Run("row 0");

            Assert.Contains($"100% | 1. Handwashing | {unit.Slides.Count}", screen);
            Assert.Contains("0% | 2. Temperature Control | 0", screen);
        }

        [Fact]
        public void TheReadinessTabPutsTheLeastStudiedLessonFirst()
        {
            using var home = new TestHome();
            home.Launch();
            LearnModel.Current.Units.First(u => u.Id == "L1U1").Slides.ForEach(s => LearnModel.Current.UpdateSlideSeenCount(s, true));
            StandIn.Run("tap btnStudy");

            // Tab 1 sorts by readiness: with L1U1 studied, Safe Food Handling has progress and
            // drops below Kitchen Hygiene, which stays at 0%.
            var screen = StandIn.Run("tab tabMode 1");

            Assert.Contains("[0.0] 0% | Kitchen Hygiene", screen);
            // Searches only from the second row on, so the match must be in second place.
            Assert.Contains("| Safe Food Handling", screen.Substring(screen.IndexOf("[0.1]")));
        }

        [Fact]
        public void AfterTheSortTabChangesTheReferenceSegmentStillOpensTheReferences()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");
            // Switching the sort tab away and back must not break the segment; segment 1 still
            // opens ReferenceSlideVC.
            StandIn.Run("tab tabMode 1");
            StandIn.Run("tab tabMode 0");

            Assert.Contains("segment: [1] Reference", StandIn.Run("segment segment 1"));
            Assert.Contains("== ReferenceSlideVC", StandIn.Run("row 0"));
        }

        [Fact]
        public void TheStudyScreenKeepsThePhoneLayoutAndOneForegroundObserverWhenItComesBack()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");
            // Counted once the study screen is shown; going to search and back must not register a
            // second foreground observer.
            var observers = NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");

            Assert.Equal(UIScreen.MainScreen.Bounds.Width, StandIn.Visible.View.Subviews.OfType<UITableView>().Single().Frame.Width);
            StandIn.Run("tap btnSearch");
            StandIn.Run("tap btnBack");
            Assert.Equal(observers, NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));
        }

        [Fact]
        public void ALessonRowShowsTheProgressOfEachLessonItIsGivenInTurn()
        {
            using var home = new TestHome();
            var lesson = home.StartCourse().ActiveResource.Blocks[0];
            // Loads the cell from its nib without a table, then reads its labels and progress view
            // directly.
            var cell = (LANDELIN.iOS.LessonCellView)LANDELIN.iOS.LessonCellView.Nib.Instantiate(null, null)[0];
            var labels = cell.ContentView.Subviews.OfType<UILabel>().ToArray();

            cell.Lesson = lesson;
            // A lesson with no slides shows an empty second label and "--" in the third; setting
            // the real lesson again must replace both values and show the progress view again.
            cell.Lesson = new CourseEngine.Core.Models.LearnBlockV2 { Name = "No slides yet" };
            Assert.Equal(new[] { "", "--" }, new[] { labels[1].Text, labels[2].Text });
            cell.Lesson = lesson;
            Assert.Equal(new[] { "0%", "" }, new[] { labels[1].Text, labels[2].Text });
            Assert.False(cell.ContentView.Subviews.OfType<UIProgressView>().Single().Hidden);
        }
    }
}
