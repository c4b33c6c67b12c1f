// Stand-in for Microsoft.AppCenter Analytics and Crashes (not served here): events and errors are recorded
// in memory and written to the debug output; nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> Events { get; } = new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events)
                Events.Add((name, properties));
            System.Diagnostics.Debug.WriteLine("Analytics: " + name);
        }

        public static void Track(string name, IDictionary<string, string> properties) => TrackEvent(name, properties);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params object[] attachments)
        {
            lock (Errors)
                Errors.Add(exception);
            System.Diagnostics.Debug.WriteLine("Crashes: " + exception);
        }
    }
}
