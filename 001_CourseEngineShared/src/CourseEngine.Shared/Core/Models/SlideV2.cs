using Newtonsoft.Json;
using System.Runtime.Serialization;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("Slides")]
    public class SlideV2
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

        [PrimaryKey]
        [DataMember]
        public string Id
        {
            set { if (_id != value) _id = value; }
        }

        [DataMember]
        public string ParentId
        {
            set { if (_parentId != value) _parentId = value; }
        }

        [DataMember]
        public string Address
        {
            set { if (_address != value) _address = value; }
        }

        [DataMember]
        public int SequenceNumber
        {
            set { if (_sequenceNumber != value) _sequenceNumber = value; }
        }

        [DataMember]
        public string ReferenceID
        {
            set { if (_refId != value) _refId = value; }
        }

        [DataMember]
        public string Html
        {
            set { if (_html != value) _html = value; }
        }

        [JsonIgnore]
        [Ignore]
        public string Text { get => _text; }

        [DataMember]
        public string Notes
        {
            set { if (_notes != value) _notes = value; }
        }

        [JsonIgnore]
        [Ignore]
        public string NotesHtml { get; }

        [DataMember]
        public int ImageHeight
        {
            set { if (_imageHeight != value) _imageHeight = value; }
        }

        [DataMember]
        public string ImageUrl
        {
            set { if (_imageUrl != value) _imageUrl = value; }
        }

        [DataMember]
        public string AudioUrl
        {
            set { if (_audioUrl != value) _audioUrl = value; }
        }

        [DataMember]
        public string VideoUrl
        {
            set { if (_videoUrl != value) _videoUrl = value; }
        }

        [DataMember]
        public string LinkName
        {
            set { if (_linkName != value) _linkName = value; }
        }

        [DataMember]
        public string JsonData
        {
            set { if (_jsonData != value) _jsonData = value; }
        }

        [DataMember]
        public string GrandParentName
        {
            set { if (_grandParentName != value) _grandParentName = value; }
        }

        [DataMember]
        public int GrandParentIndex
        {
            set { if (_grandParentIndex != value) _grandParentIndex = value; }
        }

        [DataMember]
        public string ParentName
        {
            set { if (_parentName != value) _parentName = value; }
        }

        [DataMember]
        public int ParentIndex
        {
            set { if (_parentIndex != value) _parentIndex = value; }
        }

        [Ignore]
        public SlideStatusV2 Status
        {
            set { if (_status != value) _status = value; }
        }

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
