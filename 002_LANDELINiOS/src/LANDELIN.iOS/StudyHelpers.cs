using System;
using System.Diagnostics;
using CourseEngine.Core;
using Foundation;
using UIKit;

namespace LANDELIN.iOS {
    /// <summary>
    /// Debug log of the Study screens
    /// </summary>
    public static class TLog {
        public static void Debug (string message) => CourseEngine.Core.Managers.Logging.Log.Debug (message);
    }

    /// <summary>
    /// The platform's version checks
    /// </summary>
    public interface IUI_IosUtils {
        bool iOSVersionIsAtLeast (int major);
    }

    public class UI_IosUtils : IUI_IosUtils {
        public bool iOSVersionIsAtLeast (int major) {
            // The minor version is 0, so 13 is true on 13.0 and every later version.
            return UIDevice.CurrentDevice.CheckSystemVersion (major, 0);
        }
    }

    /// <summary>
    /// The app's strings, from its one table (Strings)
    /// </summary>
    public static class Resources {
        /// <summary>
        /// The table is looked up on every read; nothing is cached here.
        /// </summary>
        public static string Reference => ShowLANDELINResources.GetValue ("Reference");
        public static string SaveFavorite => ShowLANDELINResources.GetValue ("SaveFavorite");
        public static string RemoveFavorite => ShowLANDELINResources.GetValue ("RemoveFavorite");

        /// <summary>
        /// There is one table, shared by every lookup.
        /// </summary>
        public static StringTable ShowLANDELINResources { get; } = new StringTable ();
    }

    public class StringTable {
        public string GetValue (string key) => Strings.Localize (key);
    }
}

namespace CourseEngine.Core.Utilities {
    /// <summary>
    /// The app's bundle and display
    /// </summary>
    public static partial class ResourceLoader {
        /// <summary>
        /// This build has no promotional catalog: the course is the full one
        /// </summary>
        public static bool CatalogIsPromo () {
            return false;
        }

        public static string getApplicationDirectory () {
            return NSBundle.MainBundle.BundlePath;
        }

        /// <summary>
        /// Records the screen's bounds as the display size
        /// </summary>
        public static void SetBounds () {
            var bounds = UIScreen.MainScreen.Bounds;
            // Bounds are in points and are truncated to int, so 414.0 becomes 414. They reflect
            // the orientation at the time of the call.
            Controller.DisplayWidth = (int)bounds.Width;
            Controller.DisplayHeight = (int)bounds.Height;
        }
    }
}

namespace LANDELIN.iOS {
    /// <summary>
    /// The course's study settings and packaging
    /// </summary>
    public class Course {
        /// <summary>
        /// Current and CURRENT return this same single instance.
        /// </summary>
        public static Course CURRENT { get; } = new Course ();

        public static Course Current => CURRENT;

        public bool DisableCourseSwipe { get; set; }

        /// <summary>
        /// The course ships in the app's bundle
        /// </summary>
        public bool IsPackagedCourse => true;

        /// <summary>
        /// No content app is installed beside the course
        /// </summary>
        public bool HasContentApp => false;

        /// <summary>
        /// The course's dialog text for a key
        /// </summary>
        public static string DialogText (string key) {
            return Strings.Localize (key);
        }
    }
}
