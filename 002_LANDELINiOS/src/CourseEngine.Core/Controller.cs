using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CourseEngine.Core.VFS;
using TinyIoC;
using TinyMessenger;
using UIKit;

namespace CourseEngine.Core
{
    /// <summary>
    /// The home screen's controller: the app's folders, the applet controllers and the start of the course model.
    /// </summary>
    public class Controller
    {
        public enum PlatformNames { Ios }
        public enum PlatformCodes { Ios }

        public static Controller Instance { get; } = new Controller();

        public static bool V2;
        public static int DisplayWidth;
        public static int DisplayHeight;
        public static PlatformNames PlatformName;
        public static PlatformCodes PlatformCode;
        public static UIButton BadgeButton;
        public static DateTime? ResetDate;

        /// <summary>
        /// The applets' controllers, the menu first
        /// </summary>
        public static List<AppController> Controllers { get; } = new List<AppController>();

        /// <summary>
        /// Built from FileSystemProvider.DataDirectory on every read, so a change to the data
        /// folder shows up on the next access.
        /// </summary>
        public static string SettingsPath => Path.Combine(LANDELIN.iOS.Providers.FileSystemProvider.DataDirectory, "Settings");

        public static string ContentPath => VirtualFileSystem.Current.GetFolderPath(FolderType.Courses);

        /// <summary>
        /// This and AudioPlayerMessage resolve the same ITinyMessengerHub type from the container
        /// on every access, so both reach whatever hub is registered for it.
        /// </summary>
        public ITinyMessengerHub V2CourseMessage => TinyIoCContainer.Current.Resolve<ITinyMessengerHub>();

        public ITinyMessengerHub AudioPlayerMessage => TinyIoCContainer.Current.Resolve<ITinyMessengerHub>();

        public TrackingData TrackingData { get; } = new TrackingData();

        public bool IsPadDevice { get; set; }
        public bool IsPhoneDevice { get; set; } = true;
        public string CurrentDataSource { get; set; }
        public string CurrentAppFilename { get; set; }

        public static string GetMasterFileType() => "json";

        /// <summary>
        /// Controllers keeps the menu first only if this runs before any other controller is added.
        /// It finishes synchronously and returns a completed task.
        /// </summary>
        public static Task SetupMenuController(AppController menu, bool showSgt)
        {
            Controllers.Add(menu);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Releases what the model holds (on a memory warning)
        /// </summary>
        public static void Wipe()
        {
            // Runs synchronously on the caller's thread.
            MatrixModel.Current.StopModel();
        }

        /// <summary>
        /// Starts the course model on the content folder
        /// </summary>
        public void InitData(string snippetDate, string type, string profile, string[] filters)
        {
            // The data source is set before the model starts.
            CurrentDataSource = profile;
            LearnModel.Current.StartModel();
        }
    }

    /// <summary>
    /// A controller of an applet, known by its App name
    /// </summary>
    public class AppController : UIViewController
    {
        public string App { get; set; }
    }

    /// <summary>
    /// The core menu's controller
    /// </summary>
    public class MenuController : AppController
    {
        public MenuController()
        {
            App = "menu";
        }
    }

    /// <summary>
    /// Session tracking: nothing here reads the sessions of the settings folder's session_tracking.json
    /// </summary>
    public class TrackingData
    {
        public void SetContext(Settings settings)
        {
        }

        public Task<bool> InitDataAsync() => Task.FromResult(true);
    }
}
