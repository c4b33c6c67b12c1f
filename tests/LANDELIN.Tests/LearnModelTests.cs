/*
 * These tests exercise LearnModel against the sample course. They cover how it loads the course
 * structure and how it keeps bookmarks, notes, progress and test history across home.Restart().
 * They also check that items outside the course are ignored. Asserts made on the model returned by
 * Restart check what survives a restart, not only what the running model holds. One test edits
 * blocks.json before restarting to change a unit's level.
 */
using System;
using System.IO;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Xunit;

namespace LANDELIN.Tests
{
    public class LearnModelTests
    {
        [Fact]
        public void StartModelLoadsTheSampleCourse()
        {
            using var home = new TestHome();
            var model = home.StartCourse();

            Assert.Equal("Food Safety Basics", model.ActiveResource.Name);
            Assert.Equal(new[] { "Safe Food Handling", "Kitchen Hygiene" }, model.ActiveResource.Blocks.Select(l => l.Name));
            // Four units are spread over the two lessons, and the first unit belongs to L1 with
            // three slides.
            Assert.Equal(4, model.Units.Count);
            var unit = model.Units[0];
            Assert.Equal("L1", unit.Parent.Id);
            Assert.Equal(3, unit.Slides.Count);
            Assert.Equal("L1U1R1", unit.Slides[0].ReferenceID);
            Assert.Equal(3, unit.Questions[0].AnswerChoices.Count);
            Assert.False(unit.Questions[1].TrueFalseAnswer.IsTrue);
            Assert.Single(unit.References);
            // Besides the course's own lessons, Lessons is expected to hold the block with the id
            // Constants.Capabilities.MKTS1_ID.
            Assert.Contains(model.Lessons, b => b.Id == Constants.Capabilities.MKTS1_ID);
        }

        [Fact]
        public void BookmarksAndNotesSurviveARestart()
        {
            using var home = new TestHome();
            var model = home.StartCourse();
            var slide = model.Units[0].Slides[1];
            var question = model.Units[1].Questions[0];
            model.BookmarkSlide(slide);
            model.SetSlideNotes(slide, "Twenty seconds of soap");
            model.BookmarkQuestion(question);
            // Bookmarking and then clearing checks that the clear itself is stored, not just the
            // bookmark.
            model.ClearQuestionBookmark(question);

            model = home.Restart();

            Assert.True(model.Units[0].Slides[1].Bookmarked);
            Assert.Equal("Twenty seconds of soap", model.Units[0].Slides[1].Note);
            Assert.False(model.Units[1].Questions[0].Bookmarked);

            model.ClearAllSlideBookmarks();
            model.ClearAllSlideNotes();
            model = home.Restart();
            Assert.False(model.Units[0].Slides[1].Bookmarked);
            // After clearing all notes, a slide's Note reads back as null, not as an empty string.
            Assert.Null(model.Units[0].Slides[1].Note);
        }

        [Fact]
        public void SeenSlidesRaiseTheUnitAndLessonProgress()
        {
            using var home = new TestHome();
            var model = home.StartCourse();
            var unit = model.Units[0];
            Assert.Equal(0, unit.StudySlidesPct);

            model.UpdateSlideSeenCount(unit.Slides[0], true);
            // The same slide is marked seen twice, yet progress counts it once: 1 of 3 slides
            // gives 33 after integer division. The lesson's 20 fits one seen slide out of five.
            model.UpdateSlideSeenCount(unit.Slides[0], true);

            Assert.Equal(33, unit.StudySlidesPct);
            Assert.Equal(20, unit.Parent.StudySlidesPct);
            model = home.Restart();
            Assert.Equal(33, model.Units[0].StudySlidesPct);
        }

