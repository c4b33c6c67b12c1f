using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CourseEngine;
using Foundation;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TinyIoC;
using TinyMessenger;
using CourseEngine.Core;
using UIKit;
using UserNotifications;

namespace LANDELIN.iOS
{
    [Register ("AppDelegate")]
    public partial class AppDelegate : UIApplicationDelegate
    {
        public UIWindow MainWindow;
        private RootVC vcHome;
        public UITabBarController tabBarController;
        private TinyMessengerHub messageHub;
        private Providers.FileSystemProvider _vfs;
        private Providers.SlideJavascriptProvider _javascriptProvider;
        static AppDelegate instance;
        Action backgroundSessionCompletionHandler;
        UIApplicationShortcutItem launchedShortcutItem;
        public static AppDelegate Instance { get { return instance; } set { instance = value; } }
        public static NotificationState Notifications { get; set; }
        public Action BackgroundSessionCompletionHandler { set { backgroundSessionCompletionHandler = value; } }
        public UIApplicationShortcutItem LaunchedShortcutItem { set { launchedShortcutItem = value; } }
        public override bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
        {
            Instance = this;
            RegisterImplementations ();
            messageHub = new TinyMessengerHub ();
            TinyIoCContainer.Current.Register<ITinyMessengerHub> (messageHub);
            _vfs = new Providers.FileSystemProvider ();
            VirtualFileSystem.SetCurrent (_vfs);
            _javascriptProvider = new Providers.SlideJavascriptProvider ();
            AppConfig.VERSION = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleShortVersionString")?.ToString ();

            vcHome = new RootVC ();
            MainWindow = new UIWindow (UIScreen.MainScreen.Bounds) { RootViewController = new UINavigationController (vcHome) };
            MainWindow.MakeKeyAndVisible ();

            CheckRegisterNotifications (true);
            ProcessNotification (launchOptions, true);
            return true;
        }
        public override void PerformActionForShortcutItem (UIApplication application, UIApplicationShortcutItem shortcutItem, UIOperationHandler completionHandler)
        {
            completionHandler (false);
        }
        public void CheckRegisterNotifications (bool enabled)
        {
            if (enabled)
            {
                if (UidHelpers.MajorVersion >= 12)
                {
                    // Register for push notifications.
                    UNUserNotificationCenter.Current.RequestAuthorization (UNAuthorizationOptions.Alert, (granted, error) =>
                    {
                    });
                    UNUserNotificationCenter.Current.SetNotificationCategories (new UNNotificationCategory[]
{
                            UNNotificationCategory.FromIdentifier ("bell-1", new UNNotificationAction[]{ }, new string[]{ }),
                            UNNotificationCategory.FromIdentifier ("bell-2", new UNNotificationAction[]{ }, new string[]{ }),
                            UNNotificationCategory.FromIdentifier ("bell-3", new UNNotificationAction[]{ }, new string[]{ }),
                            UNNotificationCategory.FromIdentifier ("bell-4", new UNNotificationAction[]{ }, new string[]{ })
});
                }
            }
            else
            {
                UIApplication.SharedApplication.UnregisterForRemoteNotifications ();
            }
            if (enabled && UidHelpers.MajorVersion >= 8)
            {
                UIApplication.SharedApplication.RegisterForRemoteNotifications ();
            }
        }
        public override void DidRegisterUserNotificationSettings (UIApplication application, UIUserNotificationSettings notificationSettings)
        {
            if (notificationSettings.Types != UIUserNotificationType.None)
                UIApplication.SharedApplication.RegisterForRemoteNotifications ();
        }
        public override void FailedToRegisterForRemoteNotifications (UIApplication application, NSError error)
        {
            System.Diagnostics.Debug.WriteLine ("Error registering for push notifications: " + error.ToString ());
        }
        public override void RegisteredForRemoteNotifications (UIApplication application, NSData deviceToken)
        {
            // Get current device token
            var DeviceToken = string.Concat (deviceToken.ToArray ().Select (b => b.ToString ("x2")));
            if (!string.IsNullOrWhiteSpace (DeviceToken))
            {
                DeviceToken = DeviceToken.Trim ('<').Trim ('>').Replace (" ", "");
            }
            CourseEngine.Implementations.Applications.SetPushToken (DeviceToken);
        }
        public override void ReceivedRemoteNotification (UIApplication application, NSDictionary userInfo)
        {
            ProcessNotification (userInfo, false);
        }
        void ProcessNotification (NSDictionary options, bool fromFinishedLaunching)
        {
            // Check to see if the dictionary has the aps key.  This is the notification payload you would have sent
            if (null != options && options.ContainsKey (new NSString ("aps")))
            {
#if DEBUG
                // Get the aps dictionary
                NSDictionary aps = options.ObjectForKey (new NSString ("aps")) as NSDictionary;

                string alert = string.Empty;

                // Extract the alert text
                // NOTE: If you're using the simple alert by just specifying
                // "  aps:{alert:"alert msg here"}  " this will work fine.
                // But if you're using a complex alert with Localization keys, etc.,
                // your "alert" object from the aps dictionary will be another NSDictionary.
                // Basically the JSON gets dumped right into a NSDictionary,
                // so keep that in mind.
                if (aps.ContainsKey (new NSString ("alert")))
                {
                    alert = (aps [new NSString ("alert")] as NSString).ToString ();
                    System.Diagnostics.Debug.WriteLine (alert);
                }
#endif
                // Tell the home screen which kind of notification came (its category bell-1..4)
                var payload = options.ObjectForKey (new NSString ("aps")) as NSDictionary;
                var category = payload?.ObjectForKey (new NSString ("category"))?.ToString ();
                var index = Array.IndexOf (new [] { "bell-1", "bell-2", "bell-3", "bell-4" }, category);
                var names = new [] { "notifytest", "notifyupgrade", "notifyadmin", "notifynews" };
                NSNotificationCenter.DefaultCenter.PostNotificationName (index < 0 ? "notifyrefresh" : names [index], null);
            }
        }
        public void RegisterImplementations ()
        {
            CourseEngineImplementationBase.Initialize ();
            CourseEngine.Implementations.Applications.SetImpl (new CourseEngine.Implementations.iOS.ApplicationImplIOS ());
            CourseEngine.Implementations.Files.SetImpl (new CourseEngine.Implementations.iOS.FileImplIOS ());
            CourseEngine.Implementations.Sound.SetImpl (new CourseEngine.Implementations.iOS.SoundImplIOS ());
            CourseEngine.Implementations.Storage.SetImpl (new CourseEngine.Implementations.iOS.StorageImplIOS ());
        }
        public override void HandleEventsForBackgroundUrl (UIApplication application, string sessionIdentifier, Action completionHandler)
        {
            BackgroundSessionCompletionHandler = completionHandler;
        }
        public override void OnActivated (UIApplication application)
        {
            CheckForUpdates ();
        }
        public override void WillEnterForeground (UIApplication application)
        {
            CheckForUpdates ();
        }
        public override void DidEnterBackground (UIApplication application)
        {
            var backgroundTaskId = UIApplication.SharedApplication.BeginBackgroundTask (() =>
            {
            });
            Task.Factory.StartNew (() =>
            {
                for (int i = 0; File.Exists (Providers.FileSystemProvider.LocalDataDatabase + ".lock"); i++)
                {
                    if (i > 2000)
                    {
                        UIApplication.SharedApplication.EndBackgroundTask (backgroundTaskId);
                        throw new Exception ("Waited a long time for database write to complete but it's taking too long.");
                    }
                    System.Threading.Thread.Sleep (10);
                }
                UIApplication.SharedApplication.EndBackgroundTask (backgroundTaskId);
            });
        }

        public override void WillTerminate (UIApplication application)
        {
        }
        private void CheckForUpdates()
        {
            if (!CourseEngineImplementationBase.Current.NetworkGet)
            {
                return;
            }
            var wc = new WebClient();
            wc.DownloadStringAsync(new Uri("https://downloads.example/app/download/uid"));
            wc.DownloadStringCompleted += this.UpdateCheckCompleted;
        }
        public void CheckForDatabaseUpdate () {
            if (!CourseEngineImplementationBase.Current.NetworkGet) {
                return;
            }
        }
        private void UpdateCheckCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
        }
        private void DatabaseUpdateCheckCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
        }
    }
}
