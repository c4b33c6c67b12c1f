using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Different types of answers
    /// </summary>
    [DataContract]
    public enum AnswerTypes
    {
        /// <summary>
        /// Multiple choice question indicator
        /// </summary>
        [EnumMember]
        MultipleChoice = 0,

        /// <summary>
        /// True false question indicator
        /// </summary>
        [EnumMember]
        TrueFalse = 1
    }
}
