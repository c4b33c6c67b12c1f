// Stand-in for Apple's UserNotifications (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// The user never grants notifications here: authorisation requests complete with granted = false.
using System;
using Foundation;

namespace UserNotifications
{
    [Flags]
    public enum UNAuthorizationOptions : ulong
    {
        None = 0,
        Badge = 1 << 0,
        Sound = 1 << 1,
        Alert = 1 << 2,
    }

    [Flags]
    public enum UNNotificationCategoryOptions : ulong
    {
        None = 0,
        CustomDismissAction = 1 << 0,
    }

    public partial class UNNotificationAction : NSObject
    {
    }

    public partial class UNNotificationCategory : NSObject
    {
        UNNotificationCategory(string identifier, UNNotificationAction[] actions, string[] intentIdentifiers, UNNotificationCategoryOptions options)
        {
            Identifier = identifier;
            Actions = actions ?? Array.Empty<UNNotificationAction>();
            IntentIdentifiers = intentIdentifiers ?? Array.Empty<string>();
            Options = options;
        }

        public static UNNotificationCategory FromIdentifier(string identifier, UNNotificationAction[] actions, string[] intentIdentifiers,
            UNNotificationCategoryOptions options = UNNotificationCategoryOptions.None) =>
            new UNNotificationCategory(identifier, actions, intentIdentifiers, options);

        public string Identifier { get; }
        public UNNotificationAction[] Actions { get; }
        public string[] IntentIdentifiers { get; }
        public UNNotificationCategoryOptions Options { get; }
    }

    public partial class UNUserNotificationCenter : NSObject
    {
        static UNUserNotificationCenter current;

        public static UNUserNotificationCenter Current => current ??= new UNUserNotificationCenter();

        internal static void ResetCurrent() => current = null;

        /// <summary>The categories the app set last.</summary>
        public UNNotificationCategory[] NotificationCategories { get; private set; } = Array.Empty<UNNotificationCategory>();

        public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler)
        {
            // The handler runs synchronously here, before RequestAuthorization returns; iOS calls
            // it later on a background queue.
            completionHandler?.Invoke(false, null);
        }

        public void SetNotificationCategories(UNNotificationCategory[] categories) =>
            NotificationCategories = categories ?? Array.Empty<UNNotificationCategory>();
    }
}
