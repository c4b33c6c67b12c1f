using System;
using System.Text;
using SQLite;
using Newtonsoft.Json;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// What the narrated references (AudioReferenceVC) read of a reference: its chapter (lesson), subchapter (unit)
    /// and index (0-based), its page as base64 and the path of its narration.
    /// </summary>
    public partial class ReferenceV2
    {
        /// <summary>
        /// Turns 1-based sequence numbers into 0-based ones: 3 gives 2. A missing Entry or parent
        /// gives 0.
        /// </summary>
        [Ignore, JsonIgnore]
        public int Chapter => (Entry?.Parent?.SequenceNumber ?? 1) - 1;

        [Ignore, JsonIgnore]
        public int Subchapter => (Entry?.SequenceNumber ?? 1) - 1;

        [Ignore, JsonIgnore]
        public int Index => SequenceNumber - 1;

        /// <summary>
        /// The page as UTF-8 bytes in base64, so "ab" gives "YWI=". It is null when the html is
        /// null or empty.
        /// </summary>
        [Ignore, JsonIgnore]
        public string Data => string.IsNullOrEmpty(_html) ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(_html));

        [Ignore, JsonIgnore]
        public string SongPath => Address ?? "";
    }
}
