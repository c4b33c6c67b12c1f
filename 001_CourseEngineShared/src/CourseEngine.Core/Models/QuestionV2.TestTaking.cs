using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// The test screen's view of a question: its number in the test, its kind, its answer options and the
    /// response given
    /// </summary>
    public partial class QuestionV2
    {
        /// <summary>
        /// Built on the first read of ResponseOptions and kept until StartTest clears it, so later
        /// changes to AnswerChoices do not show before then.
        /// </summary>
        List<ResponseOption> _responseOptions;
        UserResponse _userResponse;

        /// <summary>
        /// The question's place in the test being taken (from 1)
        /// </summary>
        [Ignore, JsonIgnore]
        public int Number { get; set; } = 1;

        /// <summary>
        /// Answer choices win over a true/false answer. A question with neither is a flash card.
        /// </summary>
        [Ignore, JsonIgnore]
        public string QuestionType => AnswerChoices != null && AnswerChoices.Count > 0 ? "Multiple Choice" : TrueFalseAnswer != null ? "True/False" : "Flash Card";

        /// <summary>
        /// Feedback (the answer and its explanations) shows once the question is answered
        /// </summary>
        [Ignore, JsonIgnore]
        public string SelfGradeModeType => Status.PendingUserChoice != 0 ? "NO_ANSWER" : "ANSWER_FIRST";

        [Ignore, JsonIgnore]
        public string AnswerChoiceModeType => QuestionType;

        [Ignore, JsonIgnore]
        public string EstimationInputMask => null;

        [Ignore, JsonIgnore]
        public EstimationContentType EstimationContentType => EstimationContentType.String;

        [Ignore, JsonIgnore]
        public bool? DecorateElementsOnInput => false;

        [Ignore, JsonIgnore]
        public string NotePlayPoint => null;

        [Ignore, JsonIgnore]
        public int UserFavoriteLANDELINQuestionID => Status.Bookmarked ? 1 : 0;

        /// <summary>
        /// An empty list, never null, when there is no ReferenceId.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<string> References => string.IsNullOrEmpty(ReferenceId) ? new List<string>() : new List<string> { ReferenceId };

        /// <summary>
        /// Null when the status holds no note.
        /// </summary>
        [Ignore, JsonIgnore]
        public UserNote UserNote => Status.HasNotes ? new UserNote { Note = Status.UserNotes } : null;

        /// <summary>
        /// The answer options: the answer choices, or True and False
        /// </summary>
        [Ignore, JsonIgnore]
        public List<ResponseOption> ResponseOptions
        {
            get
            {
                if (_responseOptions == null)
                {
                    // Choice ids become the option ids. True and False take "1" and "2", so a
                    // PendingUserChoice of 1 selects True.
                    if (AnswerChoices != null && AnswerChoices.Count > 0)
                        _responseOptions = AnswerChoices.Select(a => new ResponseOption { ResponseID = a.Id.ToString(), ResponseText = a.Choice, ResponseExplanation = a.Explanation, ResponseCorrectness = a.IsCorrect }).ToList();
                    else if (TrueFalseAnswer != null)
                        _responseOptions = new List<ResponseOption>
                        {
                            new ResponseOption { ResponseID = "1", ResponseText = "True", ResponseExplanation = TrueFalseAnswer.Explanation, ResponseCorrectness = TrueFalseAnswer.IsTrue },
                            new ResponseOption { ResponseID = "2", ResponseText = "False", ResponseExplanation = TrueFalseAnswer.Explanation, ResponseCorrectness = !TrueFalseAnswer.IsTrue }
                        };
                    else
                        _responseOptions = new List<ResponseOption>();
                }
                // For single select, the selection is worked out again on every read from the
                // status: with PendingUserChoice 3, only option "3" is selected. Multiple select
                // keeps what callers set on the options.
                if (!IsMultipleSelectQuestion)
                    foreach (var o in _responseOptions)
                        o.UserSelected = o.ResponseID == Status.PendingUserChoice.ToString();
                return _responseOptions;
            }
        }

        [Ignore, JsonIgnore]
        public UserResponse UserResponse
        {
            get => _userResponse;
            set
            {
                if (value != null)
                {
                    // Status goes on first so that setting ResponseID again below can write
                    // PendingUserChoice. Without that, an ID set before the assignment would never
                    // reach the status.
                    value.Status = Status;
                    if (value.ResponseID != null)
                        value.ResponseID = value.ResponseID; // its setter hands the chosen ID on to the status
                }
                _userResponse = value;
            }
        }

        [Ignore, JsonIgnore]
        public List<UserResponse> UserResponses { get; set; }

        [Ignore, JsonIgnore]
        public bool IsMultipleSelectQuestion { get; set; }

        /// <summary>
        /// Whether the chosen answer is right (false when none is chosen)
        /// </summary>
        [Ignore, JsonIgnore]
        public bool? ResponseCorrect => ResponseOptions.Any(o => o.UserSelected && o.ResponseCorrectness == true);

        /// <summary>
        /// Starts the question afresh as the number-th of a test: its options built again, no response given
        /// </summary>
        public void StartTest(int number)
        {
            Number = number;
            // Clearing the options makes the next read rebuild them from the current choices. The
            // status's PendingUserChoice is left as it is, so for single select the rebuilt
            // options still show it selected.
            _responseOptions = null;
            _userResponse = null;
            UserResponses = null;
            IsMultipleSelectQuestion = false;
        }
    }

    public class UserResponse
    {
        /// <summary>
        /// Set by QuestionV2.UserResponse. While it is null, a ResponseID change stays on this
        /// response only.
        /// </summary>
        internal QuestionStatusV2 Status;
        string _responseId;
        public bool? BooleanResponse { get; set; }
        public DateTime? DateResponse { get; set; }
        public decimal? NumericResponse { get; set; }
        public string TextResponse { get; set; }
        public string EstimationResponse { get; set; }
        public string UserCheckMark { get; set; }
        /// <summary>The chosen answer, kept on the question's status (PendingUserChoice)</summary>
        public string ResponseID
        {
            get => _responseId;
            set
            {
                _responseId = value;
                // A null or non-numeric ID stores 0: "12" gives 12, "b" gives 0.
                if (Status != null)
                    Status.PendingUserChoice = int.TryParse(value, out var id) ? id : 0;
            }
        }
    }

    /// <summary>
    /// An answer option of a question: its AnswerChoice, or True/False
    /// </summary>
    public class ResponseOption
    {
        public string ResponseID { get; set; }
        public string ResponseText { get; set; }
        public string ResponseExplanation { get; set; }
        public bool? ResponseCorrectness { get; set; }
        public bool? ResponseCorrect => ResponseCorrectness;
        public bool UserSelected { get; set; }
        public double UserWeight { get; set; }
    }

    public enum EstimationContentType { String, Decimal, Integer }

    /// <summary>
    /// A user's note on a slide, reference or question
    /// </summary>
    public class UserNote
    {
        public string SlideId { get; set; }
        public string Note { get; set; }
        public string NotePlayPoint { get; set; }
        public string NoteText => Note;
    }
}
