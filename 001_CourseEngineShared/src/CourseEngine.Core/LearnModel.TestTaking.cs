using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core.Models;

namespace CourseEngine.Core
{
    /// <summary>
    /// The custom tests the test screens make (each saved by SaveCustomTest, read back at start), and grading a
    /// test session: each question's pending choice is scored against its AnswerChoices (or its true/false
    /// answer: choice 1 is True, 2 is False); an unanswered question counts as wrong. A graded session is scored
    /// and kept once: grading it again changes nothing (null)
    /// </summary>
    public partial class LearnModel
    {
        List<CustomTest> _customTests = new List<CustomTest>();

        /// <summary>Every saved custom test; SavedCustomTest is the one being made or taken</summary>
        public List<CustomTest> SavedCustomTests => _customTests;

        /// <summary>
        /// Makes test the current custom test and adds it to the list unless the list already
        /// contains it. Null clears the current test and leaves the list unchanged.
        /// </summary>
        public void SetCustomTest(CustomTest test)
        {
            _customTest = test;
            if (test != null && !_customTests.Contains(test))
                _customTests.Add(test);
        }

        public static bool IsCorrectChoice(QuestionV2 question, int choice)
        {
            // Choice 0 means no answer, and it is wrong before any answer is looked at.
            if (choice == 0)
                return false;
            // A non-empty AnswerChoices takes precedence over TrueFalseAnswer. A choice that
            // matches no Id is wrong.
            if (question.AnswerChoices != null && question.AnswerChoices.Count > 0)
                return question.AnswerChoices.Any(a => a.Id == choice && a.IsCorrect);
            if (question.TrueFalseAnswer != null)
                return (choice == 1) == question.TrueFalseAnswer.IsTrue;
            return false;
        }

        public TestHistory GradeTestSession(TestSession session)
        {
            // Returning null for a graded session keeps its answers from being recorded twice.
            if (session.State == TestSessionStates.Graded)
                return null;
            int right = 0;
            foreach (var question in session.Questions)
            {
                var status = question.Status;
                bool correct = IsCorrectChoice(question, status.PendingUserChoice);
                if (correct)
                    right++;
                // The pending choice becomes the last choice, and RecordAnswer sees each question
                // once per session.
                status.LastUserChoice = status.PendingUserChoice;
                RecordAnswer(question, correct);
            }
            int count = session.Questions.Count;
            // Math.Round rounds to even: 2 of 3 right gives 67, and 1 of 8 gives 12.5, stored as
            // 12. A session with no questions scores 0.
            session.ExamScore = count == 0 ? 0 : (int)Math.Round(100.0 * right / count);
            session.State = TestSessionStates.Graded;
            SaveTestSessionToDisk(session);
            var history = new TestHistory { Id = session.Id, FolderId = session.AssessmentUnitId, QuestionCount = count, NumberCorrect = right, Date = DateTime.Now };
            // The result goes to the custom test's own status only when the session is for the
            // current custom test. Any other session follows the block path.
            if (session.Level == TestLevelTypes.Custom && _customTest != null && _customTest.Id == session.AssessmentUnitId)
            {
                //  A custom test keeps its result on its own status
                var status = _customTest.TestStatus ??= new BlockTestStatusV2 { Id = _customTest.Id };
                status.LastTestScore = session.ExamScore;
                status.LastCompletedTestDate = history.Date;
                // The totals add up across sessions, while LastTestScore is overwritten each time.
                status.TotalCorrect += right;
                status.TotalWrong += count - right;
                SaveCustomTest();
            }
            else
                UpdateTestSession(session, history);
            return history;
        }
    }
}
