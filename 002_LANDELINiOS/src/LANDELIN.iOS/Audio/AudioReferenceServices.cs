using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using LANDELIN.iOS.Providers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS.Utils
{
    /// <summary>
    /// The narrated references' look (colours, fonts by name) and words, and the opening of a slide by id.
    /// </summary>
    public static class App
    {
        static readonly Dictionary<string, UIColor> Colors = new Dictionary<string, UIColor> {
            { "AccentColor", UIColor.FromRGB (0, 122, 255) },
            { "lbl.text.header.accent", UIColor.FromRGB (0, 122, 255) },
            { "btn.text.control.action", UIColor.White },
            { "btn.text.control.action.pressed", UIColor.FromRGB (200, 200, 200) },
            { "btn.text.control.action.selected", UIColor.White },
            { "btn.text.control.action.disabled", UIColor.Gray },
            { "lay.previews", UIColor.FromRGB (60, 60, 60) },
            { "lay.slides", UIColor.FromRGB (60, 60, 60) },
        };

        public static UIColor GetColor (string name) => Colors.TryGetValue (name, out var color) ? color : UIColor.Black;

        public static UIFont GetFont (string name)
        {
            var size = AppGlobal.UseLargeFonts ? 4 : 0;
            if (name.StartsWith ("lbl."))
                return UIFont.BoldSystemFontOfSize ((name.Contains (".pad.") ? 20 : 15) + size);
            return UIFont.SystemFontOfSize ((name.Contains (".pad.") ? 18 : 14) + size);
        }

        public static string Localize (string text) => text;

        /// <summary>Opens the narrated slide with that id over its unit's slides</summary>
        public static void SetSlide (UIViewController caller, string slideId, bool animated)
        {
            var slide = LearnModel.Current.ActiveResource?.Blocks.SelectMany (b => b.Blocks.Concat (b.Oblocks)).FirstOrDefault (s => s.SlideId == slideId);
            var nav = AppDelegate.Instance.MainWindow.RootViewController as UINavigationController;
            if (slide?.Entry == null || nav == null)
                return;
            nav.PushViewController (new AudioSlideVC (slide.Entry.Blocks, caller as CourseEngine.Core.Interfaces.IRefresh, slide.Entry.Blocks.IndexOf (slide)), animated);
        }
    }

    /// <summary>
    /// Where the course was left: the slide and chapter last opened from a reference, and its navigator.
    /// </summary>
    public static class _App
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
            var block = LearnModel.Current.ActiveResource?.Blocks.ElementAtOrDefault ((int)lesson - 1)?.Children.ElementAtOrDefault ((int)unit - 1);
            var item = block?.Blocks.ElementAtOrDefault ((int)slide - 1);
            if (item != null)
                App.SetSlide (caller, item.SlideId, true);
        }
    }

    /// <summary>
    /// The references' media player: the narration is spoken, no sound file is played.
    /// </summary>
    public static class _CoreMediaPlayer
    {
        public static TimeSpan Position { get; private set; }

        public static void ClearCrash () => Position = TimeSpan.Zero;

        public static void Play (TimeSpan from) => Position = from;
    }

    public static class Device
    {
        public static void BeginInvokeOnMainThread (Action action) => Xamarin.Essentials.MainThread.BeginInvokeOnMainThread (action);
    }

    public static class ScriptExtensions
    {
        /// <summary>Runs a script function in the page</summary>
        public static void ExecuteJavascriptFunctionSync (this SlideJavascriptProvider provider, WKWebView webView, string script) =>
            webView.EvaluateJavaScript (script, null);
    }
}
