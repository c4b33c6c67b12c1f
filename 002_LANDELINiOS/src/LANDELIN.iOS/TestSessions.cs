/*
 * Builds test sessions from a course folder's options or from a custom test. Both public routes
 * find the course root by following Parent links, choose a level, and hand off to one private
 * builder. The builder gathers the folders' questions, filters, shuffles and caps them, and
 * returns null when none remain. The rest holds the status-bar service, fixed app colours and
 * sizes, and a formatter that turns a date into "… ago" text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// Builds a test session from test options: the folders' questions (only those last answered wrong for a
    /// missed-questions test), shuffled if asked, capped at the options' count
    /// </summary>
    public static class TestSessions
    {
        /// <summary>
        /// One Random for the process, whose draws serve as shuffle sort keys.
        /// </summary>
        static readonly Random random = new Random();

        public static TestSession Create(LearnBlockV2 folder, TestOptions options, bool feedback)
        {
            // Walks up to the root, whose Id becomes the session's course id.
            var course = folder;
            while (course.Parent != null)
                course = course.Parent;
            // A missed-questions test is always Missed. Otherwise a folder that is the root or a
            // direct child of it is a Lesson, and anything deeper is a Unit.
            var level = options.IsMissedQuestions ? TestLevelTypes.Missed : folder.Parent == null || folder.Parent.Parent == null ? TestLevelTypes.Lesson : TestLevelTypes.Unit;
            return Create(folder.Id, course.Id, level, options, feedback);
        }

        /// <summary>A custom test's session, over its chosen units</summary>
        public static TestSession Create(CustomTest test)
        {
            // The course is found from the first unit only. With no units it stays null, and so
            // does the course id.
            var course = test.Units.FirstOrDefault();
            while (course?.Parent != null)
                course = course.Parent;
            // A count of zero or less becomes int.MaxValue, meaning no cap.
            var options = new TestOptions { Id = test.Id, QuestionCount = test.Count > 0 ? test.Count : int.MaxValue, Shuffle = test.Shuffle, Folders = test.Units };
            return Create(test.Id, course?.Id, TestLevelTypes.Custom, options, test.Feedback);
        }

        static TestSession Create(string assessmentId, string courseId, TestLevelTypes level, TestOptions options, bool feedback)
        {
            // Flattens every folder's questions in folder order; duplicates across folders are
            // kept.
            var questions = options.Folders.SelectMany(f => f.AllQuestions).ToList();
            if (options.IsMissedQuestions)
                questions = questions.Where(q => q.Status.LastAttemptIncorrect > 0).ToList();
            // Callers get null, not an empty session, when nothing is left to ask.
            if (questions.Count == 0)
                return null;
            if (options.Shuffle)
                questions = questions.OrderBy(q => random.Next()).ToList();
            // Of 50 questions with a count of 20, the first 20 are kept. A count of 100 keeps all
            // 50.
            questions = questions.Take(Math.Min(options.QuestionCount, questions.Count)).ToList();
            // "N" formats the new Guid as 32 hex digits without hyphens, and each session starts
            // in the Initial state.
            return new TestSession
            {
                Id = Guid.NewGuid().ToString("N"),
                Level = level,
                State = TestSessionStates.Initial,
                Folders = options.Folders,
                Questions = questions,
                AssessmentUnitId = assessmentId,
                CourseId = courseId,
                ShowFeedback = feedback
            };
        }
    }

    public interface IPlatformService
    {
        void UpdateStatusBar(UIViewController vc);
    }

    public class PlatformService : IPlatformService
    {
        public void UpdateStatusBar(UIViewController vc) => vc.SetNeedsStatusBarAppearanceUpdate();
    }

    /// <summary>
    /// The app's colours and bars
    /// </summary>
    public static class ApplicationHelper
    {
        public static UIColor PrimaryColor { get; } = UIColor.FromRGB(77, 157, 183);
        /// <summary>A class-wide review is led by an instructor; the app is used alone here</summary>
        public static bool IsClassWideReview => false;
        /// <summary>
        /// The key window's bottom safe-area inset, or 0 when there is no key window.
        /// </summary>
        public static nfloat BottomMargin => UIApplication.SharedApplication.KeyWindow?.SafeAreaInsets.Bottom ?? 0;
        public static nfloat ToolbarHeight => 49;
    }

    public static class AppHelpers
    {
        public static string DateTimeToRelativeString(DateTime date)
        {
            // An unset DateTime (DateTime.MinValue) reads "Never".
            if (date == default)
                return "Never";
            // Uses local time, and each unit count is truncated by the int cast. A date 90 minutes
            // ago gives TotalHours 1.5 and reads "1 hour(s) ago". A date in the future gives a
            // negative span and reads "Just now".
            var span = DateTime.Now - date;
            if (span.TotalMinutes < 1) return "Just now";
            if (span.TotalHours < 1) return (int)span.TotalMinutes + " minute(s) ago";
            if (span.TotalDays < 1) return (int)span.TotalHours + " hour(s) ago";
            return (int)span.TotalDays + " day(s) ago";
        }
    }
}
