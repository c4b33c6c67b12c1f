/*
 * Ten stored settings that back the study timer and the choices of what a reset clears. Each
 * property reads and writes its SettingValue, so every get and set goes straight to the app's
 * preferences under the key given here. Nothing is cached in the class, and a change is stored as
 * soon as it is set.
 */
namespace CourseEngine.Core
{
    /// <summary>
    /// The settings of the Settings screen that AppGlobal did not hold: the study timer and what Reset clears.
    /// </summary>
    public partial class AppGlobal
    {
        /// <summary>
        /// The timer is off until it is turned on, because the getter returns this false default
        /// while nothing is stored under "StudyTimerEnabled".
        /// </summary>
        static readonly SettingValue<bool> StudyTimerEnabledValue = new SettingValue<bool>("StudyTimerEnabled", false);
        /// <summary>
        /// The 30-minute default applies only while no value is stored. The setter keeps whatever
        /// number it is given, with no range check, so zero or a negative number is stored as it
        /// stands.
        /// </summary>
        static readonly SettingValue<int> StudyTimerValue = new SettingValue<int>("StudyTimer", 30);
        /// <summary>
        /// All eight reset flags default to false, so nothing is selected for clearing until a flag
        /// is set. Stored choices are found by these key strings, so renaming a key makes its saved
        /// choice read back as the default.
        /// </summary>
        static readonly SettingValue<bool> ResetStudyProgressValue = new SettingValue<bool>("ResetStudyProgress", false);
        static readonly SettingValue<bool> ResetTestResultsValue = new SettingValue<bool>("ResetTestResults", false);
        static readonly SettingValue<bool> ResetQuestionNotesValue = new SettingValue<bool>("ResetQuestionNotes", false);
        static readonly SettingValue<bool> ResetSlideNotesValue = new SettingValue<bool>("ResetSlideNotes", false);
        static readonly SettingValue<bool> ResetReferenceNotesValue = new SettingValue<bool>("ResetReferenceNotes", false);
        static readonly SettingValue<bool> ResetQuestionFavoritesValue = new SettingValue<bool>("ResetQuestionFavorites", false);
        static readonly SettingValue<bool> ResetSlideFavoritesValue = new SettingValue<bool>("ResetSlideFavorites", false);
        static readonly SettingValue<bool> ResetReferenceFavoritesValue = new SettingValue<bool>("ResetReferenceFavorites", false);

        public static bool StudyTimerEnabled { get => StudyTimerEnabledValue.Value; set => StudyTimerEnabledValue.Value = value; }

        /// <summary>
        /// The study timer's minutes
        /// </summary>
        public static int StudyTimer { get => StudyTimerValue.Value; set => StudyTimerValue.Value = value; }

        /// <summary>
        /// Each flag only stores a bool. Reading or setting one clears nothing by itself.
        /// </summary>
        public static bool ResetStudyProgress { get => ResetStudyProgressValue.Value; set => ResetStudyProgressValue.Value = value; }
        public static bool ResetTestResults { get => ResetTestResultsValue.Value; set => ResetTestResultsValue.Value = value; }
        public static bool ResetQuestionNotes { get => ResetQuestionNotesValue.Value; set => ResetQuestionNotesValue.Value = value; }
        public static bool ResetSlideNotes { get => ResetSlideNotesValue.Value; set => ResetSlideNotesValue.Value = value; }
        public static bool ResetReferenceNotes { get => ResetReferenceNotesValue.Value; set => ResetReferenceNotesValue.Value = value; }
        public static bool ResetQuestionFavorites { get => ResetQuestionFavoritesValue.Value; set => ResetQuestionFavoritesValue.Value = value; }
        public static bool ResetSlideFavorites { get => ResetSlideFavoritesValue.Value; set => ResetSlideFavoritesValue.Value = value; }
        public static bool ResetReferenceFavorites { get => ResetReferenceFavoritesValue.Value; set => ResetReferenceFavoritesValue.Value = value; }
    }
}
