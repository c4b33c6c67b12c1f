namespace CourseEngine.Core.Interfaces
{
    /// <summary>
    /// Interface that defines a method to refresh the content from server - implemented by different platform pages/views
    /// </summary>
    public interface IRefresh
    {
        /// <summary>
        /// Called when the syncfusion refresh is called - platform pages/views to implement
        /// </summary>
        void Refresh();
    }
}
