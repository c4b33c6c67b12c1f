using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Messages;
using CourseEngine.Core.Models;
using LANDELIN.iOS;
using TinyIoC;
using UIKit;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The audio lists' settings: auto-advance kept by AppGlobal, the list's mode and sort in the app's preferences;
    /// the question lists' course (LearnModel's active one) and the orientation a screen allows.
    /// </summary>
    public class AppSettings
    {
        public static AppSettings Instance { get; } = new AppSettings ();

        /// <summary>
        /// Builds a new wrapper on every read. It is null when there is no model or no active
        /// resource.
        /// </summary>
        public static CourseV2 SelectedCourse => LearnModel.Current?.ActiveResource == null ? null : new CourseV2 { Content = LearnModel.Current.ActiveResource };

        public static Core.Enums.Orientation CurrentOrientation { get; set; }

        public StudyViewModeTypes StudyViewMode {
            // Stored as an int under a fixed key, so renaming the key or renumbering the enum
            // loses saved choices. Bullets is used when nothing is saved.
            get => (StudyViewModeTypes)Preferences.Get ("AudioViewMode", (int)StudyViewModeTypes.Bullets);
            set => Preferences.Set ("AudioViewMode", (int)value);
        }
        public StudySortModeTypes StudySortMode {
            get => (StudySortModeTypes)Preferences.Get ("AudioSortMode", (int)StudySortModeTypes.Lessons);
            set => Preferences.Set ("AudioSortMode", (int)value);
        }
        /// <summary>
        /// Not stored here: reads and writes go to AppGlobal, so every screen sees the same value.
        /// </summary>
        public bool AutoAdvance { get => AppGlobal.AutoAdvance; set => AppGlobal.AutoAdvance = value; }
        /// <summary>"Off": a row opens the lesson at once; else the row's unit through the preview popup</summary>
        public string FlashcardSelectionMode { get; set; } = "Off";
        public bool FlashcardAutoOff { get; set; } = true;
    }
}

namespace LANDELIN.PhoneAndroid
{
    public static class AnalyticTypes
    {
        public static class Content
        {
            public const string Study = "Study";
        }
    }

    /// <summary>
    /// Keyed settings the screens resolve from TinyIoC, kept in the app's preferences.
    /// </summary>
    public class SettingsManager
    {
        public const string KEY_NOTES_SEEN = "NotesSeen";
        public const string KEY_INSTRUCTIONAL_PROFILE = "InstructionalProfile";

        public SettingsStore Settings { get; } = new SettingsStore ();

        public class SettingsStore
        {
            /// <summary>
            /// A key that was never set reads as an empty string.
            /// </summary>
            public string this [string key] {
                get => Preferences.Get (key, "");
                set => Preferences.Set (key, value);
            }
        }
    }

    /// <summary>
    /// The screens' words by key, from the app's one table (Strings).
    /// </summary>
    public class LocalizationManager
    {
        public string GetString (string key) => Strings.Localize (key);
    }

    /// <summary>
    /// Registers the services the audio screens resolve from TinyIoC when they are not there yet.
    /// </summary>
    public static class AudioServices
    {
        public static void Register ()
        {
            // Registers only what is missing, so an instance registered earlier is kept and
            // repeated calls are harmless.
            if (!TinyIoCContainer.Current.CanResolve<SettingsManager> ())
                TinyIoCContainer.Current.Register (new SettingsManager ());
            if (!TinyIoCContainer.Current.CanResolve<LocalizationManager> ())
                TinyIoCContainer.Current.Register (new LocalizationManager ());
        }
    }

    /// <summary>
    /// A command the audio list runs (ICommand's Execute).
    /// </summary>
    public class AudioCommand<T>
    {
        readonly Action<T> _action;

        public AudioCommand (Action<T> action) { _action = action; }

        public void Execute (T parameter) => _action (parameter);
    }

    /// <summary>
    /// The audio list's view model: opens the flashcards or references of a lesson (or unit) in the list's mode.
    /// </summary>
    public class CourseViewModelV2
    {
        public static CourseViewModelV2 Instance { get; } = new CourseViewModelV2 ();

