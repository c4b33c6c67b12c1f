using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Type of slide to display (e.g. image, audio, video, etc)
    /// </summary>
    [DataContract]
    public enum SlideTypes
    {
        /// <summary>
        /// Members are serialized by name, so renaming one changes stored or exchanged data.
        /// </summary>
        [EnumMember]
        TextOnly = 0,

        [EnumMember]
        TextAndImage = 1,

        [EnumMember]
        AudioSlide = 2,

        [EnumMember]
        VideoSlide = 3
    }
}
