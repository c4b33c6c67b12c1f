using System.IO;
using Foundation;

namespace CourseEngine.Core.Utilities
{
    /// <summary>
    /// Reads the files shipped in the app's bundle
    /// </summary>
    public static partial class ResourceLoader
    {
        /// <summary>
        /// The text of a bundle file, by its path inside the bundle
        /// </summary>
        public static string GetString(string path)
        {
            // The path is relative to the bundle root. A rooted path makes Path.Combine drop the
            // bundle path. A missing file throws.
            return File.ReadAllText(Path.Combine(NSBundle.MainBundle.BundlePath, path));
        }
    }
}
