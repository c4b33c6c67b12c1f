/*
 * Records a learner's progress through one reference block: where it sits (parent, address,
 * sequence number), when it was studied in text and audio form, and which child and slide is
 * current. The class maps to a sqlite-net row in the BlockReferenceStatus table and is also a data
 * contract. [DataMember] chooses what is serialized and [Ignore] keeps a property out of the
 * table. The unseen-ID lists carry both attributes, so they are serialized but never stored as
 * columns.
 */
namespace CourseEngine.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using SQLite;

    using System.Runtime.CompilerServices;

    /// <summary>
    /// The explicit table name keeps rows in BlockReferenceStatus, so renaming the class does not
    /// change which table it reads and writes.
    /// </summary>
    [DataContract]
    [Table("BlockReferenceStatus")]
    public class BlockReferenceStatusV2
    {
        private string _id ;
        private string _parentId ;
        private string _address ;
        private int _sequenceNumber ;
        private string _jsonData ;
        private string _status ;
        private DateTime _studyDate ;
        private DateTime _audioStudyDate ;
        private int _studyEffort ;
        private int _unseenSlideCount ;
        private int _unseenAudioSlideCount ;
        private string _currentChildID ;
        private string _currentSlideID ;
        private int _currentChildIndex ;
        private int _currentSlideIndex ;
        private int _currentAudioIndex ;
        private DateTime _timestamp;

        /// <summary>
        /// Primary key of the table, so only one status row can exist per Id. BlockId reads and
        /// writes the same field.
        /// </summary>
        [PrimaryKey]
        [DataMember]
        public string Id { [MethodImpl(MethodImplOptions.NoInlining)] get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        [DataMember]
        public string ParentId { [MethodImpl(MethodImplOptions.NoInlining)] get { return _parentId; } [MethodImpl(MethodImplOptions.NoInlining)] set { _parentId = value; } }

        [DataMember]
        public string Address { [MethodImpl(MethodImplOptions.NoInlining)] get { return _address; } [MethodImpl(MethodImplOptions.NoInlining)] set { _address = value; } }
        
        [DataMember]
        public int SequenceNumber { [MethodImpl(MethodImplOptions.NoInlining)] get { return _sequenceNumber; } [MethodImpl(MethodImplOptions.NoInlining)] set { _sequenceNumber = value; } }
                
        /// <summary>
        /// Kept as an opaque string column; this class neither parses nor validates its content.
        /// </summary>
        [DataMember]
        public string JsonData { [MethodImpl(MethodImplOptions.NoInlining)] get { return _jsonData; } [MethodImpl(MethodImplOptions.NoInlining)] set { _jsonData = value; } }

        [Ignore]
        public string Status { [MethodImpl(MethodImplOptions.NoInlining)] get { return _status; } }

        /// <summary>
        /// Text and audio study dates are tracked independently. Either one stays
        /// DateTime.MinValue, the DateTime default, until it is assigned.
        /// </summary>
        [DataMember]
        public DateTime StudyDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _studyDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _studyDate = value; } }
        [DataMember]
        public DateTime AudioStudyDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _audioStudyDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _audioStudyDate = value; } }

        /// <summary>
        /// These counts, and StudyEffort, have [Ignore] and no [DataMember], so they are neither
        /// stored in the table nor serialized. A row read back from the table has them at 0.
        /// </summary>
        [Ignore]
        public int UnseenSlideCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenSlideCount = value; } }
        [Ignore]
        public int UnseenAudioSlideCount { [MethodImpl(MethodImplOptions.NoInlining)] set { _unseenAudioSlideCount = value; } }
        
        [Ignore]
        public int StudyEffort { [MethodImpl(MethodImplOptions.NoInlining)] set { _studyEffort = value; } }
               
        /// <summary>
        /// The current child and slide are each held as an ID here and as an index below. Each
        /// value is assigned on its own, and the class never checks that an ID and its index agree.
        /// </summary>
        [DataMember]
        public string CurrentChildID { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentChildID; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentChildID = value; } }
        [DataMember]
        public string CurrentSlideID { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentSlideID; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentSlideID = value; } }
       
        [DataMember]
        public int CurrentChildIndex { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentChildIndex; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentChildIndex = value; } }
        [DataMember]
        public int CurrentSlideIndex { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentSlideIndex; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentSlideIndex = value; } }
        /// <summary>
        /// A single audio position, unlike the study status, which keeps separate audio indexes for
        /// slides and flashcards.
        /// </summary>
        [DataMember]
        public int CurrentAudioIndex { [MethodImpl(MethodImplOptions.NoInlining)] get { return _currentAudioIndex; } [MethodImpl(MethodImplOptions.NoInlining)] set { _currentAudioIndex = value; } }

        /// <summary>
        /// Stored and serialized like the other dates. This class never sets it, so it remains
        /// DateTime.MinValue until a caller assigns it.
        /// </summary>
        [DataMember]
        public DateTime Timestamp { [MethodImpl(MethodImplOptions.NoInlining)] get { return _timestamp; } [MethodImpl(MethodImplOptions.NoInlining)] set { _timestamp = value; } }

        /// <summary>
        /// Alias of Id over the same field. [Ignore] stops sqlite-net from mapping it as a second
        /// column with the same value, and with no [DataMember] it is not serialized either.
        /// </summary>
        [Ignore]
        public string BlockId { get => _id; set => _id = value; }
        /// <summary>
        /// Both lists start empty, so a new instance can be enumerated without a null check.
        /// Because of [Ignore], a row loaded from the table comes back with these lists empty,
        /// whatever they held when it was saved.
        /// </summary>
        [DataMember, Ignore]
        public List<string> UnseenSlideIds { get; set; } = new List<string>();
        [DataMember, Ignore]
        public List<string> UnseenAudioSlideIds { get; set; } = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockReferenceStatusV2()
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
