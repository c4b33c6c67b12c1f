namespace CourseEngine.Core.Interfaces
{
    /// <summary>
    /// Interface that is used to determine/request permissions
    /// </summary>
    public interface IPermissionsChecker
    {
        /// <summary>
        /// Method to determine if the calendar app has permission to use the calendar
        /// </summary>
        /// <returns>true if enabled</returns>
        bool IsCalendarEnabled();

        /// <summary>
        /// Method to determine if the calendar app has permission to use the contacts
        /// </summary>
        bool IsContactsEnabled();

        /// <summary>
        /// Method to determine if the calendar app has permission to use the location app
        /// </summary>
        bool IsLocationEnabled();

        /// <summary>
        /// Method to determine if the calendar app has permission to use the camera
        /// </summary>
        bool IsCameraEnabled();

        /// <summary>
        /// Method to determine if the calendar app has permission to use storage
        /// </summary>
        bool IsStorageEnabled();
    }
}
