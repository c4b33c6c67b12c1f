using CourseEngine.Core.Extensions;
using SQLite;
using Newtonsoft.Json;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// What the narrated flashcards (AudioFlashcardVC) read of a question: its card's layout and group, its name
    /// (unit) and tags (lesson), the question's and the answer's spoken text.
    /// </summary>
    public partial class QuestionV2
    {
        /// <summary>
        /// An image on the flashcard, or on the question when the flashcard has none, makes an
        /// image front. Only the two Front_ layouts come from here.
        /// </summary>
        [Ignore, JsonIgnore]
        public SlideLayout Layout => string.IsNullOrEmpty(Flashcard?.ImageUrl ?? ImageUrl) ? SlideLayout.Front_Text : SlideLayout.Front_Image;

        /// <summary>
        /// Questions on the same flashcard share its group. A question without a flashcard is a
        /// group of its own.
        /// </summary>
        [Ignore, JsonIgnore]
        public string GroupId => Flashcard?.Id ?? Id;

        [Ignore, JsonIgnore]
        public string Name => ParentName ?? "";

        [Ignore, JsonIgnore]
        public string Tags => GrandParentName ?? "";

        /// <summary>The card's front: the question</summary>
        [Ignore, JsonIgnore]
        public SpokenText Question => new SpokenText((Flashcard?.HTML ?? Html).StripHtml());

        /// <summary>The card's back: the answer</summary>
        [Ignore, JsonIgnore]
        public SpokenText Answer => new SpokenText(Flashcard?.Answer.StripHtml() ?? "");
    }

    /// <summary>
    /// One side of a card as it is read aloud
    /// </summary>
    public class SpokenText
    {
        public SpokenText(string text)
        {
            // A null text reads as empty, so Text is never null.
            Text = text ?? "";
        }

        public string Text { get; }
    }

    /// <summary>
    /// The layout of a flashcard's side
    /// </summary>
    public enum SlideLayout
    {
        Front_Text,
        Front_Image,
        Back_Text,
        Back_Image,
        Back_to_top,
        Post
    }
}
