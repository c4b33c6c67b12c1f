// Stand-in for Xamarin.Essentials (not served here): Preferences kept in a JSON file under the app's data
// folder, MainThread running the action at once, Launcher recording what it was asked to open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object locker = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Preferences", "essentials.json");

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (locker)
                return Load().TryGetValue(key, out var value) ? parse(value) : defaultValue;
        }

        static void Write(string key, string value)
        {
            lock (locker)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, v => v);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, int.Parse);
        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
        public static void Set(string key, int value) => Write(key, value.ToString());
    }

    public static class MainThread
    {
        /// <summary>
        /// Runs on the calling thread and blocks it; Xamarin.Essentials posts the action to the
        /// main thread when called from another thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public static class Launcher
    {
        public static List<string> Opened { get; } = new List<string>();

        /// <summary>
        /// Reports true for any uri, whereas Essentials returns false when no app can open it.
        /// </summary>
        public static Task<bool> TryOpenAsync(string uri)
        {
            Opened.Add(uri);
            return Task.FromResult(true);
        }

        public static Task<bool> TryOpenAsync(Uri uri) => TryOpenAsync(uri.ToString());
    }
}
