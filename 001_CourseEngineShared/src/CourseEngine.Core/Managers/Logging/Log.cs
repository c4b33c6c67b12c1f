/*
 * Writes log lines to the debug output only. When data is given, it is appended after the message
 * as JSON. Debug and Message both go through the one shared Current instance.
 */
namespace CourseEngine.Core.Managers.Logging
{
    /// <summary>
    /// Writes the app's log entries to the debug output.
    /// </summary>
    public class Log
    {
        public static Log Current { get; } = new Log();

        public void Information(string message, object data = null)
        {
            var entry = data == null ? message : $"{message} {Newtonsoft.Json.JsonConvert.SerializeObject(data)}";
            System.Diagnostics.Debug.WriteLine(entry);
        }

        public static void Debug(string message) => Current.Information(message);

        public static void Message(string message) => Current.Information(message);
    }
}
