/*
 * Holds one news entry for DataContract serialization: id, title, link, creation date and a read
 * flag.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public class NewsItem
    {
        [DataMember]
        public string Id { get; set; }
        string _id;

        [DataMember]
        public string Title { get; set; }
        string _title;

        [DataMember]
        public string Url { get; set; }
        string _url;

        /// <summary>
        /// CreateDate is stored as a string, so this model does no date parsing or format check.
        /// </summary>
        [DataMember]
        public string CreateDate { get; set; }

        [DataMember]
        public bool IsRead { get; set; }
        bool _isRead;
    }
}