        [Fact]
        public void GradedSessionsKeepTheLastFiveResults()
        {
            using var home = new TestHome();
            var model = home.StartCourse();
            for (int i = 1; i <= 6; i++)
            {
                // ExamScore uses integer division, so i = 5 gives 83 and i = 6 gives 100.
                var session = new TestSession { Id = "s" + i, AssessmentUnitId = "L1", CourseId = "course1", State = TestSessionStates.Graded, ExamScore = 100 * i / 6 };
                model.UpdateTestSession(session, new TestHistory { Id = "h" + i, FolderId = "L1", QuestionCount = 6, NumberCorrect = i, Date = DateTime.Now });
            }

            model = home.Restart();
            var lesson = model.Lessons.First(l => l.Id == "L1");
            // Only the five newest histories are kept, newest first, so h1 drops out. The lesson's
            // ExamScore is the last session's 100.
            Assert.Equal(new[] { "h6", "h5", "h4", "h3", "h2" }, lesson.TestHistory.Select(h => h.Id));
            Assert.Equal(100, lesson.ExamScore);
        }

        [Fact]
        public void ACourseLevelTestKeepsItsHistoryAndStatusesOfTheCourseOrNoBlockAreTakenWithoutError()
        {
            using var home = new TestHome();
            var model = home.StartCourse();
            // A session whose AssessmentUnitId is the course id itself files its history under the
            // Lessons entry with id "course1".
            model.UpdateTestSession(new TestSession { Id = "s1", AssessmentUnitId = "course1", CourseId = "course1", State = TestSessionStates.Graded, ExamScore = 50 },
                new TestHistory { Id = "h1", FolderId = "course1", QuestionCount = 2, NumberCorrect = 1, Date = DateTime.Now });
            model.UpdateBlockStudyStatus(new BlockStudyStatusV2 { BlockId = "course1" });
            // Block statuses for the course id and for an unknown id must be accepted without
            // throwing.
            model.UpdateBlockStudyStatus(new BlockStudyStatusV2 { BlockId = "no-such-unit" });

            model = home.Restart();
            Assert.Equal("h1", model.Lessons.First(l => l.Id == "course1").TestHistory[0].Id);
        }

        [Fact]
        public void ABlockAtTheFourthLevelIsCompletedOnlyWhenAllItsSlidesAreSeen()
        {
            using var home = new TestHome();
            home.StartCourse();
            var blocks = Path.Combine(LANDELIN.iOS.Providers.FileSystemProvider.DataDirectory, "Content", "course1", "blocks.json");
            // Raising every TocLevel from 3 to 4 in the stored blocks.json and then restarting
            // reloads the units as fourth-level blocks.
            File.WriteAllText(blocks, File.ReadAllText(blocks).Replace("\"TocLevel\": 3", "\"TocLevel\": 4"));
            var model = home.Restart();
            var unit = model.Units[0];

            model.UpdateSlideSeenCount(unit.Slides[0], true);
            Assert.False(unit.Completed);
            unit.Slides.ForEach(s => model.UpdateSlideSeenCount(s, true));
            Assert.True(unit.Completed);
        }

        [Fact]
        public void MatrixModelBuildsItsItemsFromTheCourseFolder()
        {
            using var home = new TestHome();
            home.StartCourse();

            // The model is stopped before being started again for "course1", so Matrix is rebuilt
            // from the course folder.
            MatrixModel.Current.StopModel();
            MatrixModel.Current.StartModel("course1");

            var matrix = MatrixModel.Current.Matrix;
            Assert.Equal(new[] { "Safe Food Handling", "Kitchen Hygiene" }, matrix.Select(m => m.Name));
            Assert.All(matrix, m => Assert.Equal("course1", m.Parent));
        }

        [Fact]
        public void ItemsOutsideTheCourseAndAnEmptyContentFolderChangeNothing()
        {
            using var home = new TestHome();
            var model = home.StartCourse(copyContent: false);
            // Without copied content there is no active resource, yet Lessons still holds three
            // entries.
            Assert.Null(model.ActiveResource);
            Assert.Equal(3, model.Lessons.Count);

            model = home.StartCourse();
            var stranger = new SlideV2 { Id = "nowhere", ParentId = "no-such-unit", Status = new SlideStatusV2() };
            // The slide's parent is not in the course, so both calls must change nothing: the
            // slide stays unbookmarked and no unit gains progress.
            model.UpdateSlideSeenCount(stranger, true);
            model.BookmarkSlide(stranger);
            Assert.False(stranger.Bookmarked);
            Assert.All(model.Units, u => Assert.Equal(0, u.StudySlidesPct));
        }
    }
}
