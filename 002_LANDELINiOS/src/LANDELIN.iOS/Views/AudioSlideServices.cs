using System;
using System.Collections.Generic;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using UIKit;

namespace LANDELIN.iOS.Views
{
    /// <summary>
    /// The user's account as the narrated slides ask for it: the stand-ins answer unpaid and signed out.
    /// </summary>
    public class AccountState
    {
        /// <summary>A paid subscription (none: the billing stand-in answers unpaid)</summary>
        public bool IsProUser { get; set; }

        /// <summary>Not signed in (the account stand-in answers signed out)</summary>
        public bool IsGuestUser { get; set; } = true;
    }

    /// <summary>
    /// Saves a slide the user has completed: its narration counts as heard.
    /// </summary>
    public class WebLauncher
    {
        /// <summary>
        /// One shared instance serves all slides.
        /// </summary>
        public static WebLauncher Shared { get; } = new WebLauncher ();

        public void SaveSlide (SlideV2 slide) => LearnModel.Current.UpdateAudioSlideSeenCount (slide, true);
    }

    public static class AnalyticsProvider
    {
        public static void ReportError (Exception exception) => Crashes.TrackError (exception);

        /// <summary>
        /// The action becomes the event name, and the scene is sent as its "Scene" property.
        /// </summary>
        public static void TrackUsage (string scene, string action) =>
            Analytics.TrackEvent (action, new Dictionary<string, string> { { "Scene", scene } });
    }

    public static class ExceptionUtil
    {
        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static Exception OnCatch (Exception exception) => exception;
    }

    public static class ErrorProvider
    {
        /// <summary>
        /// The alert's task is not awaited, so this returns before the alert is dismissed.
        /// </summary>
        public static void DisplayErrorAlert (UIViewController vc, string message, Exception exception) => new AlertService ().PresentAlertAsync (vc, "Error", message);
    }
}

namespace LANDELIN.iOS.Views
{
    public static class SlideColors
    {
        /// <summary>
        /// This is an extension block: callers read slide.Color as if SlideV2 declared it.
        /// </summary>
        extension (CourseEngine.Core.Models.SlideV2 slide)
        {
            /// <summary>The slide's own text colour: none in this course's slides (the labels keep theirs)</summary>
            public UIKit.UIColor Color => null;
        }
    }
}
