/*
 * TinyMessenger message that carries nothing but the sender object that published it.
 */
using TinyMessenger;

namespace CourseEngine.Core.Messages
{
    public class ProgressResetMessage : ITinyMessage
    {
        private object _sender;

        public object Sender
        {
            get => _sender;
            set => _sender = value;
        }
    }
}
