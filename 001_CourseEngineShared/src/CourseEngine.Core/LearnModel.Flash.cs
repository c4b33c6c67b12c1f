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
            if (!IsFlashcardSlide(question))
                return;
            var status = question.Status;
            if (correct)
            {
                status.CorrectCount++;
                status.ConsecutiveCorrect++;
                status.LastAttemptIncorrect = 0;
            }
            else
            {
                status.IncorrectCount++;
                status.ConsecutiveCorrect = 0;
                status.LastAttemptIncorrect = 1;
            }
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
