/*
 * Keeps a learner's test progress for one block: its placement, text and audio study dates, the
 * last completed test's score and date, a pending-test flag with its own date, and the current
 * question position. Like the reference status it is both a sqlite-net row, here in
 * BlockTestStatus, and a data contract. [DataMember] decides what is serialized and [Ignore] what
 * stays out of the table. The correct and wrong totals and the pending question list have [Ignore]
 * without [DataMember], so they exist only in memory.
 */
namespace CourseEngine.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using SQLite;

    using System.Runtime.CompilerServices;

    [DataContract]
    [Table("BlockTestStatus")]
    public class BlockTestStatusV2
    {
        private string _id ;
        private string _parentId ;
        private string _address ;
        private int _sequenceNumber ;
        private string _jsonData ;
        private DateTime _studyDate ;
        private DateTime _audioStudyDate ;
        /// <summary>
        /// The score pairs with _lastTestDate for the most recent completed test, while
        /// _pendingTestDate goes with _pending. The score is a plain int with no enforced range.
        /// </summary>
        private int _lastTestScore ;
        private DateTime _lastTestDate ;
        private DateTime _pendingTestDate ;
        private int _unseenFlashcardCount ;
        private int _unseenAudioFlashcardCount ;
        private int _unseenQuestionCount ;
        private int _incorrectQuestionCount ;
        private int _studyEffort ;
        private int _totalCorrect ;
        private int _totalWrong ;
        private string _currentQuestionID ;
        private int _currentQuestionIndex ;
        private bool _pending ;
        /// <summary>
        /// A new status starts with an empty pending-question list rather than null. The setter
        /// replaces the list outright and accepts null.
        /// </summary>
        private List<QuestionStatusV2> _pendingTestQuestions = new List<QuestionStatusV2>();
        private DateTime _timestamp;

        [PrimaryKey]
        [DataMember]
        public string Id { [MethodImpl(MethodImplOptions.NoInlining)] get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        [DataMember]
        public string ParentId { [MethodImpl(MethodImplOptions.NoInlining)] get { return _parentId; } [MethodImpl(MethodImplOptions.NoInlining)] set { _parentId = value; } }

        [DataMember]
        public string Address { [MethodImpl(MethodImplOptions.NoInlining)] get { return _address; } [MethodImpl(MethodImplOptions.NoInlining)] set { _address = value; } }
        
        [DataMember]
        public int SequenceNumber { [MethodImpl(MethodImplOptions.NoInlining)] get { return _sequenceNumber; } [MethodImpl(MethodImplOptions.NoInlining)] set { _sequenceNumber = value; } }
                
        [DataMember]
        public string JsonData { [MethodImpl(MethodImplOptions.NoInlining)] get { return _jsonData; } [MethodImpl(MethodImplOptions.NoInlining)] set { _jsonData = value; } }

        [DataMember]
        public DateTime StudyDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _studyDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _studyDate = value; } }
        [DataMember]
        public DateTime AudioStudyDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _audioStudyDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _audioStudyDate = value; } }

        [DataMember]
        public int LastTestScore { [MethodImpl(MethodImplOptions.NoInlining)] get { return _lastTestScore; } [MethodImpl(MethodImplOptions.NoInlining)] set { _lastTestScore = value; } }
        /// <summary>
        /// Completed and pending test dates are separate fields, so assigning one never changes the
        /// other. Both default to DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime LastCompletedTestDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _lastTestDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _lastTestDate = value; } }
        [DataMember]
        public DateTime LastPendingTestDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _pendingTestDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _pendingTestDate = value; } }
                
        [Ignore]
        public int UnseenQuestionCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenQuestionCount = value; } }
        [Ignore]
        public int UnseenFlashcardCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenFlashcardCount = value; } }
        [Ignore]
        public int UnseenAudioFlashcardCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenAudioFlashcardCount = value; } }
        [Ignore]
        public int StudyEffort { [MethodImpl(MethodImplOptions.NoInlining)] set { _studyEffort = value; } }
        /// <summary>
        /// TotalCorrect and TotalWrong can be read and written, but they are neither columns nor
        /// serialized members. Saving a status with totals of 7 and 3 and reading it back from the
        /// table gives 0 and 0.
        /// </summary>
        [Ignore]
        public int TotalCorrect { [MethodImpl(MethodImplOptions.NoInlining)] get { return _totalCorrect; } [MethodImpl(MethodImplOptions.NoInlining)] set { _totalCorrect = value; } }
        [Ignore]
        public int TotalWrong { [MethodImpl(MethodImplOptions.NoInlining)] get { return _totalWrong; } [MethodImpl(MethodImplOptions.NoInlining)] set { _totalWrong = value; } }
        public int IncorrectQuestionCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _incorrectQuestionCount = value; } }
               
        /// <summary>
        /// The current question is held both as an ID and as an index. Each is assigned separately,
        /// and nothing here checks that they point to the same question.
        /// </summary>
        [DataMember]
        public string CurrentQuestionID { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentQuestionID; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentQuestionID = value; } }
        [DataMember]
        public int CurrentQuestionIndex { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentQuestionIndex; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentQuestionIndex = value; } }

        /// <summary>
        /// PendingTest is stored and serialized, but the question list behind it is not. After a
        /// reload from the table, the flag can be true while the list is the empty one created by
        /// the field initializer.
        /// </summary>
        [DataMember]
        public bool PendingTest { [MethodImpl(MethodImplOptions.NoInlining)] get { return _pending; } [MethodImpl(MethodImplOptions.NoInlining)] set { _pending = value; } }

        [Ignore]
        public List<QuestionStatusV2> PendingTestQuestions { [MethodImpl(MethodImplOptions.NoInlining)] set { _pendingTestQuestions = value; } }
        [DataMember]
        public DateTime Timestamp { [MethodImpl(MethodImplOptions.NoInlining)] get { return _timestamp; } [MethodImpl(MethodImplOptions.NoInlining)] set { _timestamp = value; } }

        /// <summary>
        /// Alias of Id over the same field; [Ignore] keeps it from becoming a second key column.
        /// </summary>
        [Ignore]
        public string BlockId { get => _id; set => _id = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockTestStatusV2()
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
