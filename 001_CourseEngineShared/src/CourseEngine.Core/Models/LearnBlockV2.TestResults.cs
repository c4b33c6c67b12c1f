using System;
using System.Linq;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Where a lesson's content stands; the course is loaded whole at start, so every lesson is processed
    /// </summary>
    public enum ContentStatus { Queued, Processed }

    /// <summary>
    /// The test screens' view of a block, from its questions' statuses and its test history
    /// </summary>
    public partial class LearnBlockV2
    {
        [Ignore, JsonIgnore]
        public string ID => Id;

        [Ignore, JsonIgnore]
        public string ContentID => CourseId;

        [Ignore, JsonIgnore]
        public string PackageID => CourseId;

        [Ignore, JsonIgnore]
        public int ParentIndex => SequenceNumber;

        [Ignore, JsonIgnore]
        public ContentStatus Status => ContentStatus.Processed;

        /// <summary>
        /// The last test's score, as a share
        /// </summary>
        [Ignore, JsonIgnore]
        public double Percent
        {
            // ExamScore holds hundredths, so 87 reads as 0.87. Setting 0.876 stores 88, and halves
            // round to even (0.125 stores 12).
            get => ExamScore / 100.0;
            set => ExamScore = (int)Math.Round(value * 100);
        }

        /// <summary>
        /// Entries with a null Id are empty slots. With no filled slot, TestCompletionDate is used.
        /// </summary>
        [Ignore, JsonIgnore]
        public DateTime AccessDate => TestHistory.Where(h => h.Id != null).Select(h => h.Date).DefaultIfEmpty(TestCompletionDate).Max();

        /// <summary>
        /// Tests taken (of the last five kept)
        /// </summary>
        [Ignore, JsonIgnore]
        public int Seen => TestHistory.Count(h => h.Id != null);

        /// <summary>
        /// Questions last answered wrong
        /// </summary>
        [Ignore, JsonIgnore]
        public int Incorrect => AllQuestions.Count(q => q.Status.LastAttemptIncorrect > 0);

        /// <summary>
        /// The row of a custom test in the test list
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsCustom => BlockType == "custom";
    }
}
