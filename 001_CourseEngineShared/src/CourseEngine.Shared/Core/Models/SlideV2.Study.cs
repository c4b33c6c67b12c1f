using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The names the slide viewer gives a slide's name, place, unit and favourite
    /// </summary>
    public partial class SlideV2
    {
        /// <summary>
        /// The name links use for the slide: its id
        /// </summary>
        [Ignore, JsonIgnore]
        public string SlideName => Id;

        /// <summary>
        /// The slide's place in its unit (from 0)
        /// </summary>
        [Ignore, JsonIgnore]
        public int SlideSort => SequenceNumber - 1;

        [Ignore, JsonIgnore]
        public string UnitId => ParentId;

        [Ignore, JsonIgnore]
        public int UnitSort => ParentIndex;

        [Ignore, JsonIgnore]
        public int CourseId => GrandParentIndex;

        /// <summary>
        /// "1" for a demonstration slide (the content has none)
        /// </summary>
        [Ignore, JsonIgnore]
        public string Demo { get; set; }

        [Ignore, JsonIgnore]
        public bool IsFavorite => Bookmarked;

        [Ignore, JsonIgnore]
        public bool Viewed { get; set; }
    }
}
