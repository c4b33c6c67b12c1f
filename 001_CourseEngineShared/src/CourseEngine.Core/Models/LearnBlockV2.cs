/*
 * Represents one block in a course tree, stored as a row of the LearnBlocks table and linked to
 * its parent through ParentId. Parent, Children, Slides, References and Questions are filled in
 * memory only and are neither stored nor serialized. The counts and percentages at the end walk
 * that in-memory tree recursively and are recomputed on each read, so they reflect whatever
 * children and slides are attached at that moment. BlockId and OrderId are aliases that read and
 * write Id and SequenceNumber, so each value has a single backing property.
 */
using Microsoft.AppCenter.Crashes;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("LearnBlocks")]
    public partial class LearnBlockV2
    {
        [DataMember]
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Stored link to the parent block; the Parent and Children properties below are not set
        /// from it here.
        /// </summary>
        [DataMember]
        public string ParentId { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public int SequenceNumber { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Importance { get; set; }

        [DataMember]
        public string Profiles { get; set; }

        [DataMember]
        public string Links { get; set; }

        /// <summary>
        /// These three objects are kept out of JSON and the table; the persisted settings are the
        /// string columns that follow.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public BlockStudyConfig StudyConfig { get; set; }
            
            
        
        [JsonIgnore]
        [Ignore]
        public TestHistory History { get; set; }

        [JsonIgnore]
        [Ignore]
        public BlockTestConfig TestConfig { get; set; }

        [DataMember]
        public string StudyConfigJson { get; set; }

        [DataMember]
        public string TestConfigJson { get; set; }

        [DataMember]
        public string JsonData { get; set; }

        [DataMember]
        public int SlideCount { get; set; }

        [DataMember]
        public int ReferenceSlideCount { get; set; }

        [DataMember]
        public int QuestionCount { get; set; }

        /// <summary>
        /// These statuses have [Ignore] and no [DataMember], so under the data contract they are
        /// neither stored nor serialized.
        /// </summary>
        [Ignore]
        public BlockStudyStatusV2 StudyStatus { get; set; }

        [Ignore]
        public BlockReferenceStatusV2 ReferenceStatus { get; set; }

        [Ignore]
        public BlockTestStatusV2 TestStatus { get; set;  }

        /// <summary>
        /// Marked [Ignore] so the alias does not become a second column duplicating Id.
        /// </summary>
        [Ignore, JsonIgnore]
        public string BlockId { get => Id; set => Id = value; }

        [Ignore, JsonIgnore]
        public int OrderId { get => SequenceNumber; set => SequenceNumber = value; }

        [DataMember]
        public string CourseId { get; set; }

        [DataMember]
        public string BlockType { get; set; }

        /// <summary>
        /// Serialized but not a column; a new block starts with an empty summary.
        /// </summary>
        [DataMember]
        [Ignore]
        public BlockSummary Summary { get; set; } = new BlockSummary();

        [DataMember]
        [Ignore]
        public Audience Audience { get; set; }

        [DataMember]
        public bool IsExam { get; set; }

        [DataMember]
        public bool IsNewHire { get; set; }

        [DataMember]
        public bool IsOldHire { get; set; }

        [DataMember]
        public int LockState { get; set; }

        [DataMember]
        [Ignore]
        public List<string> CheckBoxes { get; set; } = new List<string>();

        [DataMember]
        public DateTime CreateDate { get; set; }

        [DataMember]
        public bool Completed { get; set; }

        [DataMember]
        public DateTime CompletionDate { get; set; }

        [DataMember]
        public bool TestCompleted { get; set; }

        [DataMember]
        public DateTime TestCompletionDate { get; set; }

        [DataMember]
        public int ExamScore { get; set; }

        [DataMember]
        [Ignore]
        public Dictionary<string, int> ExamScores { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// The last five test results, newest first
        /// </summary>
        [DataMember]
        [Ignore]
        public List<TestHistory> TestHistory { get; set; } = Enumerable.Range(0, 5).Select(i => new TestHistory()).ToList();

        /// <summary>
        /// Runtime-only values; nothing in this class computes them.
        /// </summary>
        [Ignore, JsonIgnore]
        public int TestSlidesTotal { get; set; }

        [Ignore, JsonIgnore]
        public int CompletedPct { get; set; }

        [Ignore, JsonIgnore]
        public int ReferenceSlidesCompletionPct { get; set; }

        [Ignore, JsonIgnore]
        public LearnBlockV2 Parent { get; set; }

        [Ignore, JsonIgnore]
        public List<LearnBlockV2> Children { get; set; } = new List<LearnBlockV2>();

        /// <summary>
        /// The block's own slides
        /// </summary>
        [Ignore, JsonIgnore]
        public List<SlideV2> Slides { get; set; } = new List<SlideV2>();

        /// <summary>
        /// The slides of the block's children
        /// </summary>
        [Ignore, JsonIgnore]
        public IEnumerable<SlideV2> ChildSlides => Children.SelectMany(c => c.Slides.Concat(c.ChildSlides));

        /// <summary>
        /// The block's own references
        /// </summary>
        [Ignore, JsonIgnore]
        public List<ReferenceV2> References { get; set; } = new List<ReferenceV2>();

        /// <summary>
        /// The references of the block's children
        /// </summary>
        [Ignore, JsonIgnore]
        public IEnumerable<ReferenceV2> ChildReferences => Children.SelectMany(c => c.References.Concat(c.ChildReferences));

        /// <summary>
        /// The questions of the block and its children
        /// </summary>
        [Ignore, JsonIgnore]
        public List<QuestionV2> AllQuestions => Questions.Concat(Children.SelectMany(c => c.AllQuestions)).ToList();

        /// <summary>
        /// The block's own questions
        /// </summary>
        [Ignore, JsonIgnore]
        public List<QuestionV2> Questions { get; set; } = new List<QuestionV2>();

        /// <summary>
        /// Counts own slides plus those of every descendant, because ChildSlides recurses through
        /// each level; three own slides and two childless children holding two each give 7.
        /// </summary>
        [Ignore, JsonIgnore]
        public int StudySlides => Slides.Count + ChildSlides.Count();

        /// <summary>
        /// A slide counts as seen only if it has an Entry with a study status whose UnseenSlideIds
        /// lacks its SlideId; a missing Entry or status counts as unseen. Three seen of seven gives
        /// 100*3/7 = 42.
        /// </summary>
        [Ignore, JsonIgnore]
        public int StudySlidesPct => PercentOf(Slides.Concat(ChildSlides).Count(s => s.Entry?.StudyStatus != null && !s.Entry.StudyStatus.UnseenSlideIds.Contains(s.SlideId)), StudySlides);

        [Ignore, JsonIgnore]
        public int ReferenceSlides => References.Count + ChildReferences.Count();

        /// <summary>
        /// Same rule as study slides, applied to references and their ReferenceStatus.
        /// </summary>
        [Ignore, JsonIgnore]
        public int ReferenceSlidesPct => PercentOf(References.Concat(ChildReferences).Count(r => r.Entry?.ReferenceStatus != null && !r.Entry.ReferenceStatus.UnseenSlideIds.Contains(r.SlideId)), ReferenceSlides);

        /// <summary>
        /// A total of zero returns 0 instead of dividing by zero. Multiplying before dividing keeps
        /// small fractions from truncating to 0: 1 of 3 gives 33, while (1/3)*100 would give 0. The
        /// result is rounded down.
        /// </summary>
        static int PercentOf(int part, int total) => total == 0 ? 0 : 100 * part / total;
    }
}
