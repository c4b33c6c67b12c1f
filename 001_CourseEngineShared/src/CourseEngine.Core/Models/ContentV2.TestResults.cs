using System;
using System.Linq;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The test list's view of a course or a custom test's content: its header, and its lessons' scores, dates and counts
    /// </summary>
    public partial class ContentV2
    {
        /// <summary>
        /// Every read builds a new header. Setting its Title writes through to this content's Name.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public ContentHeader Header => new ContentHeader(this);

        [JsonIgnore]
        [Ignore]
        public string Package => CourseId;

        [JsonIgnore]
        [Ignore]
        public ContentStatus Status => ContentStatus.Processed;

        /// <summary>
        /// This is the mean of the lessons' Percent: lessons at 0.5 and 1.0 give 0.75. With no
        /// lessons, DefaultIfEmpty yields 0 instead of letting Average throw.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public double Percent => Blocks.Select(b => b.Percent).DefaultIfEmpty(0).Average();

        /// <summary>
        /// With no lessons the result is default(DateTime), which is DateTime.MinValue.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public DateTime AccessDate => Blocks.Select(b => b.AccessDate).DefaultIfEmpty().Max();

        /// <summary>
        /// Sums over no lessons give 0.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int Seen => Blocks.Sum(b => b.Seen);

        [JsonIgnore]
        [Ignore]
        public int Incorrect => Blocks.Sum(b => b.Incorrect);
    }

    /// <summary>
    /// A content's title as the test list shows and renames it
    /// </summary>
    public class ContentHeader
    {
        readonly ContentV2 _content;
        readonly CustomTest _test;
        public ContentHeader(ContentV2 content) { _content = content; }
        /// <summary>
        /// The header wraps a new ContentV2 that carries the test's name. Setting Title renames
        /// both that content and the test.
        /// </summary>
        public ContentHeader(CustomTest test) : this(new ContentV2 { Name = test.Name }) { _test = test; }
        public string Title { get => _content.Name; set { _content.Name = value; if (_test != null) _test.Name = value; } }
    }
}
