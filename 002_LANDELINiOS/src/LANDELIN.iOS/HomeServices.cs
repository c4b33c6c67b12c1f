/*
 * Small app-wide helpers that screens reach statically: a notification permission request turned
 * into a Task, a preference write, a shared audio-completion event, typed publish and subscribe
 * over the message hub held in the TinyIoC container, the OS major version, a per-device value
 * pick and safe-area geometry. The shared state is static: the selected category index and the one
 * EssentialsController instance whose event any screen may subscribe to. The hub must be
 * registered in the container before the first Publish or Subscribe, because it is resolved on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CourseEngine.Core;
using TinyIoC;
using TinyMessenger;
using UIKit;
using UserNotifications;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The state of the notifications the app has received
    /// </summary>
    public class NotificationState
    {
        /// <summary>
        /// Starts as an empty list, so callers can add items without a null check.
        /// </summary>
        public List<string> ItemsToDelete { get; set; } = new List<string>();
        public int NewsToDelete { get; set; }
        public int NewsRead { get; set; }
    }

    public static class UserNotification
    {
        public enum AuthorizationStatus { NotDetermined, Denied, Authorized }
    }

    public static class Notifications
    {
        public static Task<UserNotification.AuthorizationStatus> CheckAuthorization()
        {
            // The completion source turns the system's callback into an awaitable Task, and
            // TrySetResult keeps a repeated callback from throwing.
            var result = new TaskCompletionSource<UserNotification.AuthorizationStatus>();
            // Only granted is read, so a refusal and a failed request both give Denied, and
            // NotDetermined is never returned.
            UNUserNotificationCenter.Current.RequestAuthorization(UNAuthorizationOptions.Alert, (granted, error) =>
                result.TrySetResult(granted ? UserNotification.AuthorizationStatus.Authorized : UserNotification.AuthorizationStatus.Denied));
            return result.Task;
        }
    }

    /// <summary>
    /// The content categories; the selected one is the folder the course model starts on
    /// </summary>
    public static class DataSources
    {
        public const string UPDATE = "update";
        public static List<string> Categories { get; } = new List<string> { "Content" };
        /// <summary>
        /// An index into Categories. Its default of 0 selects "Content", and no range check is made
        /// here.
        /// </summary>
        public static int Category { get; set; }
    }

    /// <summary>
    /// Records the date of the app's last upgrade
    /// </summary>
    public static class ActivationWrangler
    {
        public static void Upgrade(DateTime date)
        {
            // The round-trip "o" format keeps the date's kind and fractional seconds, so parsing
            // the stored text gives back the same value.
            Xamarin.Essentials.Preferences.Set("LastUpgrade", date.ToString("o"));
        }
    }

    /// <summary>
    /// Raises the events of the device's players
    /// </summary>
    public class EssentialsController
    {
        public static EssentialsController Instance { get; } = new EssentialsController();

        public event EventHandler OnAudioCompleted;

        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        public void AudioCompleted() => OnAudioCompleted?.Invoke(this, EventArgs.Empty);
    }

    public static class RootEventMessages
    {
        public class NavigationRootMessage : ITinyMessage
        {
            public object Sender { get; set; }
            public string Value { get; set; }
        }
    }

    public class UpdateContentBundle
    {
        public UIView PanelView { get; set; }
    }

    /// <summary>
    /// Publishing and subscribing through the app's message hub
    /// </summary>
    public static class MessengerExtensions
    {
        /// <summary>
        /// Resolved anew on each use rather than cached.
        /// </summary>
        static ITinyMessengerHub Hub => TinyIoCContainer.Current.Resolve<ITinyMessengerHub>();

        /// <summary>
        /// The sender is not passed to the hub; it only lets the call be written as an extension on
        /// any object.
        /// </summary>
        public static void Publish<TMessage>(this object sender, TMessage message) where TMessage : class, ITinyMessage => Hub.Publish(message);

        /// <summary>
        /// Keep the returned token, because the hub needs it to end the subscription.
        /// </summary>
        public static TinyMessageSubscriptionToken Subscribe<TMessage>(this object subscriber, Action<TMessage> action) where TMessage : class, ITinyMessage => Hub.Subscribe(action);
    }

    public static class UidHelpers
    {
        /// <summary>
        /// Takes the text before the first dot, so "17.4.1" gives 17; int.Parse throws if that part
        /// is not a number.
        /// </summary>
        public static int MajorVersion => int.Parse(UIDevice.CurrentDevice.SystemVersion.Split('.')[0]);
    }
}

namespace pdgdev.iOS
{
    public static class Ui
    {
        public static UIColor Black => UIColor.Black;
        public static UIColor White => UIColor.White;
        public static UIColor Blue => UIColor.FromRGB(0, 122, 255);
        public static double AnimationDuration => 0.3;

        /// <summary>
        /// Any idiom other than Phone, such as Pad, counts as regular in Dual.
        /// </summary>
        static bool IsPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;

        /// <summary>
        /// The regular (iPad) or the compact (iPhone) value
        /// </summary>
        public static T Dual<T>(T regular, T compact) => IsPhone ? compact : regular;
    }
}

namespace CourseEngine.Services
{
    public static class DataService
    {
        public const string DOMAIN = "localhost";
        public const string NEWSRELEASEURL = "https://localhost/news/releases.json";
    }
}

namespace LANDELIN.iOS
{
    /// <summary>
    /// A view's safe area insets in whole points
    /// </summary>
    public struct SafeInsets
    {
        public int Top, Left, Bottom, Right;
    }

    public static class SafeAreaExtensions
    {
        extension(UIView view)
        {
            /// <summary>
            /// The view's bounds less its safe area insets
            /// </summary>
            public CoreGraphics.CGRect ActualSafeArea => new CoreGraphics.CGRect(view.SafeAreaInsets.Left, view.SafeAreaInsets.Top,
                view.Bounds.Width - view.SafeAreaInsets.Left - view.SafeAreaInsets.Right, view.Bounds.Height - view.SafeAreaInsets.Top - view.SafeAreaInsets.Bottom);

            // The casts truncate toward zero, so an inset of 20.5 points becomes 20.
            public SafeInsets ActualSafeAreaInsets => new SafeInsets
            {
                Top = (int)view.SafeAreaInsets.Top, Left = (int)view.SafeAreaInsets.Left,
                Bottom = (int)view.SafeAreaInsets.Bottom, Right = (int)view.SafeAreaInsets.Right
            };
        }
    }
}
