using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The course's title and its frequently asked questions (the course folder's faqs.json)
    /// </summary>
    public partial class ContentV2
    {
        /// <summary>
        /// Title reads Name. It is ignored by both JSON and SQLite, so the name is never stored
        /// twice.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string Title => Name;

        /// <summary>
        /// Faqs is neither serialized nor stored, and it starts as an empty list.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public List<Faq> Faqs { get; set; } = new List<Faq>();
    }

    /// <summary>
    /// A frequently asked question of a course and its answer
    /// </summary>
    [DataContract]
    public class Faq
    {
        [DataMember]
        public string Question { get; set; }

        [DataMember]
        public string Explanation { get; set; }
    }
}
