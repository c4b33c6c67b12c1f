using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The name the slide lists give a question's subject
    /// </summary>
    public partial class QuestionV2
    {
        /// <summary>
        /// What the question asks: its text
        /// </summary>
        [Ignore, JsonIgnore]
        public string subject => Text ?? "";
    }
}
