/*
 * Describes one piece of course content that is both a SQLite row keyed by Id and a data-contract
 * object for JSON. TestStatus, Audience and Rules carry both [DataMember] and [Ignore], so they
 * travel in serialized data but get no table column. StudyConfig, TestConfig, History and Blocks
 * are kept out of both JSON and the table and exist only in memory. The settings and payload that
 * do persist are held as plain strings in StudyConfigJson, TestConfigJson and JsonData.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public partial class ContentV2
    {
        /// <summary>
        /// Primary key of the content table, so each stored record needs its own Id.
        /// </summary>
        [DataMember]
        [PrimaryKey]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ShortName { get; set; }

        [DataMember]
        public double Version { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Author { get; set; }

        [DataMember]
        public ContentTypes ContentType { get; set; }

        [DataMember]
        public DateTime LastSynchDate { get; set; }

        [DataMember]
        public int ChangesSinceLastSynch { get; set; }

        /// <summary>
        /// Neither serialized nor stored; only the string columns below reach JSON and the
        /// database.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public BlockStudyConfig StudyConfig { get; set; }

        [JsonIgnore]
        [Ignore]
        public BlockTestConfig TestConfig { get; set; }
        
        [JsonIgnore]
        [Ignore]
        public TestHistory History { get; set; }

        [DataMember]
        public string StudyConfigJson { get; set; }

        [DataMember]
        public string TestConfigJson { get; set; }

        [DataMember]
        public string JsonData { get; set; }

        [DataMember]
        public int QuestionCount { get; set; }

        [DataMember]
        public int SlideCount { get; set; }

        [DataMember]
        public int ReferenceSlideCount { get; set; }

        /// <summary>
        /// Serialized with the content but not given a column, so it is lost when a record is read
        /// back from SQLite.
        /// </summary>
        [DataMember]
        [Ignore]
        public BlockTestStatusV2 TestStatus { get; set; }

        [DataMember]
        public string CourseId { get; set; }

        [DataMember]
        [Ignore]
        public Audience Audience { get; set; }

        /// <summary>
        /// A new instance starts with an empty ContentRules rather than null.
        /// </summary>
        [DataMember]
        [Ignore]
        public ContentRules Rules { get; set; } = new ContentRules();

        /// <summary>
        /// The course's lessons (its top blocks below the course block)
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public List<LearnBlockV2> Blocks { get; set; } = new List<LearnBlockV2>();
    }
}
