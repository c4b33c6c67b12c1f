/*
 * Maps one row of the tbl_slides table: a slide's type, its content, unit and lesson ids, its body
 * as both HTML and Text, media links, raw XmlData, and the names and sequence numbers of its
 * lesson and unit. Every public property is a plain pass-through to a private field, with no
 * derived values. Column attributes rename AudioUrl, ImageUrl, VideoUrl and Bookmarked to the
 * stored column names. SearchLabel and BookmarkLabel are write-only and marked Ignore.
 */
using System.Runtime.Serialization;
using CourseEngine.Core.Extensions;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("tbl_slides")]
    public class Slide
    {
        #region Private properties

        private SlideTypes _slideType;

        private string _contentID;

        private string _unitID;

        private string _id;

        private int _sequenceNumber;

        private string _html;

        /// <summary>
        /// Text is its own stored field and is not computed from _html, so the two can differ
        /// unless both are set together.
        /// </summary>
        private string _text;

        private int _imageHeight;

        private string _imageUrl;

        private string _audioUrl;

        private string _videoUrl;

        private string _lessonID;

        private string _xmlData;

        private string _lessonName;

        private int _lessonSequenceNumber;

        private string _unitName;

        private int _unitSequenceNumber;

        // following fields not currently used, but should be preserved.
        private string _bookmarked;

        private string _notes;

        #endregion

        #region Private properties (non-serialized)

        /// <summary>
        /// Seen is a DataMember with no Ignore, so even though it sits in this region, SQLite maps
        /// it as a column and serializers write it.
        /// </summary>
        private string _searchLabel;
        private string _bookmarkLabel;
        private bool _seen;

        #endregion

        #region Public. properties

        [DataMember]
        public SlideTypes SlideType
        {
            get { return _slideType; }
            set { _slideType = value; }
        }

        [DataMember]
        public string ContentID
        {
            get { return _contentID; }
            set { _contentID = value; }
        }

        /// <summary>
        /// Column overrides the name SQLite uses; without it the column would be named AudioUrl.
        /// </summary>
        [DataMember]
        [Column("AudioURL")]
        public string AudioUrl
        {
            get { return _audioUrl; }
            set { _audioUrl = value; }
        }

        [DataMember]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        [Column("ImageURL")]
        public string ImageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        [DataMember]
        public int ImageHeight
        {
            get { return _imageHeight; }
            set { _imageHeight = value; }
        }

        [DataMember]
        public int SequenceNumber
        {
            get { return _sequenceNumber; }
            set { _sequenceNumber = value; }
        }

        [DataMember]
        public string HTML
        {
            get { return _html; }
            set { _html = value; }
        }

        [DataMember]
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        [DataMember]
        public string UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }

        [DataMember]
        [Column("VideoURL")]
        public string VideoUrl
        {
            get { return _videoUrl; }
            set { _videoUrl = value; }
        }

        [DataMember]
        public string LessonID
        {
            get { return _lessonID; }
            set { _lessonID = value; }
        }

        /// <summary>
        /// XmlData is held as an unparsed string.
        /// </summary>
        [DataMember]
        public string XmlData
        {
            get { return _xmlData; }
            set { _xmlData = value; }
        }

        [DataMember]
        public string LessonName
        {
            get { return _lessonName; }
            set { _lessonName = value; }
        }

        /// <summary>
        /// LessonSequenceNumber and UnitSequenceNumber are stored as plain ints beside LessonName
        /// and UnitName; nothing here checks them against LessonID or UnitID.
        /// </summary>
        [DataMember]
        public int LessonSequenceNumber
        {
            get { return _lessonSequenceNumber; }
            set { _lessonSequenceNumber = value; }
        }

        [DataMember]
        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; }
        }

        [DataMember]
        public int UnitSequenceNumber
        {
            get { return _unitSequenceNumber; }
            set { _unitSequenceNumber = value; }
        }

        /// <summary>
        /// Bookmarked is a string stored in the RTMFlagged column, not a bool, and its format is
        /// not interpreted here.
        /// </summary>
        [DataMember]
        [Column("RTMFlagged")]
        public string Bookmarked
        {
            get { return _bookmarked; }
            set { _bookmarked = value; }
        }

        [DataMember]
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        [DataMember]
        public bool Seen
        {
            get { return _seen; }
            set { _seen = value; }
        }

        /// <summary>
        /// This property is setter-only and marked Ignore, so the value is kept in _searchLabel but
        /// is neither stored nor readable through this class.
        /// </summary>
        [Ignore]
        public string SearchLabel
        {
            set { _searchLabel = value; }
        }

        [Ignore]
        public string BookmarkLabel
        {
            set { _bookmarkLabel = value; }
        }

        #endregion
    }
}
