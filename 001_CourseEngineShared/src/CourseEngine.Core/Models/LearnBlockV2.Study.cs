using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The names the Study screens give a block's title, order, units and study progress
    /// </summary>
    public partial class LearnBlockV2
    {
        [Ignore, JsonIgnore]
        public string Title => Name;

        [Ignore, JsonIgnore]
        public string nameV2 => Name;

        /// <summary>
        /// Unlike nameV2, this is never null: a missing name reads as an empty string.
        /// </summary>
        [Ignore, JsonIgnore]
        public string localisedCourseV2 => Name ?? "";

        [Ignore, JsonIgnore]
        public int sortOrder => SequenceNumber;

        [Ignore, JsonIgnore]
        public string id => Id;

        /// <summary>
        /// The units of a lesson
        /// </summary>
        [Ignore, JsonIgnore]
        public List<LearnBlockV2> LearnBlocks => Children;

        /// <summary>
        /// The block's slides (its own, then its children's)
        /// </summary>
        [Ignore, JsonIgnore]
        public List<SlideV2> AllSlides => Slides.Concat(ChildSlides).ToList();

        /// <summary>
        /// The percentage of the block's slides seen, null when the block has no slides
        /// </summary>
        [Ignore, JsonIgnore]
        public int? PercentSeen => StudySlides == 0 ? (int?)null : StudySlidesPct;

        /// <summary>
        /// When the block (or one of its units) was last studied, null if never
        /// </summary>
        [Ignore, JsonIgnore]
        public DateTime? DateAccessed
        {
            get
            {
                // MinValue stands for "never". Seeding the sequence with the block's own date
                // keeps Max from throwing on a block with no children. Children are visited
                // recursively.
                var dates = new[] { StudyStatus?.StudyDate ?? DateTime.MinValue }
                    .Concat(Children.Select(c => c.DateAccessed ?? DateTime.MinValue));
                var last = dates.Max();
                // A stored study date that is exactly MinValue would also read as never studied.
                return last == DateTime.MinValue ? (DateTime?)null : last;
            }
        }

        [Ignore, JsonIgnore]
        public float SeenPercentage { get; private set; }

        [Ignore, JsonIgnore]
        public int SlidesSeen { get; private set; }

        /// <summary>
        /// The block's exam score (points of 200), from its test status
        /// </summary>
        [Ignore, JsonIgnore]
        public double MktsEarned { get; private set; }

        /// <summary>
        /// These refresh methods take snapshots. The values stay stale until called again after
        /// study or test status changes.
        /// </summary>
        public void RefreshSeenPercentage() => SeenPercentage = StudySlidesPct;

        /// <summary>
        /// Same rule as StudySlidesPct: a slide without an entry or study status counts as unseen.
        /// </summary>
        public void RefreshSlidesSeen() => SlidesSeen = AllSlides.Count(s => s.Entry?.StudyStatus != null && !s.Entry.StudyStatus.UnseenSlideIds.Contains(s.SlideId));

        public void RefreshMktsEarned() => MktsEarned = ExamScore;

        public void RefreshCompleteness() => CompletedPct = StudySlidesPct;

        /// <summary>
        /// Saves the block's study status
        /// </summary>
        public void Save()
        {
            // A block without a study status is skipped without error.
            if (StudyStatus != null)
                LearnModel.Current.SaveStudyStatusToDisk(StudyStatus);
        }
    }
}
