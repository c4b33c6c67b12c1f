/*
 * Holds the per-slide state: view and audio counts, bookmark flag and label, notes, hidden flag
 * and timestamp. It is stored as a row of the SQLite table SlideStatus keyed by Id, and its
 * DataContract members make it serializable. Every property setter assigns only when the value
 * differs and raises no notification. The write-only Status property copies another instance's
 * fields into this one, and it is the only way besides the constructor and Clear to change the
 * Seen and AudioSeen flags. Clear resets every field, including the counts that the constructor
 * leaves at their default zero.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("SlideStatus")]
    public class SlideStatusV2
    {
        private string _address;
        private bool _audioSeen;
        private int _audioSeenCount;
        private bool _bookmarked;
        private string _bookmarkLabel;
        private bool _hidden;
        private string _id;
        private string _jsonData;
        private string _parentId;
        private int _sequenceNumber;
        private bool _seen;
        private int _seenCount;
        private SlideStatusV2 _status;
        private DateTime _timestamp;
        private string _userNotes;

        [DataMember]
        public string ParentId
        {
            get => _parentId;
            set
            {
                if (_parentId != value)
                {
                    _parentId = value;
                }
            }
        }

        [DataMember]
        public string Address
        {
            get => _address;
            set
            {
                if (_address != value)
                {
                    _address = value;
                }
            }
        }

        /// <summary>
        /// Primary key of the SlideStatus table.
        /// </summary>
        [PrimaryKey]
        [DataMember]
        public string Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                }
            }
        }

        [DataMember]
        public int SequenceNumber
        {
            get => _sequenceNumber;
            set
            {
                if (_sequenceNumber != value)
                {
                    _sequenceNumber = value;
                }
            }
        }

        [DataMember]
        public string JsonData
        {
            get => _jsonData;
            set
            {
                if (_jsonData != value)
                {
                    _jsonData = value;
                }
            }
        }

        /// <summary>
        /// Has no column and no data member, and only Status, the constructor and Clear change it,
        /// so its value is never read back from the SlideStatus table.
        /// </summary>
        [Ignore]
        public bool Seen
        {
            get => (_seen);
        }

        /// <summary>
        /// A stored count; unlike Seen, it survives storage and serialization.
        /// </summary>
        [DataMember]
        public int SeenCount
        {
            get => _seenCount;
            set
            {
                if (_seenCount != value)
                {
                    _seenCount = value;
                }
            }
        }

        /// <summary>
        /// Like Seen, it has no setter and no column; only Status and Clear change it.
        /// </summary>
        [Ignore]
        public bool AudioSeen
        {
            get => (_audioSeen);
        }

        [DataMember]
        public int AudioSeenCount
        {
            get => _audioSeenCount;
            set
            {
                if (_audioSeenCount != value)
                {
                    _audioSeenCount = value;
                }
            }
        }

        [DataMember]
        public bool Bookmarked
        {
            get => _bookmarked;
            set
            {
                if (_bookmarked != value)
                {
                    _bookmarked = value;
                }
            }
        }

        [DataMember]
        public string BookmarkLabel
        {
            get => _bookmarkLabel;
            set
            {
                if (_bookmarkLabel != value)
                {
                    _bookmarkLabel = value;
                }
            }
        }

        /// <summary>
        /// True only when the notes hold a non-whitespace character, so "  " or an empty string
        /// gives false.
        /// </summary>
        [Ignore]
        public bool HasNotes => (!string.IsNullOrWhiteSpace(_userNotes));

        [DataMember]
        public string UserNotes
        {
            get => _userNotes;
            set
            {
                if (_userNotes != value)
                {
                    _userNotes = value;
                }
            }
        }

        [Ignore]
        public string UserNotesHtml { get; }

        [DataMember]
        public bool Hidden
        {
            get => _hidden;
            set
            {
                if (_hidden != value)
                {
                    _hidden = value;
                }
            }
        }

        /// <summary>
        /// Write-only: copies every stored field of value into this instance and keeps the
        /// reference. The comparison is by reference, so assigning the same object again copies
        /// nothing, even if that object changed since. value must not be null when it differs from
        /// the held reference, because its fields are read directly.
        /// </summary>
        [Ignore]
        public SlideStatusV2 Status
        {
            set
            {
                if (_status != value)
                {
                    _status = value;
                    _id = value._id;
                    _parentId = value._parentId;
                    _address = value._address;
                    _sequenceNumber = value._sequenceNumber;
                    _jsonData = value._jsonData;
                    _seen = value._seen;
                    _userNotes = value._userNotes;
                    _bookmarked = value._bookmarked;
                    _bookmarkLabel = value._bookmarkLabel;
                    _hidden = value._hidden;
                    _audioSeen = value._audioSeen;
                    _audioSeenCount = value._audioSeenCount;
                    _seenCount = value._seenCount;
                    _timestamp = value._timestamp;
                }
            }
        }

        [DataMember]
        public DateTime Timestamp
        {
            get => _timestamp;
            set
            {
                if (_timestamp != value)
                {
                    _timestamp = value;
                }
            }
        }

        /// <summary>
        /// Strings start empty rather than null, and Timestamp takes the local time of creation;
        /// counts and AudioSeen keep their zero defaults.
        /// </summary>
        public SlideStatusV2()
        {
            _id = "";
            _parentId = "";
            _address = "";
            _sequenceNumber = 0;
            _jsonData = "";
            _seen = false;
            _bookmarked = false;
            _bookmarkLabel = "";
            _userNotes = "";
            _hidden = false;
            _status = null;
            _timestamp = DateTime.Now;
        }

        /// <summary>
        /// Also clears Id, so the instance no longer names its former row; Timestamp is reset to
        /// the current local time.
        /// </summary>
        public void Clear()
        {
            _id = "";
            _parentId = "";
            _address = "";
            _sequenceNumber = 0;
            _jsonData = "";
            _seen = false;
            _bookmarked = false;
            _bookmarkLabel = "";
            _userNotes = "";
            _hidden = false;
            _status = null;
            _seenCount = 0;
            _audioSeen = false;
            _audioSeenCount = 0;
            _timestamp = DateTime.Now;
        }
    }
}
