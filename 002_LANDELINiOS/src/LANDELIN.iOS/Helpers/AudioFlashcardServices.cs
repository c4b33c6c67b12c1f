using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CourseEngine.Core.Models;
using CourseEngine.Core;
using CourseEngine.Core.VFS;
using Foundation;
using UIKit;

namespace LANDELIN.iOS.Helpers
{
    /// <summary>
    /// The interface's click sounds. There is no sound file in the bundle: the sound played last is kept.
    /// </summary>
    public static class ButtonSound
    {
        public const string BTN_CLOSE = "btn_close";
        public const string BTN_NAV = "btn_nav";
        public const string BTN_CLICK = "btn_click";
        public const string BTN_NOTALLOWED = "btn_notallowed";

        public static string LastPlayed { get; private set; }

        /// <summary>
        /// Only records the name, so nothing is heard; each call overwrites the previous value,
        /// null included.
        /// </summary>
        public static void Play (string sound) => LastPlayed = sound;
    }

    /// <summary>How the cards are read: one after the other (play button) or from the card's own buttons</summary>
    public enum AudioUse
    {
        Playlist,
        InSlide
    }

    public static class EngineSetup
    {
        public static AudioUse AudioUse { get; set; } = AudioUse.Playlist;

        /// <summary>The full path of a course file (content folder)</summary>
        public static string GetFilePath (string name) =>
            Path.Combine (VirtualFileSystem.Current.GetFolderPath (FolderType.Courses), name ?? "");
    }

    /// <summary>
    /// Alerts: a plain message, or a yes/no question whose answer goes to the callback.
    /// </summary>
    public static class Messenger
    {
        public static UIViewController Top
        {
            get
            {
                // Assumes MainWindow and its RootViewController are already set.
                var vc = AppDelegate.Instance.MainWindow.RootViewController;
                // Walks down presented, navigation-top and selected-tab controllers until none
                // applies, so the alert goes on the front-most screen.
                while (true)
                {
                    if (vc.PresentedViewController != null)
                        vc = vc.PresentedViewController;
                    else if (vc is UINavigationController nav && nav.TopViewController != null)
                        vc = nav.TopViewController;
                    else if (vc is UITabBarController tabs && tabs.SelectedViewController != null)
                        vc = tabs.SelectedViewController;
                    else
                        return vc;
                }
            }
        }

        public static void ShowSimpleAlert (string title, string message) => new AlertService ().PresentAlertAsync (Top, title, message);

        /// <summary>Asks the question; callback gets true for Yes, false for No</summary>
        public static Task GetUserPermission (string title, string message, Action<bool> callback)
        {
            // The returned task completes at once, before the user answers. The answer reaches the
            // caller only through the callback.
            var alert = UIAlertController.Create (title, message, UIAlertControllerStyle.Alert);
            alert.AddAction (UIAlertAction.Create ("Yes", UIAlertActionStyle.Default, a => callback (true)));
            alert.AddAction (UIAlertAction.Create ("No", UIAlertActionStyle.Cancel, a => callback (false)));
            Top.PresentViewController (alert, true, null);
            return Task.CompletedTask;
        }
    }

    public enum FoundationalQuestionType
    {
        Front,
        Back
    }

    public class WebkitOutput
    {
        /// <summary>The page script's calls that render a card (one per media file)</summary>
        public class ViewRenderInstructions
        {
            public List<string> instructions = new List<string> ();
        }
    }

    public static class Renderer
    {
        /// <summary>The script calls that show the card's side: its image, if it has one</summary>
        public static WebkitOutput.ViewRenderInstructions GetUrlToRender (QuestionV2 question, FoundationalQuestionType side)
        {
            var output = new WebkitOutput.ViewRenderInstructions ();
            // The flashcard's image comes first. A null flashcard or an empty image falls back to
            // the question's image.
            var image = question.Flashcard?.ImageUrl;
            if (string.IsNullOrEmpty (image))
                image = question.ImageUrl;
            if (!string.IsNullOrEmpty (image))
                output.instructions.Add ($"js.setLaunchMedia('{image}')");
            return output;
        }
    }

    // The text entry screen a card's text box opens (focusTextbox): a plain screen with the members
    // AudioFlashcardVC sets.
    public class TextInputModal : UIViewController
    {
        public UIKeyboardType KeyboardType { get; set; }
        public string ActiveValue { get; set; }
        public string LaunchAddErrors { get; set; }
        public string ActiveAddress { get; set; }
        public UIViewController Page { get; set; }
    }
}
