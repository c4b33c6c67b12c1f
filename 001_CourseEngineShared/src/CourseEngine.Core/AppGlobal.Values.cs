/*
 * A typed wrapper over Xamarin.Essentials Preferences, plus the keys and defaults of the main
 * study settings. A read asks Preferences for the key and gets the default when the key is
 * missing; a write stores the value at once.
 */
using Xamarin.Essentials;

namespace CourseEngine.Core
{
    public partial class AppGlobal
    {
        /// <summary>
        /// A stored setting: kept in the app's preferences under its key.
        /// </summary>
        public class SettingValue<T>
        {
            readonly string _key;
            readonly T _default;

            public SettingValue(string key, T defaultValue)
            {
                _key = key;
                _default = defaultValue;
            }

            public T Value
            {
                get
                {
                    // T is checked at run time: bool uses the bool overload, and every other T is
                    // cast through int. This makes bool and int the only types the wrapper can
                    // hold, which matches every field declared in this class.
                    if (typeof(T) == typeof(bool))
                        return (T)(object)Preferences.Get(_key, (bool)(object)_default);
                    return (T)(object)Preferences.Get(_key, (int)(object)_default);
                }
                set
                {
                    // The setter matches on the value instead of on typeof(T): a bool goes to the
                    // bool overload, and anything else is unboxed as an int.
                    if (value is bool b)
                        Preferences.Set(_key, b);
                    else
                        Preferences.Set(_key, (int)(object)value);
                }
            }
        }

        /// <summary>
        /// MasteredQuestionCutoff defaults to 3 and StudyRate defaults to 1. Among the bool
        /// settings here, ShowNavBar is the only one that defaults to true.
        /// </summary>
        static readonly SettingValue<int> MasteredQuestionCutoffValue = new SettingValue<int>("MasteredQuestionCutoff", 3);
        static readonly SettingValue<bool> InstantGradeQuestionsValue = new SettingValue<bool>("InstantGradeQuestions", false);
        static readonly SettingValue<bool> ShuffleQuestionsValue = new SettingValue<bool>("ShuffleQuestions", false);
        static readonly SettingValue<bool> ShuffleAudioValue = new SettingValue<bool>("ShuffleAudio", false);
        static readonly SettingValue<bool> ShowNavBarValue = new SettingValue<bool>("ShowNavBar", true);
        static readonly SettingValue<bool> ShowHintsValue = new SettingValue<bool>("ShowHints", false);
        static readonly SettingValue<bool> UseDarkThemeValue = new SettingValue<bool>("UseDarkTheme", false);
        static readonly SettingValue<bool> UseLargeFontsValue = new SettingValue<bool>("UseLargeFonts", false);
        static readonly SettingValue<bool> AutoShowAnswersValue = new SettingValue<bool>("AutoShowAnswers", false);
        static readonly SettingValue<bool> AdvancedStudyModeValue = new SettingValue<bool>("AdvancedStudyMode", false);
        static readonly SettingValue<int> StudyRateValue = new SettingValue<int>("StudyRate", 1);
    }
}
