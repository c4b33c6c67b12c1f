/*
 * Holds process-wide settings as static members of a partial class. Plain public flags such as
 * IsExternal are read and assigned directly. The study and display options are properties whose
 * getters read a matching ...Value object, and whose setters write the new value into that object
 * and then log it through Log.Current with the value attached. Setters log on every assignment,
 * even one that repeats the current value, since no comparison is made. DefaultFontSize is
 * computed from UseLargeFonts each time it is read, not stored.
 */
using System.Runtime.CompilerServices;
using CourseEngine.Core.Managers.Logging;

namespace CourseEngine.Core
{
    /// <summary>
    /// A general place to store any global settings or properties.
    /// </summary>
    public partial class AppGlobal
    {
        /// <summary>
        /// Plain static field with no logging or backing object, so it starts false. On Android,
        /// iOS and backend builds, AppletManager.Init reads it and skips adding the built-in
        /// applets when it is true.
        /// </summary>
        public static bool IsExternal;
        /// <summary>
        /// Like IsExternal, these flags start false and change only by direct assignment, with
        /// nothing logged.
        /// </summary>
        public static bool IsCounty;
        public static bool IsDemo;
        public static bool Active;
        public static bool IsTablet;

        private static int _masteredQuestionCutoff;
        private static bool _instantGrade = false;
        private static bool _shuffleQuestions = false;
        private static bool _showHints = false;
        private static bool _useDarkTheme = false;
        private static bool _useLargeFonts = false;
        private static int _studyRate;

        /// <summary>
        /// The getter reads MasteredQuestionCutoffValue rather than the private field. The setter
        /// assigns the field, then the Value object, then logs, so the log reports the value just
        /// set. There is no range check, so zero or a negative number is stored as given.
        /// </summary>
        public static int MasteredQuestionCutoff {
            // NoInlining is on every accessor in the class, so each get and set runs as its own
            // method call instead of being folded into the caller.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => MasteredQuestionCutoffValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _masteredQuestionCutoff = value;
                MasteredQuestionCutoffValue.Value = _masteredQuestionCutoff;
                Log.Current.Information("Mastered Question Cutoff changed.", new { masteredQuestionsCutoff = _masteredQuestionCutoff });
            }
        }
        public static bool InstantGradeQuestions {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => InstantGradeQuestionsValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _instantGrade = value;
                InstantGradeQuestionsValue.Value = _instantGrade;
                Log.Current.Information("Instant Grade Questions changed.", new { instantGradeQuestions = _instantGrade });
            }
        }
        public static bool ShuffleQuestions {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => ShuffleQuestionsValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _shuffleQuestions = value;
                ShuffleQuestionsValue.Value = _shuffleQuestions;
                Log.Current.Information("Shuffle Questions changed.", new { shuffleQuestions = _shuffleQuestions });
            }
        }
        /// <summary>
        /// Unlike the properties above, this one keeps no private copy. The setter writes straight
        /// into ShuffleAudioValue, and the logged value is read back from it after the write.
        /// </summary>
        public static bool ShuffleAudio {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => ShuffleAudioValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ShuffleAudioValue.Value = value;
                Log.Current.Information("Shuffle Audio changed.", new { shuffleAudio = ShuffleAudioValue.Value });
            }
        }
        /// <summary>
        /// Follows the ShuffleAudio pattern, with no private field and the logged value read back
        /// from ShowNavBarValue.
        /// </summary>
        public static bool ShowNavBar {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => ShowNavBarValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ShowNavBarValue.Value = value;
                Log.Current.Information("Show Nav Bar changed.", new { showNavBar = ShowNavBarValue.Value });
            }
        }
        public static bool ShowHints {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => ShowHintsValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _showHints = value;
                ShowHintsValue.Value = _showHints;
                Log.Current.Information("Show Hints changed.", new { showHints = _showHints });
            }
        }
        public static bool UseDarkTheme {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => UseDarkThemeValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _useDarkTheme = value;
                UseDarkThemeValue.Value = _useDarkTheme;
                Log.Current.Information("Use Dark Theme Changed.", new { useDarkTheme = _useDarkTheme });
            }
        }
        public static bool UseLargeFonts {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => UseLargeFontsValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _useLargeFonts = value;
                UseLargeFontsValue.Value = _useLargeFonts;
                Log.Current.Information("Use Large Fonts Changed.", new { useLargeFonts = _useLargeFonts });
            }
        }

        /// <summary>
        /// Derived on each read: with UseLargeFonts true it returns "14", otherwise "12". The
        /// result is a string, not a number.
        /// </summary>
        public static string DefaultFontSize { [MethodImpl(MethodImplOptions.NoInlining)] get => UseLargeFonts ? "14" : "12"; }

        /// <summary>
        /// AutoShowAnswers and AdvancedStudyMode below also follow the ShuffleAudio pattern, with
        /// no private field and the log reading the Value object back.
        /// </summary>
        public static bool AutoShowAnswers {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => AutoShowAnswersValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                AutoShowAnswersValue.Value = value;
                Log.Current.Information("Auto Show Answers Changed.", new { isAutoShowAnswers = AutoShowAnswersValue.Value });
            }
        }

        public static bool AdvancedStudyMode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => AdvancedStudyModeValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                AdvancedStudyModeValue.Value = value;
                Log.Current.Information("Advanced Study Mode Changed.", new { isAdvancedsStudyMode = AdvancedStudyModeValue.Value });
            }
        }

        /// <summary>
        /// An int like MasteredQuestionCutoff. No range check is made, so any value, including zero
        /// or a negative one, is stored and logged unchanged.
        /// </summary>
        public static int StudyRate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => StudyRateValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _studyRate = value;
                StudyRateValue.Value = _studyRate;
                Log.Current.Information("Advanced Rate changed.", new { studyRate = _studyRate });
            }
        }

        /// <summary>
        /// Public constructor with an empty body. Every member declared above is static, so an
        /// instance holds none of these settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppGlobal()
        {
        }
    }
}
