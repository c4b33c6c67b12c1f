using System.Collections.Generic;

namespace CourseEngine.Core.Managers.Logging
{
    /// <summary>
    /// Keeps the app's log entries and writes them to the debug output.
    /// </summary>
    public class Log
    {
        public static Log Current { get; } = new Log();

        public List<string> Entries { get; } = new List<string>();

        public void Information(string message, object data = null)
        {
            var entry = data == null ? message : $"{message} {Newtonsoft.Json.JsonConvert.SerializeObject(data)}";
            lock (Entries)
                Entries.Add(entry);
            System.Diagnostics.Debug.WriteLine(entry);
        }

        public static void Debug(string message) => Current.Information(message);

        public static void Message(string message) => Current.Information(message);
    }
}
