using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Type that defines running state of applet
    /// </summary>
    [DataContract]
    public enum AppletStateType
    {
        /// <summary>
        /// Serialized by member name, so renaming a member changes the data contract.
        /// </summary>
        [EnumMember]
        Running = 0,

        [EnumMember]
        Stopped = 1
    }
}
