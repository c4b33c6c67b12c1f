/*
 * Represents one reference item as a row of the References table keyed by Id, under the block
 * given by ParentId, with an HTML body, number, name, order and an optional image. Status and
 * Entry are attached at runtime and marked Ignore. The SlideId, BlockId, Bookmarked and Note
 * aliases read through the same backing fields, so a change made through an alias shows in the
 * original property.
 */
using System.Runtime.Serialization;
using CourseEngine.Core.Extensions;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("References")]
    public partial class ReferenceV2
    {
        #region Private properties

        private string _parentId; // LearnBlockID

        private string _address;

        private string _id;
        private string _number;
        private string _name;
        private int    _sequenceNumber;
        private string _html;

        private string _imageUrl;
        private int    _imageHeight;

       #endregion

        #region Private properties (non-serialized)

        private ReferenceStatusV2 _status;

        #endregion

        
        #region Public properties
        [DataMember]
        [PrimaryKey]
        public string Id {
            get { return _id; }
            set { _id = value; }
        }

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

        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string Number {
            get { return _number; }
            set { _number = value; }
        }

        [DataMember]
        public int SequenceNumber {
            get { return _sequenceNumber; }
            set { _sequenceNumber = value; }
        }

        [DataMember]
        public string Html {
            get { return _html; }
            set { _html = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        [Ignore]
        public string Text
        {
            // Reads the field directly, so Text reflects whatever PopulateHtml or the Html setter
            // stored last.
            get { return _html.StripHtml(); }
        }

        [DataMember]
        public string ImageUrl {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        [DataMember]
        public int ImageHeight {
            get { return _imageHeight; }
            set { _imageHeight = value; }
        }

        /// <summary>
        /// This is neither a DataMember nor a column. It must be set before Bookmarked or Note is
        /// touched, since both dereference _status.
        /// </summary>
        [Ignore]
        public ReferenceStatusV2 Status {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// The block that holds the reference
        /// </summary>
        [JsonIgnore, Ignore]
        public LearnBlockV2 Entry { get; set; }

        /// <summary>
        /// Ignore and JsonIgnore keep these aliases from adding duplicate columns or JSON keys.
        /// </summary>
        [JsonIgnore, Ignore]
        public string SlideId { get => _id; set => _id = value; }

        [JsonIgnore, Ignore]
        public string BlockId { get => _parentId; set => _parentId = value; }

        /// <summary>
        /// There is no null check here: with no status attached, reading or setting this throws
        /// NullReferenceException.
        /// </summary>
        [JsonIgnore, Ignore]
        public bool Bookmarked { get => _status.Bookmarked; set => _status.Bookmarked = value; }

        [JsonIgnore, Ignore]
        public string Note { get => _status.UserNotes; set => _status.UserNotes = value; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the field straight through ParseHtml with the Address held at call time, so set
        /// Address first.
        /// </summary>
        public void PopulateHtml(string text)
        {
            _html = text.ParseHtml(Address);
        }

        #endregion
    }
}
