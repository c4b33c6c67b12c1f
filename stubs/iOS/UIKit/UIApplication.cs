// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// The application, its delegate, windows, the screen and the device (an iPhone, 390 x 844 points, iOS 17).
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    public delegate void UIOperationHandler(bool success);

    public partial class UIEvent : NSObject
    {
    }

    public partial class UIApplication : UIResponder
    {
        static UIApplication shared;
        nint lastTask;

        public static readonly NSString DidBecomeActiveNotification = new NSString("UIApplicationDidBecomeActiveNotification");
        public static readonly NSString WillResignActiveNotification = new NSString("UIApplicationWillResignActiveNotification");
        public static readonly NSString DidEnterBackgroundNotification = new NSString("UIApplicationDidEnterBackgroundNotification");
        public static readonly NSString WillEnterForegroundNotification = new NSString("UIApplicationWillEnterForegroundNotification");
        public static readonly NSString WillTerminateNotification = new NSString("UIApplicationWillTerminateNotification");
        public static readonly NSString DidReceiveMemoryWarningNotification = new NSString("UIApplicationDidReceiveMemoryWarningNotification");
        public static readonly nint BackgroundTaskInvalid = 0;

        public static UIApplication SharedApplication => shared ??= new UIApplication();

        internal static void ResetShared() => shared = null;

        /// <summary>Runs the app as iOS would: see UIKit.StandIn (launch, then one driver command a line from standard input).</summary>
        public static void Main(string[] args) => StandIn.RunMain(null);

        public UIApplicationDelegate Delegate { get; set; }
        public UIWindow KeyWindow { get; internal set; }
        public bool NetworkActivityIndicatorVisible { get; set; }
        public bool IdleTimerDisabled { get; set; }
        public bool StatusBarHidden { get; set; }
        public bool IsRegisteredForRemoteNotifications { get; private set; }

        public CGRect StatusBarFrame => StatusBarHidden ? CGRect.Empty : new CGRect(0, 0, UIScreen.MainScreen.Bounds.Width, 47);

        /// <summary>Reports the URL ("OPEN: url"); no other app runs here.</summary>
        public bool OpenUrl(NSUrl url)
        {
            if (url == null)
            {
                return false;
            }
            StandIn.Say("OPEN: " + url.AbsoluteString);
            return true;
        }

        /// <summary>
        /// Only the flag changes here; neither RegisteredForRemoteNotifications nor
        /// FailedToRegisterForRemoteNotifications is called on the delegate, unlike iOS, which
        /// answers each registration with one of them.
        /// </summary>
        public void RegisterForRemoteNotifications() => IsRegisteredForRemoteNotifications = true;

        public void UnregisterForRemoteNotifications() => IsRegisteredForRemoteNotifications = false;

        public void BeginReceivingRemoteControlEvents()
        {
        }

        public void EndReceivingRemoteControlEvents()
        {
        }

        /// <summary>
        /// The expiration handler is dropped and never runs here, unlike iOS, which calls it
        /// shortly before the app's background time runs out; the returned ids simply count up from
        /// 1.
        /// </summary>
        public nint BeginBackgroundTask(Action expirationHandler) => ++lastTask;

        public void EndBackgroundTask(nint taskId)
        {
        }

        /// <summary>Sends the action message to the target: runs the target's method exported under the selector.</summary>
        public bool SendAction(Selector action, NSObject target, NSObject sender, UIEvent forEvent) =>
            action != null && target != null && target.PerformExport(action.Name, sender, forEvent);
    }

    /// <summary>The application's delegate: the app overrides what it handles.</summary>
    public partial class UIApplicationDelegate : UIResponder
    {
        public UIApplicationDelegate()
        {
        }

        public virtual UIWindow Window { get; set; }

        public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) => true;

        public virtual void OnActivated(UIApplication application)
        {
        }

        public virtual void DidEnterBackground(UIApplication application)
        {
        }

        public virtual void WillEnterForeground(UIApplication application)
        {
        }

        public virtual void WillTerminate(UIApplication application)
        {
        }

        public virtual void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
        }

        public virtual void FailedToRegisterForRemoteNotifications(UIApplication application, NSError error)
        {
        }

        public virtual void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo)
        {
        }

        public virtual void DidRegisterUserNotificationSettings(UIApplication application, UIUserNotificationSettings notificationSettings)
        {
        }

        public virtual void HandleEventsForBackgroundUrl(UIApplication application, string sessionIdentifier, Action completionHandler)
        {
        }

        public virtual void PerformActionForShortcutItem(UIApplication application, UIApplicationShortcutItem shortcutItem, UIOperationHandler completionHandler)
        {
        }

    }

    public partial class UIWindowScene : UIResponder
    {
    }

    public partial class UIWindow : UIView
    {
        static readonly UIWindowScene scene = new UIWindowScene();
        UIViewController root;

        public UIWindow(CGRect frame) : base(frame)
        {
        }

        internal bool Shown { get; private set; }

        public UIWindowScene WindowScene => scene;

        /// <summary>The notch and home-indicator margins of the iPhone.</summary>
        public override UIEdgeInsets SafeAreaInsets => new UIEdgeInsets(47, 0, 34, 0);

        /// <summary>The root controller; replacing it on a window that shows swaps the controllers' views and life cycles.</summary>
        public UIViewController RootViewController
        {
            get => root;
            set
            {
                if (root == value)
                {
                    return;
                }
                var old = root;
                root = value;
                if (!Shown)
                {
                    return;
                }
                old?.WillDisappearTree(false);
                old?.ViewIfLoaded?.RemoveFromSuperview();
                if (value != null)
                {
                    AddSubview(value.View);
                    value.WillAppearTree(false);
                }
                old?.DidDisappearTree(false);
                value?.DidAppearTree(false);
            }
        }

        public void MakeKeyWindow()
        {
            UIApplication.SharedApplication.KeyWindow = this;
        }

        /// <summary>Makes this the key window; once the app has launched, the window shows at once.</summary>
        public void MakeKeyAndVisible()
        {
            MakeKeyWindow();
            Hidden = false;
            if (StandIn.Launched)
            {
                Show();
            }
        }

        /// <summary>Shows the window's root controller: its view goes into the window and its life cycle runs.</summary>
        internal void Show()
        {
            if (Shown)
            {
                return;
            }
            Shown = true;
            if (root != null)
            {
                AddSubview(root.View);
                root.AppearNow(false);
            }
        }
    }

    public partial class UIScreen : NSObject
    {
        static readonly UIScreen main = new UIScreen();

        public static UIScreen MainScreen => main;

        public CGRect Bounds => new CGRect(0, 0, 390, 844);
        public nfloat Scale => 3;

        /// <summary>
        /// Target and selector are ignored, so the returned link calls nothing, unlike UIKit, whose
        /// display link sends the selector to the target at each screen refresh.
        /// </summary>
        [Export("displayLinkWithTarget:selector:")]
        public CADisplayLink CreateDisplayLink(NSObject target, Selector sel) => new CADisplayLink();
    }

    public partial class UIDevice : NSObject
    {
        static readonly UIDevice current = new UIDevice();

        public static UIDevice CurrentDevice => current;

        public UIUserInterfaceIdiom UserInterfaceIdiom => UIUserInterfaceIdiom.Phone;
        public string SystemVersion => "17.0";

        /// <summary>True when the device's iOS (17.0) is at least major.minor.</summary>
        public bool CheckSystemVersion(int major, int minor)
        {
            var v = Version.Parse(SystemVersion);
            return v.Major > major || (v.Major == major && v.Minor >= minor);
        }
    }

    [Flags]
    public enum UIUserNotificationType : ulong
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    public partial class UIUserNotificationSettings : NSObject
    {
        public UIUserNotificationType Types { get; }
    }

    public partial class UIApplicationShortcutItem : NSObject
    {
    }
}
