using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The flashcard screen's view of a reference: a page of html shown as a document
    /// </summary>
    public partial class ReferenceV2
    {
        /// <summary>
        /// Every reference is an html document here; ONLINE and VIDEO never come from this view.
        /// </summary>
        [Ignore, JsonIgnore]
        public LinkType linkType => LinkType.DOCUMENT;

        [Ignore, JsonIgnore]
        public string document => Html;

        [Ignore, JsonIgnore]
        public string pageType => "html";
    }

    public enum LinkType
    {
        DOCUMENT,
        ONLINE,
        VIDEO
    }
}
