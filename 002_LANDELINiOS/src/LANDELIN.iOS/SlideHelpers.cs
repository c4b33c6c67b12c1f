using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;

namespace LANDELIN.iOS {
    /// <summary>
    /// The slide viewer's colours
    /// </summary>
    public class CEColor {
        /// <summary>
        /// Channels are 0–255 and alpha is 0–1; ToUIColor scales the channels, so 247 becomes
        /// 247/255, about 0.969.
        /// </summary>
        public static readonly CEColor EdSlideBkg = new CEColor (247, 247, 247);
        public static readonly CEColor EdSlideBkgHighlight = new CEColor (225, 232, 240);
        public static readonly CEColor DemoAllyBkg = new CEColor (255, 248, 220);
        public static readonly CEColor Clear = new CEColor (0, 0, 0, 0);

        readonly int _r, _g, _b;
        readonly float _a;

        public CEColor (int r, int g, int b, float a = 1) {
            _r = r;
            _g = g;
            _b = b;
            _a = a;
        }

        public UIColor ToUIColor () {
            // Alpha is passed through as given, so the Clear colour stays fully transparent
            // whatever its channels are.
            return UIColor.FromRGBA (_r / 255f, _g / 255f, _b / 255f, _a);
        }
    }

    /// <summary>
    /// A slide's links
    /// </summary>
    public static class SlideV2Helper {
        /// <summary>
        /// How many thumbnails a phone shows at once
        /// </summary>
        public const int VISIBLE_THUMBS = 5;

        /// <summary>
        /// The slide's links: the names in its LinkName (comma separated)
        /// </summary>
        public static List<string> GetLinks (SlideV2 slide) {
            // A null LinkName gives an empty list. Entries are trimmed and then blank ones
            // dropped, because RemoveEmptyEntries alone keeps " ". So "a, ,b " gives ["a", "b"].
            return (slide.LinkName ?? "").Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select (l => l.Trim ()).Where (l => l.Length > 0).ToList ();
        }
    }

    public static class SystemHelper {
        public static bool IsPad => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad;
    }

    public static class TextToSpeechHelper {
        public static void SpeakNow (string text) => TextToSpeechProvider.Speak (text);
    }

    /// <summary>
    /// Where the course's pages are: its content folder in the app's data, help pages in the bundle
    /// </summary>
    public static class CourseHelper {
        /// <summary>
        /// This is the bundle path as a file URL with its trailing slash removed.
        /// </summary>
        public static string HomeUrl => new NSUrl (NSBundle.MainBundle.BundlePath, true).AbsoluteString.TrimEnd ('/');

        public static string LocalePath => "en/";

        public static string BasePath => Controller.ContentPath;

        /// <summary>
        /// This is empty when no resource is active.
        /// </summary>
        public static string Folder => LearnModel.Current.ActiveResource?.Id ?? "";

        /// <summary>
        /// This takes the first path the Caches lookup returns, so the lookup must return at least
        /// one.
        /// </summary>
        public static string LogFile => Path.Combine (NSSearchPath.GetDirectories (NSSearchPathDirectory.CachesDirectory, NSSearchPathDomain.User)[0], "study.log");

        public static string ReplaceHTTPContentFolder (string path) {
            return path;
        }
    }

    /// <summary>
    /// Writes the page's saved data to a text file
    /// </summary>
    public class TextFileWriter {
        public const string TEMP = "temp";

        public static void CreateNewTextFile (string path) {
            // The folder is created first so the write can't fail on a missing directory. An
            // existing file is emptied.
            Directory.CreateDirectory (Path.GetDirectoryName (path));
            File.WriteAllText (path, "");
        }

        public void Copy (string from, string to, string content) {
            // The target is replaced with the content, and null content writes an empty file.
            File.WriteAllText (to, content ?? "");
        }
    }
}
