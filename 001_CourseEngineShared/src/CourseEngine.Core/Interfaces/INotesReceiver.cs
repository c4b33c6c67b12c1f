namespace CourseEngine.Core.Interfaces
{
    /// <summary>
    /// Interface that defines a conduit for notes - used by slide to get/set
    /// myNotes
    /// </summary>
    public interface INotesReceiver
    {
        /// <summary>
        /// Passes the current notes text to the receiver.
        /// </summary>
        void SetNotes(string notes);
    }
}
