/*
 * Defines test level and test session state enums whose members serialize under data contracts as
 * their EnumMember strings rather than as numbers.
 */
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public enum TestLevelTypes
    {
        /// <summary>
        /// Unit is zero, so an unset TestLevelTypes field defaults to it.
        /// </summary>
        [EnumMember(Value = "Unit")]
        Unit = 0,

        [EnumMember(Value = "Lesson")]
        Lesson = 1,

        [EnumMember(Value = "Course")]
        Course = 2,

        [EnumMember(Value = "Mkts")]
        Mkts = 3,

        [EnumMember(Value = "Custom")]
        Custom = 4,

        [EnumMember(Value = "Bookmarks")]
        Bookmarks = 5,

        [EnumMember(Value = "Missed")]
        Missed = 6,

        [EnumMember(Value = "Special")]
        Special = 7
    }

    [DataContract]
    public enum TestSessionStates
    {
        /// <summary>
        /// Initial is zero, so a new session's state starts here by default.
        /// </summary>
        [EnumMember(Value = "Initial")]
        Initial = 0,

        [EnumMember(Value = "Pending")]
        Pending = 1,

        [EnumMember(Value = "Graded")]
        Graded = 2
    }
}
