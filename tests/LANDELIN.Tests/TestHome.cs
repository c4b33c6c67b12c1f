using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANDELIN.Tests
{
    /// <summary>
    /// Points HOME (the app's data folder) at a new temporary folder for one test.
    /// </summary>
    public class TestHome : IDisposable
    {
        /// <summary>
        /// HOME is read when the object is built, so Dispose can put back the value that was there
        /// before the test.
        /// </summary>
        readonly string _previous = Environment.GetEnvironmentVariable("HOME");

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test gets a new folder name.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "landelin-" + Guid.NewGuid().ToString("N"));

        public TestHome()
        {
            // Documents is created before HOME is switched, so it exists when the app first
            // starts.
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "Documents"));
            // HOME belongs to the whole process. The assembly attribute above runs tests one at a
            // time, so no test sees another test's folder.
            Environment.SetEnvironmentVariable("HOME", Path);
        }

        /// <summary>
        /// Puts the app's bundled sample course in the data folder (as the home screen does on first start)
        /// and starts the course model on it through the app's own file system provider.
        /// </summary>
        public CourseEngine.Core.LearnModel StartCourse(bool copyContent = true)
        {
            if (copyContent)
                CourseEngine.Core.Utilities.FileUtility.CopyDirectory(System.IO.Path.Combine(AppContext.BaseDirectory, "Content"), System.IO.Path.Combine(LANDELIN.iOS.Providers.FileSystemProvider.DataDirectory, "Content"), false);
            // The provider must be set before Restart so that StartModel reads the copied course
            // through it.
            CourseEngine.Core.VirtualFileSystem.SetCurrent(new LANDELIN.iOS.Providers.FileSystemProvider());
            return Restart();
        }

        /// <summary>
        /// Stops the course model and starts it again, as a new run of the app does.
        /// </summary>
        public CourseEngine.Core.LearnModel Restart()
        {
            // Stopping before starting makes the model reload what the last run saved. Tests use
            // this to check that data was written, not just kept in memory.
            CourseEngine.Core.LearnModel.Current.StopModel();
            CourseEngine.Core.LearnModel.Current.StartModel();
            return CourseEngine.Core.LearnModel.Current;
        }

        /// <summary>
        /// Starts the app as iOS does (UIApplication.Main without its input loop) and returns the first screen,
        /// stepping past the first start's disclaimer (Accept) and read-me (Next to page 5, Close).
        /// </summary>
        public string Launch()
        {
            UIKit.StandIn.Reset();
            var screen = UIKit.StandIn.Launch(typeof(LANDELIN.iOS.AppDelegate));
            // The disclaimer shows only when no earlier run accepted it. A new TestHome starts
            // empty, so it normally appears.
            if (UIKit.StandIn.Visible is LANDELIN.iOS.DisclaimerVC)
                foreach (var command in new[] { "tap btnAccept", "tap btnNext", "tap btnNext", "tap btnNext", "tap btnNext", "tap btnNext" })
                    screen = UIKit.StandIn.Run(command);
            return screen;
        }

        /// <summary>
        /// The view and every view under it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<UIKit.UIView> Tree(UIKit.UIView view) => new[] { view }.Concat(view.Subviews.SelectMany(Tree));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _previous);
            // A folder that can't be deleted is left in the temp directory rather than failing the
            // test.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
