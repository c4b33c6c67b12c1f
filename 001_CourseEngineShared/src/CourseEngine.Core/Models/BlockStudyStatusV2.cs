/*
 * Tracks a learner's study progress in one block, covering slides and flashcards in both text and
 * audio form. It maps to the BlockStudyStatus table through sqlite-net. Unlike the reference and
 * test status classes it carries no data-contract attributes, so its members are only mapped to
 * columns, never marked for serialization. Position is kept as ID and index values for child,
 * slide and flashcard, plus audio indexes for slides and flashcards. Counts, completion and
 * unseen-ID lists are [Ignore] and live only in memory.
 */
namespace CourseEngine.Core.Models
{
    using System;
    using System.Collections.Generic;

    using SQLite;

    using System.Runtime.CompilerServices;

    /// <summary>
    /// The table name is fixed, independent of the V2 class name.
    /// </summary>
    [Table("BlockStudyStatus")]
    public class BlockStudyStatusV2
    {
        private string _id ;
        private string _parentId ;
        private string _address ;
        private int _sequenceNumber ;
        private string _jsonData ;
        private string _status ;
        private DateTime _studyDate ;
        private DateTime _audioStudyDate ;
        private int _unseenSlideCount ;
        private int _unseenAudioSlideCount ;
        private int _studyEffort ;
        private string _currentChildID ;
        private string _currentSlideID ;
        private int _currentChildIndex ;
        private int _currentSlideIndex ;
        private string _currentFlashID ;
        private int _currentFlashIndex ;
        private int _currentAudioSlideIndex;
        private int _currentAudioFlashIndex;
        private DateTime _timestamp;

        /// <summary>
        /// Primary key; BlockId aliases the same field, so setting either one changes the key the
        /// row is saved under.
        /// </summary>
        [PrimaryKey]
        public string Id { [MethodImpl(MethodImplOptions.NoInlining)] get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        public string ParentId { [MethodImpl(MethodImplOptions.NoInlining)] get { return _parentId; } [MethodImpl(MethodImplOptions.NoInlining)] set { _parentId = value; } }

        public string Address { [MethodImpl(MethodImplOptions.NoInlining)] set { _address = value; } }
        
        public int SequenceNumber { [MethodImpl(MethodImplOptions.NoInlining)] get { return _sequenceNumber; } [MethodImpl(MethodImplOptions.NoInlining)] set { _sequenceNumber = value; } }
                
        public string JsonData { [MethodImpl(MethodImplOptions.NoInlining)] set { _jsonData = value; } }

        [Ignore]
        public string Status { [MethodImpl(MethodImplOptions.NoInlining)] get { return _status; } }

        public DateTime StudyDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _studyDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _studyDate = value; } }
        public DateTime AudioStudyDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _audioStudyDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _audioStudyDate = value; } }

        /// <summary>
        /// The unseen counts and StudyEffort are [Ignore], so they never reach the table; after a
        /// reload they read as 0.
        /// </summary>
        [Ignore]
        public int UnseenSlideCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenSlideCount = value; } }
        [Ignore]
        public int UnseenAudioSlideCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenAudioSlideCount = value; } }
        
        [Ignore]
        public int StudyEffort { [MethodImpl(MethodImplOptions.NoInlining)] set { _studyEffort = value; } }
               
        public string CurrentChildID { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentChildID = value; } }
        public string CurrentSlideID { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentSlideID; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentSlideID = value; } }
       
        public int CurrentChildIndex { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentChildIndex = value; } }
        public int CurrentSlideIndex { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentSlideIndex = value; } }
        /// <summary>
        /// Flashcard position is tracked with both an ID and an index, like child and slide. The
        /// class does not keep the two consistent.
        /// </summary>
        public string CurrentFlashcardID { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentFlashID = value; } }
        public int CurrentFlashcardIndex { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentFlashIndex = value; } }
        /// <summary>
        /// Audio position is kept as two indexes, one for slides and one for flashcards, with no
        /// matching ID values.
        /// </summary>
        public int CurrentAudioSlideIndex { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentAudioSlideIndex = value; }  }
        public int CurrentAudioFlashcardIndex { [MethodImpl(MethodImplOptions.NoInlining)] set { _currentAudioFlashIndex = value; }  }

        public DateTime Timestamp { [MethodImpl(MethodImplOptions.NoInlining)] set { _timestamp = value; } }

        /// <summary>
        /// Same field as Id under another name; [Ignore] prevents a duplicate key column.
        /// </summary>
        [Ignore]
        public string BlockId { get => _id; set => _id = value; }
        /// <summary>
        /// CourseId is a read-write auto-property without [Ignore], so sqlite-net maps it to a
        /// column. It starts as null.
        /// </summary>
        public string CourseId { get; set; }
        /// <summary>
        /// In-memory only, and any int is accepted: the class neither computes it nor limits it to
        /// 0–100.
        /// </summary>
        [Ignore]
        public int CompletedPct { get; set; }
        /// <summary>
        /// The four unseen-ID lists, one per content kind and mode, start empty and are [Ignore]. A
        /// row read back from the table therefore has all four empty until a caller fills them.
        /// </summary>
        [Ignore]
        public List<string> UnseenSlideIds { get; set; } = new List<string>();
        [Ignore]
        public List<string> UnseenAudioSlideIds { get; set; } = new List<string>();
        [Ignore]
        public List<string> UnseenFlashcardIds { get; set; } = new List<string>();
        [Ignore]
        public List<string> UnseenAudioFlashcardIds { get; set; } = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockStudyStatusV2()
        {
        }
        /// <summary>
        /// Clear status
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
        }
    }
}
