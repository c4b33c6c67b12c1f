using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The audio list's names for a block: its lesson (itself for a lesson, the parent for a unit), its id and its
    /// shown name.
    /// </summary>
    public partial class LearnBlockV2
    {
        /// <summary>
        /// Walks up until the block's parent has no parent, so a top-level block or its direct
        /// child answers itself.
        /// </summary>
        [Ignore, JsonIgnore]
        public LearnBlockV2 Lesson => Parent?.Parent == null ? this : Parent.Lesson;

        [Ignore, JsonIgnore]
        public string GUID => Id;

        [Ignore, JsonIgnore]
        public string DisplayText => Name;
    }
}
