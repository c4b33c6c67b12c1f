using System.IO;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The names the reference screens give a reference's content, ids, picture, favourite and note
    /// </summary>
    public partial class ReferenceV2
    {
        /// <summary>
        /// Content, RefID, ReferenceID and Location only read through to Html, Id and Address, and
        /// nothing here is stored.
        /// </summary>
        [Ignore, JsonIgnore]
        public string Content => Html;

        [Ignore, JsonIgnore]
        public string RefID => Id;

        [Ignore, JsonIgnore]
        public string ReferenceID => Id;

        [Ignore, JsonIgnore]
        public string Location => Address;

        /// <summary>
        /// The reference's picture
        /// </summary>
        [Ignore, JsonIgnore]
        public string Link => ImageUrl;

        /// <summary>
        /// Where the reference's page is kept as a local file (written by the reference viewer)
        /// </summary>
        [Ignore, JsonIgnore]
        public string Local { get; set; }

        /// <summary>
        /// The reference's place in its unit (from 0)
        /// </summary>
        [Ignore, JsonIgnore]
        public int CompleteIndex => SequenceNumber - 1;

        /// <summary>
        /// Where the reference comes from: the course's content
        /// </summary>
        [Ignore, JsonIgnore]
        public string Source => "landelin_content";

        /// <summary>
        /// Non-zero when the reference is a favourite
        /// </summary>
        [Ignore, JsonIgnore]
        public decimal FavoriteCourseID => Bookmarked ? 1m : 0m;

        /// <summary>
        /// Non-zero when the reference has a note
        /// </summary>
        [Ignore, JsonIgnore]
        public decimal NotesCourseID => string.IsNullOrEmpty(Note) ? 0m : 1m;
    
        /// <summary>
        /// The name of the reference's lesson
        /// </summary>
        [Ignore, JsonIgnore]
        public string localisedLessonNameV2 => Entry?.Parent?.Name;

        [Ignore, JsonIgnore]
        public string title => Name ?? "";

        /// <summary>
        /// The name of the reference's unit
        /// </summary>
        [Ignore, JsonIgnore]
        public string localisedLearnBlockV2 => Entry?.Name;

        /// <summary>
        /// Empty when the course is missing, whereas the lesson and unit names give null.
        /// </summary>
        [Ignore, JsonIgnore]
        public string localisedCourseV2 => Entry?.Parent?.Parent?.Name ?? "";

        /// <summary>
        /// Number "2.1" with Name "Intro" gives "2.1 Intro". With no Number, the leading space is
        /// trimmed, giving "Intro".
        /// </summary>
        [Ignore, JsonIgnore]
        public string highlightedTitle => ((Number ?? "") + " " + (Name ?? "")).Trim();
    }
}
