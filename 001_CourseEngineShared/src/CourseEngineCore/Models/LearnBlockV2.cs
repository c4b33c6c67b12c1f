using Microsoft.AppCenter.Crashes;
using SQLite;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("LearnBlocks")]
    public class LearnBlockV2
    {
        [DataMember]
        [PrimaryKey]
        public string Id { get; set; }

        [DataMember]
        public string ParentId { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public int SequenceNumber { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Importance { get; set; }

        [DataMember]
        public string Profiles { get; set; }

        [DataMember]
        public string Links { get; set; }

        [JsonIgnore]
        [Ignore]
        public BlockStudyConfig StudyConfig { get; set; }
            
            
        
        [JsonIgnore]
        [Ignore]
        public TestHistory History { get; set; }

        [JsonIgnore]
        [Ignore]
        public BlockTestConfig TestConfig { get; set; }

        [DataMember]
        public string StudyConfigJson { get; set; }

        [DataMember]
        public string TestConfigJson { get; set; }

        [DataMember]
        public string JsonData { get; set; }

        [DataMember]
        public int SlideCount { get; set; }

        [DataMember]
        public int ReferenceSlideCount { get; set; }

        [DataMember]
        public int QuestionCount { get; set; }

        [Ignore]
        public BlockStudyStatusV2 StudyStatus { get; set; }

        [Ignore]
        public BlockReferenceStatusV2 ReferenceStatus { get; set; }

        [Ignore]
        public BlockTestStatusV2 TestStatus { get; set;  }
    }
}
