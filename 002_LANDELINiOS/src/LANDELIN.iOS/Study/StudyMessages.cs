using CourseEngine.Core.Messages;

namespace LANDELIN.iOS {
    public static class StudyMessageExtensions {
        extension (RefreshContentMessage message) {
            /// <summary>
            /// The content (profile) the message asks to refresh: its sender's name
            /// </summary>
            public string Content => message.Sender?.ToString ();
        }
    }
}
