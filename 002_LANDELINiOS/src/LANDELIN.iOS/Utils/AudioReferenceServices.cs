using System;
using System.Linq;
using CourseEngine.Core;
using LANDELIN.iOS.Providers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS.Utils
{
    /// <summary>
    /// Where the course was left: the slide and chapter last opened from a reference, and its navigator.
    /// </summary>
    public static class AudioReferenceState
    {
        public static string DefaultSlideId { get; set; }
        public static int DefaultChapter { get; set; }
        public static bool IsFullscreen { get; set; }
        public static CourseNavigator CourseNavigator { get; } = new CourseNavigator ();
    }

    public class CourseNavigator
    {
        /// <summary>Opens slide number slide (1-based) of unit unit (1-based) of lesson lesson (1-based)</summary>
        public void SelectSlide (UIViewController caller, long lesson, long unit, long slide)
        {
            // The 1-based numbers become 0-based indices. ElementAtOrDefault gives null for any
            // index out of range, including 0 or below.
            var block = LearnModel.Current.ActiveResource?.Blocks.ElementAtOrDefault ((int)lesson - 1)?.Children.ElementAtOrDefault ((int)unit - 1);
            var item = block?.Slides.ElementAtOrDefault ((int)slide - 1);
            // If the resource, lesson, unit or slide is missing, nothing happens.
            if (item != null)
                App.SetSlide (caller, item.SlideId, true);
        }
    }

    /// <summary>
    /// The references' media player: the narration is spoken, no sound file is played.
    /// </summary>
    public static class ReferencePlayer
    {
        public static TimeSpan Position { get; private set; }

        public static void ResetPosition () => Position = TimeSpan.Zero;

        /// <summary>
        /// Only the starting point is recorded; Position does not advance afterwards.
        /// </summary>
        public static void Play (TimeSpan from) => Position = from;
    }

    public static class Device
    {
        /// <summary>
        /// The action is queued on the main thread and the method returns at once.
        /// </summary>
        public static void BeginInvokeOnMainThread (Action action) => Xamarin.Essentials.MainThread.BeginInvokeOnMainThread (action);
    }

    public static class ScriptExtensions
    {
        /// <summary>Runs a script function in the page</summary>
        public static void ExecuteJavascriptFunctionSync (this SlideJavascriptProvider provider, WKWebView webView, string script) =>
            webView.EvaluateJavaScript (script, null);
    }
}
