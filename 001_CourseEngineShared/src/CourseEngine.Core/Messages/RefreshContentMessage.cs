using TinyMessenger;

namespace CourseEngine.Core.Messages
{
    /// <summary>
    /// Subscribers read Content to decide what to reload. CompletedPackageId always returns null,
    /// so a handler cannot use it to pick a package.
    /// </summary>
    public class RefreshContentMessage : ITinyMessage
    {
        private object _sender;

        public object Sender
        {
            get => _sender;
            set => _sender = value;
        }

        /// <summary>
        /// What is to be refreshed (a content profile, or "voiceover" for the audio list's coach popup)
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The package whose download completed: content comes whole in the bundle here, so none
        /// </summary>
        public string CompletedPackageId => null;
    }
}
