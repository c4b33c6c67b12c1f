using TinyMessenger;

namespace CourseEngine.Core.Messages
{
    public class RefreshContentMessage : ITinyMessage
    {
        private object _sender;

        public object Sender
        {
            set => _sender = value;
        }
    }
}
