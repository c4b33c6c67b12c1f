using System.Collections.Generic;
using System.Linq;
using SQLite;
using Newtonsoft.Json;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// What the narrated slides (AudioSlideVC) read of a slide: its chapter (lesson), section (unit), its
    /// place in its unit, its page and whether its narration was heard.
    /// </summary>
    public partial class SlideV2
    {
        string _chapter;
        string _section;
        string _name1;
        bool? _isComplete;

        /// <summary>
        /// Html goes through its setter so that Text is rebuilt. Status and Entry are the same
        /// instances as in the source, so a bookmark or note change shows in both copies. The media
        /// URLs, LinkName, JsonData, ImageHeight and the narration overrides are not copied and
        /// keep their defaults.
        /// </summary>
        public SlideV2(SlideV2 slide) : this()
        {
            _id = slide._id;
            _parentId = slide._parentId;
            _address = slide._address;
            _sequenceNumber = slide._sequenceNumber;
            _refId = slide._refId;
            Html = slide._html;
            _notes = slide._notes;
            _grandParentName = slide._grandParentName;
            _grandParentIndex = slide._grandParentIndex;
            _parentName = slide._parentName;
            _parentIndex = slide._parentIndex;
            _status = slide._status;
            Entry = slide.Entry;
        }

        [Ignore, JsonIgnore]
        public string Chapter { get => _chapter ?? _grandParentName; set => _chapter = value; }

        [Ignore, JsonIgnore]
        public string Section { get => _section ?? _parentName; set => _section = value; }

        /// <summary>"n of N": the slide's place in its unit</summary>
        [Ignore, JsonIgnore]
        public string Name1
        {
            // The position comes from the list order in Entry.Slides, not from SequenceNumber. For
            // example, the third of five slides gives "3 of 5", and a slide missing from the list
            // gives "0 of 5".
            get => _name1 ?? (Entry == null ? "" : $"{Entry.Slides.IndexOf(this) + 1} of {Entry.Slides.Count}");
            set => _name1 = value;
        }

        [Ignore, JsonIgnore]
        public string Name2 { get; set; }

        [Ignore, JsonIgnore]
        public string Name3 { get; set; }

        [Ignore, JsonIgnore]
        public string note1 { get; set; }

        [Ignore, JsonIgnore]
        public string note2 { get; set; }

        [Ignore, JsonIgnore]
        public string note3 { get; set; }

        /// <summary>The page shown: the slide's HTML</summary>
        [Ignore, JsonIgnore]
        public string Content { get => _html; set => Html = value; }

        /// <summary>The slide's narration was heard (no longer unseen for audio in its unit)</summary>
        [Ignore, JsonIgnore]
        public bool IsComplete
        {
            // Once set, the stored value always wins. Otherwise this is false when there is no
            // Entry or no StudyStatus, and true when the slide's id is absent from the unseen
            // audio ids.
            get => _isComplete ?? (Entry?.StudyStatus != null && !Entry.StudyStatus.UnseenAudioSlideIds.Contains(_id));
            set => _isComplete = value;
        }

        /// <summary>The page's script that stops its narration</summary>
        [Ignore, JsonIgnore]
        public string StopString => "if (typeof stop === 'function') { stop(); }";

        [Ignore, JsonIgnore]
        public bool LeftToRight => true;

        [Ignore, JsonIgnore]
        public List<string> Comprehensions { get; } = new List<string>();

        [Ignore, JsonIgnore]
        public List<string> Spatials { get; } = new List<string>();

        [Ignore, JsonIgnore]
        public List<string> Procedurals { get; } = new List<string>();
    }
}
