using System.Net;
using System.Text.RegularExpressions;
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
    
        [Ignore, JsonIgnore]
        public string id => Id;

        [Ignore, JsonIgnore]
        public int sortOrder => SequenceNumber;

        [Ignore, JsonIgnore]
        public string localisedLessonNameV2 => GrandParentName;

        /// <summary>
        /// A null ParentName becomes "", while localisedLessonNameV2 passes a null GrandParentName
        /// through unchanged.
        /// </summary>
        [Ignore, JsonIgnore]
        public string localisedLearnBlockNameV2 => ParentName ?? "";

        /// <summary>
        /// The slide's title: the text of its first heading
        /// </summary>
        [Ignore, JsonIgnore]
        public string titleText
        {
            get
            {
                // The pattern takes the first heading of any level. The match is lazy, and
                // Singleline lets a heading span lines. Opening and closing levels need not match.
                var heading = Regex.Match(_html ?? "", "<h[1-6][^>]*>(.*?)</h[1-6]>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Inner tags are removed before entities are decoded, so a decoded "&lt;b&gt;"
                // stays as text. For example, "<h2>Fire &amp; <b>Ice</b></h2>" gives "Fire & Ice".
                return heading.Success ? WebUtility.HtmlDecode(Regex.Replace(heading.Groups[1].Value, "<[^>]*>", "")).Trim() : "";
            }
        }

        private string _displayedText;

        /// <summary>
        /// What a list shows for the slide: its title (else its text), unless set
        /// </summary>
        [Ignore, JsonIgnore]
        public string displayedText
        {
            // An empty title falls back to the slide's plain text. A value that was set, even "",
            // always wins.
            get => _displayedText ?? (titleText.Length > 0 ? titleText : Text);
            set => _displayedText = value;
        }

        /// <summary>
        /// The kind of slide: a slide of the course's units
        /// </summary>
        [Ignore, JsonIgnore]
        public string typeString => "MainSlide";

        /// <summary>
        /// Setting this changes Id, which is the Slides table key, so the slide is stored as a
        /// different row.
        /// </summary>
        [Ignore, JsonIgnore]
        public string slideReferenceId { get => Id; set => Id = value; }
    }
}
