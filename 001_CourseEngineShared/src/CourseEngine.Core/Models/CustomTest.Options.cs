using System;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    public partial class CustomTest
    {
        /// <summary>
        /// When the custom test expires
        /// </summary>
        [DataMember]
        public DateTime Expired { get; set; }

        /// <summary>
        /// Number of questions to ask (0: all the units' questions), kept in the test's config
        /// </summary>
        public int Count
        {
            // Reads 0 when there is no config. Setting creates the config on first write, so
            // reading never allocates.
            get => TestConfig?.QuestionCount ?? 0;
            set => (TestConfig ??= new BlockTestConfig()).QuestionCount = value;
        }

        /// <summary>
        /// Shuffle the questions
        /// </summary>
        [DataMember]
        public bool Shuffle { get; set; }

        /// <summary>
        /// Show whether each answer was right as it is given, kept in the test's config
        /// </summary>
        public bool Feedback
        {
            // Reads false when there is no config. Setting creates the config if it is missing.
            get => TestConfig?.ShowFeedback ?? false;
            set => (TestConfig ??= new BlockTestConfig()).ShowFeedback = value;
        }

        /// <summary>
        /// Number of units chosen
        /// </summary>
        public int UnitCount => FolderIdentifiers?.Count ?? 0;

        /// <summary>
        /// The test's row in the test list: its title, last score, when it was last taken
        /// </summary>
        public ContentHeader Header => new ContentHeader(this);

        /// <summary>
        /// With no test status this gives 0. A last score of 85 gives 0.85.
        /// </summary>
        public double Percent => (TestStatus?.LastTestScore ?? 0) / 100.0;

        /// <summary>
        /// AccessDate is DateTime.MinValue when there is no test status.
        /// </summary>
        public CustomTestResult LastResult => new CustomTestResult { AccessDate = TestStatus?.LastCompletedTestDate ?? default };

        public ContentStatus Status => ContentStatus.Processed;
    }

    /// <summary>
    /// This holds only the date a custom test was last completed.
    /// </summary>
    public class CustomTestResult
    {
        public DateTime AccessDate { get; set; }
    }
}
