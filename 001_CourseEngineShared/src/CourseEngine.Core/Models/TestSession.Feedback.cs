using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    public partial class TestSession
    {
        /// <summary>
        /// Show whether each answer was right as it is given
        /// </summary>
        [DataMember]
        public bool ShowFeedback { get; set; }
    }
}
