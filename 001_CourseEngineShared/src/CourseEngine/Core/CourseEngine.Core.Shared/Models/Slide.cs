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

        private string _searchLabel;
        private string _bookmarkLabel;
        private bool _seen;

        #endregion

        #region Public. properties

        [DataMember]
        public SlideTypes SlideType
        {
            set { _slideType = value; }
        }

        [DataMember]
        public string ContentID
        {
            set { _contentID = value; }
        }

        [DataMember]
        [Column("AudioURL")]
        public string AudioUrl
        {
            set { _audioUrl = value; }
        }

        [DataMember]
        public string ID
        {
            set { _id = value; }
        }

        [DataMember]
        [Column("ImageURL")]
        public string ImageUrl
        {
            set { _imageUrl = value; }
        }

        [DataMember]
        public int ImageHeight
        {
            set { _imageHeight = value; }
        }

        [DataMember]
        public int SequenceNumber
        {
            set { _sequenceNumber = value; }
        }

        [DataMember]
        public string HTML
        {
            set { _html = value; }
        }

        [DataMember]
        public string Text
        {
            set { _text = value; }
        }

        [DataMember]
        public string UnitID
        {
            set { _unitID = value; }
        }

        [DataMember]
        [Column("VideoURL")]
        public string VideoUrl
        {
            set { _videoUrl = value; }
        }

        [DataMember]
        public string LessonID
        {
            set { _lessonID = value; }
        }

        [DataMember]
        public string XmlData
        {
            set { _xmlData = value; }
        }

        [DataMember]
        public string LessonName
        {
            set { _lessonName = value; }
        }

        [DataMember]
        public int LessonSequenceNumber
        {
            set { _lessonSequenceNumber = value; }
        }

        [DataMember]
        public string UnitName
        {
            set { _unitName = value; }
        }

        [DataMember]
        public int UnitSequenceNumber
        {
            set { _unitSequenceNumber = value; }
        }

        [DataMember]
        [Column("RTMFlagged")]
        public string Bookmarked
        {
            set { _bookmarked = value; }
        }

        [DataMember]
        public string Notes
        {
            set { _notes = value; }
        }

        [DataMember]
        public bool Seen
        {
            set { _seen = value; }
        }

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
