/*
 * Holds one course question as a flat record: where it sits under content, lesson, unit and slide
 * IDs, its text and media, up to five answer choices each with an optional image and explanation,
 * editorial and trash state, and assorted counters. Members marked [DataMember] make up the data
 * contract. Hints, the three HTML-handling flags and the lettered AnswerChoiceA–D aliases have no
 * such attribute and stay outside it. Two read-only properties build markup from the same private
 * fields. QuestionWithAnswerChoicesText renders the question and its non-empty choices. AnswerKey
 * renders the correct letter and the explanations with the same A–E letters, ending in blank
 * lines.
 */
using CourseEngine.Core.Extensions;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public class Question
    {
        /// <summary>
        /// Every string field starts as an empty string rather than null, so a new instance renders
        /// no choices, images or explanations until setters fill them; the setters accept null as
        /// well.
        /// </summary>
        private string _contentID  = "";
        private string _lessonID = "";
        private string _unitID  = "";
        private string _slideID = "";
        private string _id = "";
        private int _sequenceNumber = 0;
        /// <summary>
        /// A new question defaults to text-only media and a multiple-choice answer type.
        /// </summary>
        private MediaTypes _mediaType = MediaTypes.TextOnly;
        private string _html = "";
        private string _text = "";
        private string _hints = "";
        private int _imageHeight;
        private string _imageUrl = "";
        private string _audioUrl = "";
        private string _videoUrl = "";

        /// <summary>
        /// The choice, image and explanation fields form five parallel slots matched by number:
        /// slot n is shown as the nth letter A–E and is what CorrectChoice value n points to.
        /// </summary>
        private AnswerTypes _answerType = AnswerTypes.MultipleChoice;
        private string _answerChoice1 = "";
        private string _answerChoice2 = "";
        private string _answerChoice3 = "";
        private string _answerChoice4 = "";
        private string _answerChoice5 = "";
        private string _answerImageUrl1 = "";
        private string _answerImageUrl2 = "";
        private string _answerImageUrl3 = "";
        private string _answerImageUrl4 = "";
        private string _answerImageUrl5 = "";
        private string _answerExplanation1 = "";
        private string _answerExplanation2 = "";
        private string _answerExplanation3 = "";
        private string _answerExplanation4 = "";
        private string _answerExplanation5 = "";

        //0 = none correct, 1-5 correct answer
        private int _correctChoice = 0;
        private int _difficultyLevel = 0;
        private bool _hidden = false;
        private bool _editorApproved = false;
        private string _editorComment = "";

        private bool _isInTrash = false;
        /// <summary>
        /// DeleteDate starts at DateTime.MinValue rather than a real time, and nothing in this
        /// class keeps it in step with IsInTrash.
        /// </summary>
        private DateTime _deleteDate = DateTime.MinValue;
        private bool _cannotRestore = false;
        private bool _isReadOnly = false;
        private string _xmlData = "";

        private string _lessonName = "";
        private int _lessonSequenceNumber = 0;
        private string _unitName = "";
        private int _unitSequenceNumber = 0;
        private int _rtmShownCount = 0;
        private int _mkts = 0;

        /// <summary>
        /// These three rendering flags default to true and are not data members, so a data-contract
        /// copy of the question does not carry their values.
        /// </summary>
        private bool _stripHtml = true;
        private bool _addPara = true;
        private bool _convertPara = true;

        private int _rtmIncorrect = 0;
        private string _rtmFlagged = "";
        private string _notes = "";

        [DataMember]
        public bool IsInTrash { get => _isInTrash; set => _isInTrash = value; }
        [DataMember]
        public MediaTypes MediaType { get => _mediaType; set => _mediaType = value; }
        [DataMember]
        public string AudioUrl { get => _audioUrl; set => _audioUrl = value; }
        [DataMember]
        public bool Hidden { get => _hidden; set => _hidden = value; }
        [DataMember]
        public string ID { get => _id; set => _id = value; }
        [DataMember]
        public string ContentID { get => _contentID; set => _contentID = value; }
        [DataMember]
        public string ImageUrl { get => _imageUrl; set => _imageUrl = value; }
        [DataMember]
        public int ImageHeight { get => _imageHeight; set => _imageHeight = value; }

        [DataMember]
        public int SequenceNumber { get => _sequenceNumber; set => _sequenceNumber = value; }
        [DataMember]
        public string HTML { get => _html; set => _html = value; }
        [DataMember]
        public string Text { get => _text; set => _text = value; }
        /// <summary>
        /// Hints has a setter but no [DataMember], so the data contract neither writes nor reads
        /// it.
        /// </summary>
        public string Hints { get => _hints; set => _hints = value; }
        [DataMember]
        public string UnitID { get => _unitID; set => _unitID = value; }
        [DataMember]
        public string VideoUrl { get => _videoUrl; set => _videoUrl = value; }
        [DataMember]
        public string LessonID { get => _lessonID; set => _lessonID = value; }
        [DataMember]
        public string SlideID { get => _slideID; set => _slideID = value; }
        [DataMember]
        public int CorrectChoice { get => _correctChoice; set => _correctChoice = value; }
        [DataMember]
        public int DifficultyLevel { get => _difficultyLevel; set => _difficultyLevel = value; }
        [DataMember]
        public bool EditorApproved { get => _editorApproved; set => _editorApproved = value; }
        [DataMember]
        public string EditorComment { get => _editorComment; set => _editorComment = value; }

        [DataMember]
        public AnswerTypes AnswerType { get => _answerType; set => _answerType = value; }
        /// <summary>
        /// AnswerChoiceA–D read the same fields as AnswerChoice1–4 but have no setter and no
        /// [DataMember], so changes must go through the numbered properties; there is no E alias,
        /// so the fifth choice is reachable only as AnswerChoice5.
        /// </summary>
        public string AnswerChoiceA { get { return _answerChoice1; } }
        public string AnswerChoiceB { get { return _answerChoice2; } }
        public string AnswerChoiceC { get { return _answerChoice3; } }
        public string AnswerChoiceD { get { return _answerChoice4; } }
        [DataMember]
        public string AnswerChoice1 { get => _answerChoice1; set => _answerChoice1 = value; }
        [DataMember]
        public string AnswerChoice2 { get => _answerChoice2; set => _answerChoice2 = value; }
        [DataMember]
        public string AnswerChoice3 { get => _answerChoice3; set => _answerChoice3 = value; }
        [DataMember]
        public string AnswerChoice4 { get => _answerChoice4; set => _answerChoice4 = value; }
        [DataMember]
        public string AnswerChoice5 { get => _answerChoice5; set => _answerChoice5 = value; }
        [DataMember]
        public string AnswerImageUrl1 { get => _answerImageUrl1; set => _answerImageUrl1 = value; }
        [DataMember]
        public string AnswerImageUrl2 { get => _answerImageUrl2; set => _answerImageUrl2 = value; }
        [DataMember]
        public string AnswerImageUrl3 { get => _answerImageUrl3; set => _answerImageUrl3 = value; }
        [DataMember]
        public string AnswerImageUrl4 { get => _answerImageUrl4; set => _answerImageUrl4 = value; }
        [DataMember]
        public string AnswerImageUrl5 { get => _answerImageUrl5; set => _answerImageUrl5 = value; }
        [DataMember]
        public string AnswerExplanation1 { get => _answerExplanation1; set => _answerExplanation1 = value; }
        [DataMember]
        public string AnswerExplanation2 { get => _answerExplanation2; set => _answerExplanation2 = value; }
        [DataMember]
        public string AnswerExplanation3 { get => _answerExplanation3; set => _answerExplanation3 = value; }
        [DataMember]
        public string AnswerExplanation4 { get => _answerExplanation4; set => _answerExplanation4 = value; }
        [DataMember]
        public string AnswerExplanation5 { get => _answerExplanation5; set => _answerExplanation5 = value; }
        [DataMember]
        public DateTime DeleteDate { get => _deleteDate; set => _deleteDate = value; }
        [DataMember]
        public bool CannotRestore { get => _cannotRestore; set => _cannotRestore = value; }
        [DataMember]
        public bool IsReadOnly { get => _isReadOnly; set => _isReadOnly = value; }
        [DataMember]
        public string XmlData { get => _xmlData; set => _xmlData = value; }
        [DataMember]
        public string LessonName { get => _lessonName; set => _lessonName = value; }
        [DataMember]
        public int LessonSequenceNumber { get => _lessonSequenceNumber; set => _lessonSequenceNumber = value; }
        [DataMember]
        public string UnitName { get => _unitName; set => _unitName = value; }
        [DataMember]
        public int UnitSequenceNumber { get => _unitSequenceNumber; set => _unitSequenceNumber = value; }

        [DataMember]
        public int RTMShownCount { get => _rtmShownCount; set => _rtmShownCount = value; }
        /// <summary>
        /// The [DataMember] here applies to MKTS; the comment line between them does not detach it.
        /// </summary>
        [DataMember]
        //missed top scores
        public int MKTS { get => _mkts; set => _mkts = value; }


        //Not in database
        //Indicates that we should strip HTML elements from title and answers in browser mode
        public bool StripHtml { get => _stripHtml; set => _stripHtml = value; }
        //Inidicates that we should check for minimum HTML paragraphs to ensure proper wrapping
        public bool AddPara { get => _addPara; set => _addPara = value; }
        //Indicates that we should convert <p></p> to <div></div> elements for margin purposes
        public bool ConvertPara { get => _convertPara; set => _convertPara = value; }

        [DataMember]
        public int RTMIncorrect { get => _rtmIncorrect; set => _rtmIncorrect = value; }
        [DataMember]
        public string RTMFlagged { get => _rtmFlagged; set => _rtmFlagged = value; }

        [DataMember]
        public string Notes { get => _notes; set => _notes = value; }

        public Question()
        {
           PopulateQuestionHtml();
        }

        /// <summary>
        /// Builds one display block: Text passed through ConvertToHTML, an optional image line, an
        /// "Answer Choices" header between blank lines, then a lettered line for each non-empty
        /// choice, and one closing blank line. Letters are fixed by slot, not by count. With
        /// choices 1 and 3 filled and 2 empty, the output lists A and C with no B.
        /// </summary>
        public string QuestionWithAnswerChoicesText 
        { 
            get
            {
                var qaHTMLString = new StringBuilder();

                //Question
                qaHTMLString.AppendLine(this.Text.ConvertToHTML());

                if (!string.IsNullOrEmpty(this.ImageUrl))
                {
                    // The question image URL is appended as is, without ConvertToHTML, unlike the
                    // answer image lines below.
                    qaHTMLString.AppendLine($"<b>Image</b>: {this.ImageUrl}");
                }

                qaHTMLString.AppendLine();
                qaHTMLString.AppendLine("<b>Answer Choices</b>");
                qaHTMLString.AppendLine();

                //Answer Choices
                if (!string.IsNullOrEmpty(_answerChoice1))
                {
                    // Any literal "Replace Label" in the choice is replaced with "Answer Text."
                    // before the whole lettered line goes through ConvertToHTML; each choice is
                    // converted on its own line.
                    qaHTMLString.AppendLine($"A. {_answerChoice1.Replace("Replace Label", "Answer Text.")}".ConvertToHTML());

                    // An answer image is written only inside its choice's block, so an image URL
                    // on an empty choice slot never appears.
                    if (!string.IsNullOrEmpty(_answerImageUrl1))
                        qaHTMLString.AppendLine($"<b>Answer Image</b>: {_answerImageUrl1}".ConvertToHTML());
                }
                
                if (!string.IsNullOrEmpty(_answerChoice2))
                {
                    qaHTMLString.AppendLine($"B. {_answerChoice2.Replace("Replace Label", "Answer Text.")}".ConvertToHTML());

                    if (!string.IsNullOrEmpty(_answerImageUrl2))
                        qaHTMLString.AppendLine($"<b>Answer Image</b>: {_answerImageUrl2}".ConvertToHTML());
                }
                    
                if (!string.IsNullOrEmpty(_answerChoice3))
                {
                    qaHTMLString.AppendLine($"C. {_answerChoice3.Replace("Replace Label", "Answer Text.")}".ConvertToHTML());

                    if (!string.IsNullOrEmpty(_answerImageUrl3))
                        qaHTMLString.AppendLine($"<b>Answer Image</b>: {_answerImageUrl3}".ConvertToHTML());
                }
                    
                if (!string.IsNullOrEmpty(_answerChoice4))
                {
                    qaHTMLString.AppendLine($"D. {_answerChoice4.Replace("Replace Label", "Answer Text.")}".ConvertToHTML());

                    if (!string.IsNullOrEmpty(_answerImageUrl4))
                        qaHTMLString.AppendLine($"<b>Answer Image</b>: {_answerImageUrl4}".ConvertToHTML());
                }
                    
                if (!string.IsNullOrEmpty(_answerChoice5))
                {
                    // The fifth slot is shown as E, matching case 5 in AnswerKey.
                    qaHTMLString.AppendLine($"E. {_answerChoice5.Replace("Replace Label", "Answer Text.")}".ConvertToHTML());

                    if (!string.IsNullOrEmpty(_answerImageUrl5))
                        qaHTMLString.AppendLine($"<b>Answer Image</b>: {_answerImageUrl5}".ConvertToHTML());
                }

                qaHTMLString.AppendLine();

                return qaHTMLString.ToString();
            }
        }

        /// <summary>
        /// Renders a bold "Answer Key" header, the correct letter, one bold-lettered line for each
        /// non-blank explanation, and three trailing blank lines. Explanations are printed whether
        /// or not the matching choice has text.
        /// </summary>
        public string AnswerKey
        {
            get
            {
                var qaHTMLString = new StringBuilder();

                qaHTMLString.AppendLine("<b>Answer Key</b>");

                //Correct answer
                switch (_correctChoice)
                {
                    // CorrectChoice values 1–5 map to A–E. A value of 0 (none correct), or any
                    // other value such as 6 or -1, falls to default and yields an empty line. The
                    // letter line is therefore always present, even when blank.
                    case 1:
                        qaHTMLString.AppendLine($"A");
                        break;
                    case 2:
                        qaHTMLString.AppendLine($"B");
                        break;
                    case 3:
                        qaHTMLString.AppendLine($"C");
                        break;
                    case 4:
                        qaHTMLString.AppendLine($"D");
                        break;
                    case 5:
                        qaHTMLString.AppendLine($"E");
                        break;
                    default:
                        qaHTMLString.AppendLine($"");
                        break;
                }

                //Answer explanations
                if (!string.IsNullOrWhiteSpace(_answerExplanation1))
                    qaHTMLString.AppendLine($"<b>A:</b> {_answerExplanation1}".ConvertToHTML());
                // Explanations are tested with IsNullOrWhiteSpace while choices use IsNullOrEmpty.
                // An explanation of only spaces is dropped here, but a choice of only spaces still
                // gets its lettered line.
                if (!string.IsNullOrWhiteSpace(_answerExplanation2))
                    qaHTMLString.AppendLine($"<b>B:</b> {_answerExplanation2}".ConvertToHTML());
                if (!string.IsNullOrWhiteSpace(_answerExplanation3))
                    qaHTMLString.AppendLine($"<b>C:</b> {_answerExplanation3}".ConvertToHTML());
                if (!string.IsNullOrWhiteSpace(_answerExplanation4))
                    qaHTMLString.AppendLine($"<b>D:</b> {_answerExplanation4}".ConvertToHTML());
                if (!string.IsNullOrWhiteSpace(_answerExplanation5))
                    qaHTMLString.AppendLine($"<b>E:</b> {_answerExplanation5}".ConvertToHTML());

                // The three blank lines end the block, so several keys appended one after another
                // are separated by a gap.
                qaHTMLString.AppendLine();
                qaHTMLString.AppendLine();
                qaHTMLString.AppendLine();

                return qaHTMLString.ToString();
            }
        }

        private void PopulateQuestionHtml()
        {

        }

    }
}
