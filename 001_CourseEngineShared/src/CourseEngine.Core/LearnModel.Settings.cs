/*
 * Resets stored progress across every block in _folders and saves each changed status or block as
 * it goes. ClearStudyProgress makes every item unseen again and clears completion.
 * ClearTestResults zeroes scores, histories and answer counts.
 */
using CourseEngine.Core.Models;
using System.Linq;

namespace CourseEngine.Core
{
    /// <summary>
    /// Resetting the study progress and the test results (the Settings screen's Reset).
    /// </summary>
    public partial class LearnModel
    {
        /// <summary>
        /// Makes every slide, reference and flashcard unseen again and saves the statuses
        /// </summary>
        public void ClearStudyProgress()
        {
            // The unseen lists are rebuilt from the block's own Slides and Questions, the same way
            // LoadCourse builds a fresh status, so every item becomes unseen for both reading and
            // audio.
            foreach (var block in _folders.Where(b => b.StudyStatus != null))
            {
                var status = block.StudyStatus;
                status.UnseenSlideIds = block.Slides.Select(s => s.SlideId).ToList();
                status.UnseenAudioSlideIds = block.Slides.Select(s => s.SlideId).ToList();
                status.UnseenFlashcardIds = block.Questions.Select(q => q.QuestionId).ToList();
                status.UnseenAudioFlashcardIds = block.Questions.Select(q => q.QuestionId).ToList();
                SaveStudyStatusToDisk(status);
            }
            foreach (var block in _folders.Where(b => b.ReferenceStatus != null))
            {
                var status = block.ReferenceStatus;
                status.UnseenSlideIds = block.References.Select(r => r.SlideId).ToList();
                status.UnseenAudioSlideIds = block.References.Select(r => r.SlideId).ToList();
                SaveReferenceStatusToDisk(status);
            }
            // Only blocks that are marked completed are changed and rewritten. The snapshot fixes
            // which blocks are visited before any of them is saved.
            foreach (var block in _folders.Where(b => b.Completed).ToList())
            {
                block.Completed = false;
                SaveLearnBlockToDisk(block);
            }
        }

        /// <summary>
        /// Forgets the test results: the blocks' scores and histories and the questions' answer counts
        /// </summary>
        public void ClearTestResults()
        {
            // Every block is reset, including blocks kept only from saved profile files.
            // ExamScores must not be null here.
            foreach (var block in _folders.ToList())
            {
                block.ExamScore = 0;
                block.ExamScores.Clear();
                // The history is reset to five empty entries, not to an empty list.
                block.TestHistory = Enumerable.Range(0, 5).Select(i => new TestHistory()).ToList();
                block.TestCompleted = false;
                SaveLearnBlockToDisk(block);
                foreach (var question in block.Questions)
                {
                    // After Clear, these three fields are set to zero explicitly. Only each
                    // block's own Questions are reset here.
                    question.Status.Clear();
                    question.Status.LastAttemptIncorrect = question.Status.ConsecutiveCorrect = question.Status.LastUserChoice = 0;
                    SaveQuestionStatusToDisk(question);
                }
            }
        }
    }
}
