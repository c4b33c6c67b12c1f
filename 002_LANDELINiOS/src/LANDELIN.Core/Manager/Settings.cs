using CourseEngine.Core;
using CourseEngine.Core.Messages;
using TinyIoC;
using TinyMessenger;
using UIKit;

namespace LANDELIN.Core.Manager
{
    /// <summary>
    /// Off is first, so default(UIBool) is Off. IsNullOrEmpty is true for every value but On.
    /// </summary>
    public enum UIBool
    {
        Off,
        On
    }

    public static class UIBoolExtensions
    {
        /// <summary>
        /// No value chosen (off)
        /// </summary>
        public static bool IsNullOrEmpty(this UIBool value) => value != UIBool.On;

        /// <summary>
        /// true maps to On, false to Off.
        /// </summary>
        internal static UIBool ToUIBool(this bool value) => value ? UIBool.On : UIBool.Off;
    }

    /// <summary>
    /// The settings screen's font choice (its segment)
    /// </summary>
    public enum FontSelection
    {
        Standard,
        Larger
    }

    /// <summary>
    /// The study rate (AppGlobal.StudyRate), as the settings screen's segment lists it
    /// </summary>
    public enum RateConstantSelection
    {
        Slow,
        Normal,
        Fast
    }

    /// <summary>
    /// The settings screen's settings: AppGlobal's values as switches
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Each switch reads and writes AppGlobal directly, with no copy kept here. A setter stores
        /// true only for On.
        /// </summary>
        public static UIBool AutoShowAnswers { get => AppGlobal.AutoShowAnswers.ToUIBool(); set => AppGlobal.AutoShowAnswers = value == UIBool.On; }
        public static UIBool DarkTheme { get => AppGlobal.UseDarkTheme.ToUIBool(); set => AppGlobal.UseDarkTheme = value == UIBool.On; }
        public static UIBool SystemFont { get => AppGlobal.UseLargeFonts.ToUIBool(); set => AppGlobal.UseLargeFonts = value == UIBool.On; }
        public static UIBool StudyTimerEnabled { get => AppGlobal.StudyTimerEnabled.ToUIBool(); set => AppGlobal.StudyTimerEnabled = value == UIBool.On; }
        /// <summary>
        /// Read-only here.
        /// </summary>
        public static int StudyTimer => AppGlobal.StudyTimer;
        /// <summary>
        /// The cast relies on StudyRate following the enum's order: 0 Slow, 1 Normal, 2 Fast.
        /// Neither cast checks the range, so another int becomes an unnamed enum value.
        /// </summary>
        public static RateConstantSelection StudyRateConstant { get => (RateConstantSelection)AppGlobal.StudyRate; set => AppGlobal.StudyRate = (int)value; }

        /// <summary>
        /// The reset switches only choose what ResetProgress clears. Setting one clears nothing by
        /// itself.
        /// </summary>
        public static UIBool ResetStudyProgress { get => AppGlobal.ResetStudyProgress.ToUIBool(); set => AppGlobal.ResetStudyProgress = value == UIBool.On; }
        public static UIBool ResetExamProgress { get => AppGlobal.ResetTestResults.ToUIBool(); set => AppGlobal.ResetTestResults = value == UIBool.On; }
        public static UIBool ResetQuestionNote { get => AppGlobal.ResetQuestionNotes.ToUIBool(); set => AppGlobal.ResetQuestionNotes = value == UIBool.On; }
        public static UIBool ResetSlideNote { get => AppGlobal.ResetSlideNotes.ToUIBool(); set => AppGlobal.ResetSlideNotes = value == UIBool.On; }
        public static UIBool ResetReferenceNote { get => AppGlobal.ResetReferenceNotes.ToUIBool(); set => AppGlobal.ResetReferenceNotes = value == UIBool.On; }
        public static UIBool ResetQuestionFavorite { get => AppGlobal.ResetQuestionFavorites.ToUIBool(); set => AppGlobal.ResetQuestionFavorites = value == UIBool.On; }
        public static UIBool ResetSlideFavorite { get => AppGlobal.ResetSlideFavorites.ToUIBool(); set => AppGlobal.ResetSlideFavorites = value == UIBool.On; }
        public static UIBool ResetReferenceFavorite { get => AppGlobal.ResetReferenceFavorites.ToUIBool(); set => AppGlobal.ResetReferenceFavorites = value == UIBool.On; }
    }

    /// <summary>
    /// The course's side of the settings: the message hub and resetting through LearnModel
    /// </summary>
    public static class CourseContext
    {
        /// <summary>
        /// Resolved from the container on every access.
        /// </summary>
        public static ITinyMessengerHub MessageHub => TinyIoCContainer.Current.Resolve<ITinyMessengerHub>();

        /// <summary>
        /// Clears what the settings chose, through LearnModel, and publishes ProgressResetMessage;
        /// false (nothing cleared) while the study timer runs
        /// </summary>
        public static bool ResetProgress()
        {
            // The early return comes before any clearing. While the timer runs, nothing is cleared
            // and no message is published.
            if (Settings.StudyTimerEnabled == UIBool.On)
                return false;

            // Each switch clears its part independently, in the order listed.
            var model = LearnModel.Current;
            if (Settings.ResetStudyProgress == UIBool.On)
                model.ClearStudyProgress();
            if (Settings.ResetExamProgress == UIBool.On)
                model.ClearTestResults();
            if (Settings.ResetQuestionNote == UIBool.On)
                model.ClearAllQuestionNotes();
            if (Settings.ResetSlideNote == UIBool.On)
                model.ClearAllSlideNotes();
            if (Settings.ResetReferenceNote == UIBool.On)
                model.ClearAllReferenceNotes();
            if (Settings.ResetQuestionFavorite == UIBool.On)
                model.ClearAllQuestionBookmarks();
            if (Settings.ResetSlideFavorite == UIBool.On)
                model.ClearAllSlideBookmarks();
            if (Settings.ResetReferenceFavorite == UIBool.On)
                model.ClearAllReferenceBookmarks();

            // Published after a reset even when no switch was On and nothing was cleared.
            MessageHub.Publish(new ProgressResetMessage());
            return true;
        }

        /// <summary>
        /// While the study timer runs the screen stays on
        /// </summary>
        public static void OnStudyTimerChanged()
        {
            // Must be called after StudyTimerEnabled changes, because the idle timer does not
            // follow the switch on its own. true keeps the screen from locking.
            UIApplication.SharedApplication.IdleTimerDisabled = Settings.StudyTimerEnabled == UIBool.On;
        }
    }

    /// <summary>
    /// The progress kept on this device
    /// </summary>
    public static class ProgressManager
    {
        /// <summary>
        /// Whether this device was just joined to progress kept elsewhere: no progress sync runs here, so only
        /// a stored "NewDevice" preference says so
        /// </summary>
        public static bool IsNewDevice() => Xamarin.Essentials.Preferences.Get("NewDevice", false);
    }
}

namespace LANDELIN.iOS
{
    public partial class SettingsVC
    {
        static string Localize(string key) => Strings.Localize(key);
    }
}
