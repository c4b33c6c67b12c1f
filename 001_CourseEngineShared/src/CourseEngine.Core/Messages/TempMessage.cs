/*
 * A TinyMessenger message that carries a sender and a string value.
 */
using TinyMessenger;

namespace CourseEngine.Core.Messages
{
    public class TempMessage : ITinyMessage
    {
        public object Sender { get; set; }

        public string Value { get; set; }
    }
}
