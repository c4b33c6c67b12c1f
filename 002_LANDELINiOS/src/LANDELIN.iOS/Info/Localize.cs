using System.Collections.Generic;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The app's English texts by their keys
    /// </summary>
    public static class Strings
    {
        static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "LabelClose", "Close" },
            { "CTSettings", "Settings" },
            { "LabelResetRemovesStudyHistory", "Reset study progress" },
            { "LabelResetRemovesExamResults", "Reset test results" },
            { "LabelClearQuestionsNotesOnReset", "Clear notes on questions" },
            { "LabelClearSlidesNotesOnReset", "Clear notes on slides" },
            { "LabelClearRefsNotesOnReset", "Clear notes on references" },
            { "LabelClearQuestionsFavOnReset", "Clear favorites on questions" },
            { "LabelClearSlidesFavOnReset", "Clear favorites on slides" },
            { "LabelClearRefsFavOnReset", "Clear favorites on references" },
            { "BtnReset", "Reset" },
            { "BtnPopupStyle", "Popup Style" },
            { "AlertStudyModeOn", "Turn off the study timer before resetting." },
            { "AlertResetConfirmTitle", "Reset" },
            { "AlertResetConfirmMessage", "Clear the chosen progress, notes and favorites?" },
            { "LabelYes", "Yes" },
            { "LabelNo", "No" },
            { "LabelCancel", "Cancel" }
        };

        /// <summary>
        /// The text of a key (the key itself when it has none)
        /// </summary>
        public static string Localize(string key) => Texts.TryGetValue(key, out var text) ? text : key;
    }

    public partial class ReadMeVC
    {
        static string Localize(string key) => Strings.Localize(key);
    }
}

namespace CourseEngine.Core.Helpers
{
    /// <summary>
    /// The question list and custom test screens' texts by their keys
    /// </summary>
    public static class StringsHelper
    {
        static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            { "NAVBAR_TITLE_SR", "Search Questions" },
            { "Slidemenu_cmd_Back", "Back" },
            { "DIRECTORY_TAB_FLAGGED_ITEMS_CAP", "Flagged Questions" },
            { "SLIDE_TITLE_NOF", "No Flagged Questions in this course" },
            { "SLIDE_MENU_BTN_MF", "Test Flagged Questions" }
        };

        public static string Translate(string key, string fallback) => Strings.TryGetValue(key, out string text) ? text : fallback;
    }
}
