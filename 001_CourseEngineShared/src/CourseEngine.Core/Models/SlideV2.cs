/*
 * Describes one slide, with its HTML, notes, media URLs and parent and grandparent names and
 * indexes, as a row of the SQLite table Slides keyed by Id; its DataContract members make it
 * serializable. Per-slide state is not stored here: Status holds a SlideStatusV2, and Bookmarked
 * and Note read and write through it. SlideId and BlockId are aliases of Id and ParentId, and
 * Entry links to the containing block; all four are kept out of storage and JSON. The constructor
 * starts the strings as empty and leaves Status null.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using SQLite;
using CourseEngine.Core.Extensions;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("Slides")]
    public partial class SlideV2
    {
        private string _grandParentName;
        private int _grandParentIndex;
        private string _id;
        private int _imageHeight;
        private string _jsonData;
        private string _parentId;
        private string _parentName;
        private int _parentIndex;
        private string _refId;
        private int _sequenceNumber;
        private SlideStatusV2 _status;
        private string _address;
        private string _html;
        private string _text;
        private string _notes;
        private string _imageUrl;
        private string _audioUrl;
        private string _videoUrl;
        private string _linkName;

        /// <summary>
        /// Primary key of the Slides table; SlideId reads the same field.
        /// </summary>
        [PrimaryKey]
        [DataMember]
        public string Id
        {
            get => _id;
            set { if (_id != value) _id = value; }
        }

        [DataMember]
        public string ParentId
        {
            get => _parentId;
            set { if (_parentId != value) _parentId = value; }
        }

        [DataMember]
        public string Address
        {
            get => _address;
            set { if (_address != value) _address = value; }
        }

        [DataMember]
        public int SequenceNumber
        {
            get => _sequenceNumber;
            set { if (_sequenceNumber != value) _sequenceNumber = value; }
        }

        [DataMember]
        public string ReferenceID
        {
            get => _refId;
            set { if (_refId != value) _refId = value; }
        }

        [DataMember]
        public string Html
        {
            get => _html;
            // Changing Html also refreshes the plain Text through StripHtml; because both start
            // empty, Text changes only when Html is set to a different value.
            set { if (_html != value) { _html = value; _text = value.StripHtml(); } }
        }

        /// <summary>
        /// Derived from Html and neither stored nor written to JSON; it has no setter of its own.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string Text { get => _text; }

        [DataMember]
        public string Notes
        {
            get => _notes;
            set { if (_notes != value) _notes = value; }
        }

        [JsonIgnore]
        [Ignore]
        public string NotesHtml { get; }

        [DataMember]
        public int ImageHeight
        {
            get => _imageHeight;
            set { if (_imageHeight != value) _imageHeight = value; }
        }

        [DataMember]
        public string ImageUrl
        {
            get => _imageUrl;
            set { if (_imageUrl != value) _imageUrl = value; }
        }

        [DataMember]
        public string AudioUrl
        {
            get => _audioUrl;
            set { if (_audioUrl != value) _audioUrl = value; }
        }

        [DataMember]
        public string VideoUrl
        {
            get => _videoUrl;
            set { if (_videoUrl != value) _videoUrl = value; }
        }

        [DataMember]
        public string LinkName
        {
            get => _linkName;
            set { if (_linkName != value) _linkName = value; }
        }

        [DataMember]
        public string JsonData
        {
            get => _jsonData;
            set { if (_jsonData != value) _jsonData = value; }
        }

        [DataMember]
        public string GrandParentName
        {
            get => _grandParentName;
            set { if (_grandParentName != value) _grandParentName = value; }
        }

        [DataMember]
        public int GrandParentIndex
        {
            get => _grandParentIndex;
            set { if (_grandParentIndex != value) _grandParentIndex = value; }
        }

        [DataMember]
        public string ParentName
        {
            get => _parentName;
            set { if (_parentName != value) _parentName = value; }
        }

        [DataMember]
        public int ParentIndex
        {
            get => _parentIndex;
            set { if (_parentIndex != value) _parentIndex = value; }
        }

        /// <summary>
        /// Not a column of Slides; it must be assigned before Bookmarked or Note is used, since
        /// both dereference it and the constructor leaves it null.
        /// </summary>
        [Ignore]
        public SlideStatusV2 Status
        {
            get => _status;
            set { if (_status != value) _status = value; }
        }

        /// <summary>
        /// Alias of Id: setting it goes through the Id setter, and the ignore attributes keep the
        /// value from being stored or serialized twice.
        /// </summary>
        [Ignore, JsonIgnore]
        public string SlideId { get => _id; set => Id = value; }

        /// <summary>
        /// Alias of ParentId, handled the same way as SlideId.
        /// </summary>
        [Ignore, JsonIgnore]
        public string BlockId { get => _parentId; set => ParentId = value; }

        /// <summary>
        /// The block (unit) that holds the slide
        /// </summary>
        [Ignore, JsonIgnore]
        public LearnBlockV2 Entry { get; set; }

        /// <summary>
        /// Reads and writes the Bookmarked flag of Status, so the change lands in the status object
        /// rather than in this slide.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool Bookmarked { get => _status.Bookmarked; set => _status.Bookmarked = value; }

        /// <summary>
        /// Maps to Status.UserNotes, which drives that object's HasNotes.
        /// </summary>
        [Ignore, JsonIgnore]
        public string Note { get => _status.UserNotes; set => _status.UserNotes = value; }

        public SlideV2()
        {
            _id = "";
            _parentId = "";
            _address = "";
            _sequenceNumber = 0;
            _refId = "";
            _html = "";
            _notes = "";
            _imageHeight = 0;
            _grandParentName = "";
            _grandParentIndex = 0;
            _parentName = "";
            _parentIndex = 0;
            _text = "";
            _imageUrl = "";
            _audioUrl = "";
            _videoUrl = "";
            _linkName = "";
            _status = null;
        }
    }
}