        public CourseViewModelV2 ()
        {
            SkipVOPressed = new AudioCommand<object> (o => TextToSpeechProvider.CancelSpeech ());
            // Only the active resource's top-level blocks are searched. An unknown GUID gives
            // null, and Open then does nothing.
            LessonPressed = new AudioCommand<string> (guid => Open (LearnModel.Current.ActiveResource.Blocks.FirstOrDefault (b => b.GUID == guid)));
            LessonPressedByPopup = new AudioCommand<LearnBlockV2> (Open);
        }

        public AudioCommand<object> SkipVOPressed { get; }
        public AudioCommand<string> LessonPressed { get; }
        public AudioCommand<LearnBlockV2> LessonPressedByPopup { get; }

        UIView _popupDisplay;
        /// <summary>
        /// Created once at screen size on first use, then reused.
        /// </summary>
        public UIView PopupDisplay => _popupDisplay ??= new UIView (UIScreen.MainScreen.Bounds);

        void Open (LearnBlockV2 block)
        {
            var list = AudioVC.Instance;
            if (block == null || list == null)
                return;
            UIViewController vc;
            // Reference mode lists the block's own references first, then its children's. Any
            // other mode opens the flashcards.
            if (list.ViewMode == StudyViewModeTypes.Reference)
                vc = new AudioReferenceVC (block.References.Concat (block.ChildReferences).ToList (), list);
            else
                vc = new AudioFlashcardVC (block.AllQuestions, list);
            // The tab bar's navigation controller is preferred so the pushed screen covers the
            // tabs. Otherwise the list's own is used.
            var nav = list.TabBarController?.NavigationController ?? list.NavigationController;
            nav.PushViewController (vc, true);
        }
    }

    public static class ViewMaster
    {
        /// <summary>The app's look: dark or light background as set</summary>
        public static void StyleViewController (UIViewController vc)
        {
            vc.View.BackgroundColor = AppGlobal.UseDarkTheme ? UIColor.Black : UIColor.White;
        }
    }

    public static class CourseManager
    {
        public static CourseSelection Current { get; } = new CourseSelection ();
    }

    public class CourseSelection
    {
        public CourseUnits Current { get; } = new CourseUnits ();

        public List<QuestionV2> Questions => AppSettings.SelectedCourse.Questions;
    }

    /// <summary>
    /// The active course's lessons, its units grouped by lesson, and the MKTS units.
    /// </summary>
    public class CourseUnits
    {
        /// <summary>
        /// A new list on every read. It is empty when there is no active resource.
        /// </summary>
        public List<LearnBlockV2> FilteredUnits => LearnModel.Current.ActiveResource?.Blocks.ToList () ?? new List<LearnBlockV2> ();

        /// <summary>
        /// Keyed by lesson name, and only lessons with children are included. Two such lessons with
        /// the same name make ToDictionary throw ArgumentException.
        /// </summary>
        public Dictionary<string, List<LearnBlockV2>> GroupedUnits =>
            FilteredUnits.Where (l => l.Children.Count > 0).ToDictionary (l => l.Name, l => l.Children.ToList ());

        public List<LearnBlockV2> MKTS1Units => LearnModel.Current.Mkts1Units;
        public List<LearnBlockV2> MKTS2Units => LearnModel.Current.Mkts2Units;
        public List<LearnBlockV2> MKTS3Units => LearnModel.Current.Mkts3Units;
    }

    public enum PopupCategoryTypes
    {
        Instructional
    }

    public class PopupDisplay
    {
        public bool ShowCancelButton { get; set; }
        public string Text { get; set; }
        public PopupCategoryTypes PopupCategory { get; set; }
        public UIAlertView FrameworkPopup { get; set; }
    }

    public static class AudioListExtensions
    {
        /// <summary>The label's text shrinks to fit its width</summary>
        public static void AdjustFontSizeToFit (this UILabel label)
        {
            label.AdjustsFontSizeToFitWidth = true;
        }

        public static void CenterHorizontallyInView (this UIView view, UIView container)
        {
            if (container == null)
                return;
            var frame = view.Frame;
            // Example: container 320 wide, view 100 wide gives X = 110. A null container leaves
            // the frame unchanged.
            frame.X = (container.Bounds.Width - frame.Width) / 2;
            view.Frame = frame;
        }
    }
}
