/*
 * Thin wrappers over System.IO and Json.NET. IOUtility makes folders, writes and deletes files,
 * and runs work on the thread pool. FileUtility copies a folder tree. JsonUtility turns objects
 * into indented JSON and back, and parses ISO 8601 dates.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CourseEngine.Core.Utilities
{
    public static class IOUtility
    {
        /// <summary>
        /// CreateDirectory also makes any missing parent folders, and does nothing when the folder
        /// already exists.
        /// </summary>
        public static void Mkdirp(string path) => Directory.CreateDirectory(path);

        public static bool Exists(string path) => File.Exists(path) || Directory.Exists(path);

        public static bool Create(string path, string content)
        {
            // The file's parent folder is made first, because WriteAllText needs it to exist.
            Mkdirp(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return true;
        }

        public static void Delete(string path)
        {
            // A missing file is skipped, so calling this twice raises nothing; folders are never
            // removed.
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Runs a file command in the background; T names the kind of command
        /// </summary>
        public static Task<bool> RunCommand<T>(Func<bool> command) => Task.Run(command);

        public static Task RunCommand(Action command) => Task.Run(command);

        /// <summary>
        /// Shows the newscast again: removes the file that hides it
        /// </summary>
        public static void UnhideNewscast(string settingsPath) => Delete(Path.Combine(settingsPath, "newscast.hidden"));
    }

    public static class FileUtility
    {
        public static void CopyDirectory(string source, string target, bool overwrite)
        {
            // A missing source copies nothing and creates no target folder.
            if (!Directory.Exists(source))
                return;
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                var to = Path.Combine(target, Path.GetFileName(file));
                // When overwrite is false, files already in the target are kept and only new ones
                // are copied.
                if (overwrite || !File.Exists(to))
                    File.Copy(file, to, true);
            }
            // Each subfolder is copied into a target subfolder of the same name, with the same
            // overwrite rule.
            foreach (var folder in Directory.GetDirectories(source))
                CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder)), overwrite);
        }
    }

    public static class JsonUtility
    {
        public static string JsonPath { get; set; }

        public static bool ParseDateIso8601(string text, out DateTime date)
        {
            // With RoundtripKind, a trailing Z gives a UTC value and text with no zone stays
            // Unspecified; on unreadable text the method returns false and date is
            // DateTime.MinValue.
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date);
        }

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public static string ToJson(object value) => JsonConvert.SerializeObject(value, Formatting.Indented);
    }
}

namespace CourseEngine.Core.Enums
{
    public enum DirectoryType
    {
        Content,
        Settings
    }
}
