/*
 * Models one flashcard that sqlite-net stores as a row in the Flashcards table keyed by Id, and
 * that DataContract serialization reads and writes through its [DataMember] properties, including
 * the HTML, answer, hints and notes strings.
 */
using Newtonsoft.Json;
using SQLite;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("Flashcards")]
    public class FlashcardV2
    {
        /// <summary>
        /// As the SQLite primary key, Id means that two cards with the same Id cannot both be
        /// stored as rows.
        /// </summary>
        [DataMember]
        [PrimaryKey]
        public string Id { get; set; }

        string _parentId;
        [DataMember]
        public string ParentId { get; set; }

        [DataMember]
        public string ImageUrl { get; set; }

        [DataMember]
        public int ImageHeight { get; set; }

        [DataMember]
        public string HTML { get; set; }

        
        /// <summary>
        /// [Ignore] and [JsonIgnore] with no [DataMember] keep Text out of the SQLite columns,
        /// Newtonsoft JSON and DataContract output.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Text { get; }

        string _html;

        [DataMember]
        public string Answer { get; set; }
        string _answer;

        [DataMember]
        public string Hints { get; set; }

        [Ignore]
        [JsonIgnore]
        public string HintsHtml { get; }
        string _hints;

        [DataMember]
        public string Notes { get; set; }
        string _notes;

        [Ignore]
        [JsonIgnore]
        public string NotesHtml { get; }

        [DataMember]
        public string ReferenceId { get; set; }

        string _refId;

        public void PopulateHtml(string text)
        {
            
        }

        public void PopulateAnswer(string text)
        {
            
        }

        public void PopulateNotes(string text)
        {
            
        }

        public void PopulateHints(string text)
        {
            
        }
    }
}
