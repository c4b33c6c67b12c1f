using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Where a block stands in the course's table of contents
    /// </summary>
    [DataContract]
    public class BlockSummary
    {
        /// <summary>
        /// This is 0 whenever the serialized data does not carry a level.
        /// </summary>
        [DataMember]
        public int TocLevel { get; set; }
    }

    /// <summary>
    /// The audiences a course or block is meant for
    /// </summary>
    [DataContract]
    public class Audience
    {
        /// <summary>
        /// Both lists stay null unless the data supplies them, so callers must check before
        /// enumerating.
        /// </summary>
        [DataMember]
        public List<string> IncludedAudiences { get; set; }

        [DataMember]
        public List<string> ExcludedAudiences { get; set; }
    }

    /// <summary>
    /// Rules of a course
    /// </summary>
    [DataContract]
    public class ContentRules
    {
        [DataMember]
        public bool ShowStudyProgress { get; set; }
    }
}
