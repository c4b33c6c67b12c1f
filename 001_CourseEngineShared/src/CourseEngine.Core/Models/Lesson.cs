/*
 * Maps a lesson row of the tbl_lessons table. ContentID, ID, Name, SequenceNumber and XmlData are
 * data members, so they are both stored and serialized. The RTM status, date, unit and score
 * properties have no [DataMember], so they are stored in the table but left out of data-contract
 * serialization.
 */
using SQLite;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("tbl_lessons")]
    public class Lesson
    {
        [DataMember]
        public string ContentID { get; set; }
        string _contentID;

        [DataMember]
        public string ID { get; set; }
        string _id;

        [DataMember]
        public string Name { get; set; }
        string _name;

        [DataMember]
        public int SequenceNumber { get; set; }
        int _sequenceNumber;

        [DataMember]
        public string XmlData { get; set; }
        string _xmlData;

        /// <summary>
        /// From here on the properties lack [DataMember], so they persist in SQLite only.
        /// </summary>
        public string RTMStatus { get; set; }
        string _rtmStatus;

        public double RTMLastStudiedDate { get; set; }
        double _rtmLastStudiedDate;

        public int RTMCurrentUnit { get; set; }
        int _rtmCurrentUnit;

        public int RTMLastTestScore { get; set; }
        int _rtmLastTestScore;

        public double RTMLastTestDate { get; set; }

        double _rtmLastTestDate;
    }
}
