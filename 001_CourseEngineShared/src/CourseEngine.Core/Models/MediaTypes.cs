using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Enum defining type of media type (text, image, video, etc)
    /// </summary>
    [DataContract]
    public enum MediaTypes
    {
        [EnumMember]
        TextOnly = 0,

        [EnumMember]
        TextAndImage = 1,

        /// <summary>
        /// Serialized as TextAndAudio rather than the member name, so renaming the member keeps the
        /// serialized value.
        /// </summary>
        [EnumMember(Value = "TextAndAudio")]
        TextandAudio = 2,

        [EnumMember]
        TextAndImageAndAudio = 3,

        [EnumMember]
        VideoAndText = 4
    }
}
