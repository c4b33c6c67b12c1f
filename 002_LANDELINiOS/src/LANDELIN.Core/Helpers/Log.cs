namespace LANDELIN.Core.Helpers {
    /// <summary>
    /// The study screens' activity log (debug output)
    /// </summary>
    public class Log {
        public static Log Instance { get; } = new Log ();

        /// <summary>
        /// Everything is written at debug level.
        /// </summary>
        public void Write (string message) => CourseEngine.Core.Managers.Logging.Log.Debug (message);
    }
}

namespace LANDELIN.iOS.Controls {
}
