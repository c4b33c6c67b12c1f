/*
 * Records progress on one question both as a data-contract object and as a row of the SQLite table
 * QuestionStatus, keyed by the string Id. The stored counters (correct, incorrect, consecutive
 * correct, flash and audio views) feed properties marked [Ignore]. Those properties have no column
 * and are computed on every read: Unseen, Mastered, FlashSeen, AudioSeen, HasNotes and the notes
 * HTML. Clear zeroes the attempt counters, so Unseen turns true and Mastered false while the other
 * stored state stays.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;
using CourseEngine.Core.Models;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("QuestionStatus")]
    public class QuestionStatusV2
    {
        private string _id;
        private string _parentId;
        private string _address;
        private int _sequenceNumber;
        private string _jsonData;
        private int _correctCount;
        private int _incorrectCount;
        private int _consecutiveCorrect;
        private int _lastAttemptIncorrect;
        private int _lastUserChoice;
        private int _pendingUserChoice;
        private int _pendingCorrectChoice;
        private bool _bookmarked;
        private string _bookmarkLabel;
        private string _userNotes;
        private bool _hidden = false;
        private int _flashSeenCounter;
        private int _audioSeenCount;
        private DateTime _timestamp;

        /// <summary>
        /// Id is the SQLite primary key, so it must be unique within the table. It has no
        /// initializer and stays null until set.
        /// </summary>
        [DataMember]
        [PrimaryKey] 
        public string Id { get => _id; set => _id = value; }
        [DataMember]
        public string ParentId { get => _parentId; set => _parentId = value; }
        [DataMember]
        public string Address { get => _address; set => _address = value; }
        [DataMember]
        public int SequenceNumber { get => _sequenceNumber; set => _sequenceNumber = value; }
        [DataMember]
        public string JsonData { get => _jsonData; set => _jsonData = value; }
        [DataMember]
        public int CorrectCount { 
            get { 
                return _correctCount; 
            } 
            set
            {
                _correctCount = value;
            }
        }
        [DataMember]
        public int ConsecutiveCorrect
        {
            get { return _consecutiveCorrect; }
            set { _consecutiveCorrect = value; }
        }
        [DataMember]
        public int IncorrectCount
        {
            get { return _incorrectCount; }
            set { _incorrectCount = value; }
        }
        [DataMember]
        public int LastAttemptIncorrect { get => _lastAttemptIncorrect; set => _lastAttemptIncorrect = value; }
        [DataMember]
        public int LastUserChoice { get => _lastUserChoice; set => _lastUserChoice = value; }
        /// <summary>
        /// These two carry both [DataMember] and [Ignore]: they travel with the data contract but
        /// have no SQLite column, so a row reloaded from the table holds zero for both.
        /// </summary>
        [DataMember, Ignore]
        public int PendingUserChoice { get => _pendingUserChoice; set => _pendingUserChoice = value; }
        [DataMember, Ignore]
        public int PendingCorrectChoice { get => _pendingCorrectChoice; set => _pendingCorrectChoice = value; }
        [DataMember]
        public bool Bookmarked { get => _bookmarked; set => _bookmarked = value; }
        [DataMember]
        public string BookmarkLabel { get => _bookmarkLabel; set => _bookmarkLabel = value; }
        [Ignore]
        public bool HasNotes
        {
            get
            {
                return !string.IsNullOrEmpty(_userNotes);
            }
        }

        [Ignore]
        public int Competency
        {
            get
            {
                return (int)Constants.Competency.NotStudied;
            }
        }

        [DataMember]
        public string UserNotes { get => _userNotes; set => _userNotes = value; }
        [Ignore]
        public string UserNotesHtml
        {
            get
            {
                // Starts from the NOTES_HTML_STYLE resource text and appends the notes followed by
                // a newline. With no notes it returns null rather than an empty string, so callers
                // must check for null.
                if (!string.IsNullOrEmpty(_userNotes))
                {
                    var html = new StringBuilder(Constants.ResourceManager.GetString("NOTES_HTML_STYLE"));
                    html.AppendLine(_userNotes);
                    return html.ToString();
                }

                return null;
            }
        }

        [Ignore]
        public bool FlashSeen
        {
            get
            {
                // Any positive count counts as seen, and zero or a negative count as not seen;
                // AudioSeen below follows the same rule.
                if (_flashSeenCounter > 0) 
                    return true;
                return false;
            }
        }

        [DataMember]
        public int FlashSeenCount { get => _flashSeenCounter; set => _flashSeenCounter = value; }

        [Ignore]
        public bool AudioSeen
        {
            get
            {
                if (_audioSeenCount > 0) 
                    return true;
                return false;
            }
        }

        [DataMember]
        public int AudioSeenCount { get => _audioSeenCount; set => _audioSeenCount = value; }
        [DataMember]
        public bool Hidden { get => _hidden; set => _hidden = value; }

        [Ignore]
        public bool Unseen
        {
            get
            {
                // Only the correct and incorrect counters are consulted, so a question whose flash
                // or audio count is above zero can still be Unseen.
                if ((CorrectCount == 0) && (IncorrectCount == 0))
                    return true;
                return false;
            }
        }

        [Ignore]
        public bool Mastered
        {
            get
            {
                // Mastered requires at least three correct in a row: ConsecutiveCorrect 2 gives
                // false, 3 or more gives true, whatever CorrectCount holds.
                if (this.ConsecutiveCorrect >= 3)
                    return true;
                return false;
            }
        }

        [DataMember]
        public DateTime Timestamp { get => _timestamp; set => _timestamp = value; }
        #region Methods

        /// <summary>
        /// Only the four attempt counters are reset. Bookmarks, notes, LastUserChoice, the pending
        /// choices, the seen counts, Hidden and Timestamp keep their values.
        /// </summary>
        public void Clear()
        {
            _correctCount = 0;
            _incorrectCount = 0;
            _consecutiveCorrect = 0;
            _lastAttemptIncorrect = 0;
        }

        #endregion
    }
}
