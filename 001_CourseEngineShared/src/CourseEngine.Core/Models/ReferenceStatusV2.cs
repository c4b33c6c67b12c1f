/*
 * Records a user's state for one reference as a row of the ReferenceStatus table keyed by Id: view
 * and audio counts, bookmark and label, notes, a hidden flag and a timestamp. The constructor runs
 * Clear, which resets every field through the property setters, and Clear can be called again to
 * reuse an instance. Seen, AudioSeen, HasNotes and UserNotesHtml are computed on read and marked
 * Ignore, so they never become columns.
 */
using System;
using System.Runtime.Serialization;
using CourseEngine.Core.Extensions;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("ReferenceStatus")]
    public class ReferenceStatusV2
    {
        #region Private properties

        private string _id;
        private string _parentId;
        private string _address;
        private int _sequenceNumber;

        private string _jsonData;

        private int _seenCount;

        private int _audioSeenCount;

        private bool _bookmarked;
        private string _bookmarkLabel;
        
        private string _userNotes;

        private bool _hidden;

        private DateTime _timestamp;
        #endregion

        #region Private properties (non-serialized)

        #endregion

        #region Public properties

        [Ignore]
        public bool Seen
        {
            get
            {
                // Seen is true only for a positive count: 0 gives false, 3 gives true, and a
                // negative count also gives false.
                return _seenCount > 0;
            }
        }

        [DataMember]
        public int SeenCount {
            get { return _seenCount; }
            set { _seenCount = value; }
        }

        [Ignore]
        public bool AudioSeen
        {
            get
            {
                return _audioSeenCount > 0;
            }
        }

        [DataMember]
        public int AudioSeenCount {
            get { return _audioSeenCount; }
            set { _audioSeenCount = value; }
        }

        [DataMember]
        public bool Bookmarked {
            get { return _bookmarked; }
            set { _bookmarked = value; }
        }

        [DataMember]
        public string BookmarkLabel {
            get { return _bookmarkLabel; }
            set { _bookmarkLabel = value; }
        }
        
        [Ignore]
        public bool HasNotes
        {
            get
            {
                // The comparison is exact and case-sensitive, so null, "" and "<br>" count as no
                // notes, while "<BR>", "<br/>" or a single space count as notes.
                return !String.IsNullOrEmpty(_userNotes) && !_userNotes.Equals("<br>");
            }
        }

        [DataMember]
        public string UserNotes {
            get { return _userNotes; }
            set { _userNotes = value; }
        }

        [Ignore]
        public string UserNotesHtml
        {
            get
            {
                // Computed on each read from the raw UserNotes and the current Address; nothing is
                // stored.
                return _userNotes.ParseHtml(Address);
            }
        }

        [DataMember]
        public bool Hidden {
            get { return _hidden; }
            set { _hidden = value; }
        }
        
        [DataMember]
        public DateTime Timestamp {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        #endregion

        #region Constructor

        public ReferenceStatusV2()
        {
            Clear();    // sets all to default values
        }

        #endregion


        #region Public methods
        /// <summary>
        /// Resets through the public setters rather than the fields, so keys, parent, address and
        /// all user state go back to null, 0, false or DateTime.MinValue together.
        /// </summary>
        public void Clear()
        {
            ParentId                    = null;
            Address                     = null;
            Id                          = null;
            SequenceNumber              = 0;
            JsonData                    = null;
            SeenCount                   = 0;
            AudioSeenCount              = 0;
            Bookmarked                  = false;
            BookmarkLabel               = null;
            UserNotes                   = null;
            Hidden                      = false;
            Timestamp                   = DateTime.MinValue;
        }

        #endregion

        #region DataMember stub properties

        [DataMember]
        public string ParentId {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [DataMember]
        public string Address {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// The primary key is kept with the other identifying fields. Clear sets it to null, so a
        /// cleared instance has no key until one is assigned.
        /// </summary>
        [DataMember]
        [PrimaryKey]
        public string Id {
            get { return _id; }
            set {_id = value; }
        }

        [DataMember]
        public int SequenceNumber
        {
            get { return _sequenceNumber; }
            set { _sequenceNumber = value; }
        }


        /// <summary>
        /// JsonData is an opaque string here; nothing in this class reads or parses it.
        /// </summary>
        [DataMember]
        public string JsonData {
            get { return _jsonData; }
            set { _jsonData = value; }
        }

        #endregion

    }
}
