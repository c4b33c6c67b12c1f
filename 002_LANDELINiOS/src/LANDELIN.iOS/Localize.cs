/*
 * Looks up the app's English texts in one static table by key, falling back first to a caller's
 * default and then to the key itself. ReadMeVC and the course engine's StringsHelper both forward
 * to this same lookup.
 */
using System.Collections.Generic;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The app's English texts by their keys
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Keys are matched case-sensitively and may hold spaces or dots. The collection
        /// initializer calls Add, so a repeated key throws when the class is first used, and a null
        /// key passed to Localize throws from the dictionary.
        /// </summary>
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
            { "LabelCancel", "Cancel" },
            { "Label_Back", "Back" },
            { "Label_FlaggedSlides", "Flagged Slides" },
            { "SaveFavorite", "Save Favorite" },
            { "RemoveFavorite", "Remove Favorite" },
            { "XDLG_UNAB", "Unable to load the page." },
            { "XDLG_TRYL", "Please try again later." },
            { "NAVBAR_TITLE_SR", "Search Questions" },
            { "Slidemenu_cmd_Back", "Back" },
            { "DIRECTORY_TAB_FLAGGED_ITEMS_CAP", "Flagged Questions" },
            { "SLIDE_TITLE_NOF", "No Flagged Questions in this course" },
            { "SLIDE_MENU_BTN_MF", "Test Flagged Questions" },
            { "InstructionalPopupFullscreen Player", "The full screen player plays the unit's narration without the slides." },
            { "InstructionalPopupTablet Preview Only", "This preview is only available on a tablet." },
            { "empty.chapter", "" },
            { "empty.section", "" },
            { "empty.slide", "<p>There is no slide to narrate here.</p>" },
            { "empty.slide.note0", "There is no slide to narrate here." },
            { "empty.slide.note1", "" },
            { "empty.slide.note2", "" }
        };

        /// <summary>
        /// The text of a key (the fallback, or the key itself, when it has none)
        /// </summary>
        public static string Localize(string key, string fallback = null) => Texts.TryGetValue(key, out var text) ? text : fallback ?? key;
    }

    public partial class ReadMeVC
    {
        /// <summary>
        /// Passes no fallback, so a key missing from the table comes back unchanged: "Foo" gives
        /// "Foo".
        /// </summary>
        static string Localize(string key) => Strings.Localize(key);
    }
}

namespace CourseEngine.Core.Helpers
{
    public static class StringsHelper
    {
        /// <summary>
        /// A present key wins even when its text is empty: Translate("empty.chapter", "Chapter")
        /// gives "", because TryGetValue still succeeds, while Translate("Missing", "Chapter")
        /// gives "Chapter".
        /// </summary>
        public static string Translate(string key, string fallback) => LANDELIN.iOS.Strings.Localize(key, fallback);
    }
}
