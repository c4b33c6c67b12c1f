using System;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The flashcard screen's view of a question: its card number, whether it has notes, its favourite, and the card's
    /// state while the flashcards are shown (answer revealed, got or not); where the question lists jump to it.
    /// </summary>
    public partial class QuestionV2
    {
        /// <summary>
        /// Set once correct is assigned. From then on _correct stands, even when it is null.
        /// </summary>
        bool _marked;
        bool? _correct;

        /// <summary>
        /// The question's id as the screen shows it: lesson.unit.number
        /// </summary>
        [Ignore, JsonIgnore]
        public string DisplayId => GrandParentIndex + "." + ParentIndex + "." + SequenceNumber;

        [Ignore, JsonIgnore]
        public bool HasNotes => Status.HasNotes;

        [Ignore, JsonIgnore]
        public bool locked => false;

        /// <summary>
        /// A true/false question has no AnswerChoices, so it counts as unscored here too.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool Unscored => AnswerChoices == null || AnswerChoices.Count == 0;

        [Ignore, JsonIgnore]
        public bool Missed => Status.LastAttemptIncorrect > 0;

        [Ignore, JsonIgnore]
        public int favorite
        {
            // Any positive value bookmarks and zero or below clears it. HasNotes, Missed and
            // favorite all read Status, which must be set first.
            get => Bookmarked ? 1 : 0;
            set => Bookmarked = value > 0;
        }

        /// <summary>
        /// Whether the card was got; until the screen marks it, a card last marked missed stands as not correct
        /// </summary>
        [Ignore, JsonIgnore]
        public bool? correct
        {
            // For example, a card never marked with LastAttemptIncorrect at 2 gives false. A card
            // marked null gives null however the last attempt went.
            get => _marked ? _correct : (Missed ? false : (bool?)null);
            set
            {
                _marked = true;
                _correct = value;
            }
        }

        /// <summary>
        /// Where the card stands: -1 its answer hidden, 0 its answer shown, 1 shown and marked
        /// </summary>
        [Ignore, JsonIgnore]
        public int AnswerState { get; set; } = -1;

        /// <summary>
        /// Where app://jump takes a question: the question itself, by its id
        /// </summary>
        [Ignore, JsonIgnore]
        public JumpTarget Block => new JumpTarget { NavigationOrder = Uri.EscapeDataString(Id) };

        [Ignore, JsonIgnore]
        public string UnitType => "question";
    }

    public class JumpTarget
    {
        public string NavigationOrder { get; set; }
    }
}
