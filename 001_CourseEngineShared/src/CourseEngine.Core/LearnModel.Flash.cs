using System;
using CourseEngine.Core.Models;

namespace CourseEngine.Core
{
    /// <summary>
    /// Flashcards: a card marked correct or missed, and a card's answer seen, recorded on the question's status.
    /// </summary>
    public partial class LearnModel
    {
        public void MarkFlashcard(QuestionV2 question, bool correct)
        {
            if (IsFlashcardSlide(question))
                RecordAnswer(question, correct);
        }

        /// <summary>Counts an answer (a card's mark or a graded test's answer) on the question's status and saves it</summary>
        void RecordAnswer(QuestionV2 question, bool correct)
        {
            var status = question.Status;
            if (correct)
            {
                status.CorrectCount++;
                status.ConsecutiveCorrect++;
            }
            else
            {
                status.IncorrectCount++;
                status.ConsecutiveCorrect = 0;
            }
            status.LastAttemptIncorrect = correct ? 0 : 1;
            status.Timestamp = DateTime.Now;
            SaveQuestionStatusToDisk(question);
        }

        public void UpdateFlashcardViewed(QuestionV2 question)
        {
            if (!IsFlashcardSlide(question))
                return;
            question.Status.FlashSeenCount++;
            SaveQuestionStatusToDisk(question);
            UpdateFlashcardSeenCount(question, true);
        }
    }
}
