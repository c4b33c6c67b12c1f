using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Enum defining content distribution (access)
    /// </summary>
    [DataContract]
    public enum ContentDistributionTypes
    {
        /// <summary>
        /// Content that can only be accessed by specific person(s) (e.g. testing only, closed book content)
        /// </summary>
        [EnumMember]
        Private = 0,

        /// <summary>
        /// Content that can be accessed/downloaded by the public (e.g open book content)
        /// </summary>
        [EnumMember]
        Public = 1
    }

    /// <summary>
    /// Enum defining type of content (level of access)
    /// </summary>
    [DataContract]
    public enum ContentTypes
    {
        /// <summary>
        /// Content that is closed book, specific persons only, testing only, etc.
        /// </summary>
        [EnumMember]
        FullContent = 0,

        /// <summary>
        /// Open book content
        /// </summary>
        [EnumMember]
        LearnOnly = 1,

        /// <summary>
        /// Reference content (typically may not be studied, or may be referenced by other content)
        /// </summary>
        [EnumMember]
        Reference = 2
    }
}
