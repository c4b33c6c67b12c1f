/*
 * Holds one question as a row of the Questions table keyed by Id, with its HTML body, notes,
 * hints, media links, answer data and the names and indexes of its parent and grandparent blocks.
 * Properties marked Ignore are not columns. The plain-text views are derived on read through
 * StripHtml. TrueFalseAnswer and AnswerChoices sit beside string columns ending in Json, and
 * Flashcard and Status are attached objects. The Populate methods fill the HTML fields through
 * ParseHtml with the current Address, so Address must be set first.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CourseEngine.Core.Extensions;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    [Table("Questions")]
    public partial class QuestionV2
    {
        [DataMember]
        [PrimaryKey]
        public string Id { get; set; } // = ID

        [DataMember]
        public string ParentId { get; set; } // = PARENTID

        [DataMember]
        public string Address { get; set; } // = ADDRESS
        [DataMember]
        public string FlashcardId { get; set; } // = FLASHCARDID

        [DataMember]
        public string ReferenceId { get; set; } // = REFID

        [DataMember]
        public int SequenceNumber { get; set; } // = SEQUENCENUMBER

        [DataMember]
        public string Html { get; set; } // = HTML

        [JsonIgnore]
        [Ignore]
        public string Text
        {
            get
            {
                // Computed from Html through the StripHtml extension on every read; nothing is
                // cached or stored.
                return Html.StripHtml();
            }
        } // = TEXT

        [DataMember]
        public string Notes { get; set; } // = NOTES

        [JsonIgnore]
        [Ignore]
        public string NotesHtml
        {
            get
            {
                // Notes is checked for null before StripHtml runs, so a question without notes
                // yields null.
                return Notes != null ? Notes.StripHtml() : null;
            }
        } // = NOTES

        [DataMember]
        public string Hints { get; set; } // = HINTS

        [JsonIgnore]
        [Ignore]
        public string HintsHtml
        {
            get
            {
                return Hints != null ? Hints.StripHtml() : null;
            }
        } // = HINTS

        [DataMember]
        public int ImageHeight { get; set; } // = IMAGEHEIGHT

        [DataMember]
        public string ImageUrl { get; set; } // = IMAGEURL

        [DataMember]
        public string AudioUrl { get; set; } // = AUDIOURL

        [DataMember]
        public string VideoUrl { get; set; } // = VIDEOURL

        [JsonIgnore]
        [Ignore]
        public TrueFalseAnswerChoice TrueFalseAnswer { get; set; } // = TRUEFALSE

        [DataMember]
        public string TrueFalseAnswerJson  { get; set; }

        /// <summary>
        /// JsonIgnore and Ignore keep this list out of Newtonsoft output and out of the table;
        /// AnswerChoicesJson is the stored string.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        [Ignore]
        public List<AnswerChoice> AnswerChoices { get; set; } // = ANSWERCHOICE

        [DataMember]
        public string AnswerChoicesJson { get; set; }

        [DataMember]
        public string LinkName { get; set; } // = LINKNAME

        [DataMember]
        public string JsonData { get; set; }

        /// <summary>
        /// DataMember together with Ignore means the object is part of the serialized form but is
        /// not a table column.
        /// </summary>
        [DataMember]
        [Ignore]
        public FlashcardV2 Flashcard { get; set; }

        [DataMember]
        public string GrandParentName { get; set; } // UNITNAME

        [DataMember]
        public int GrandParentIndex { get; set; } // UNITINDEX

        [DataMember]
        public string ParentName { get; set; } // LESSONNAME

        [DataMember]
        public int ParentIndex { get; set; } // LESSONINDEX
        
        [DataMember]
        [Ignore]
        public QuestionStatusV2 Status { get; set; }

        /// <summary>
        /// These aliases over Id and ParentId are marked Ignore and JsonIgnore, so the same value
        /// is not stored or written twice.
        /// </summary>
        [JsonIgnore, Ignore]
        public string QuestionId { get => Id; set => Id = value; }

        [JsonIgnore, Ignore]
        public string BlockId { get => ParentId; set => ParentId = value; }

        /// <summary>
        /// Reads and writes go straight to Status, which is not stored with the question; Status
        /// must be attached first or these throw NullReferenceException.
        /// </summary>
        [JsonIgnore, Ignore]
        public bool Bookmarked { get => Status.Bookmarked; set => Status.Bookmarked = value; }

        [JsonIgnore, Ignore]
        public string Note { get => Status.UserNotes; set => Status.UserNotes = value; }

        #region -- Public Methods: --

        /// <summary>
        /// Overwrites Html, and Text follows on its next read because it is derived from Html.
        /// </summary>
        public void PopulateHtml(string text)
        {
            Html = text.ParseHtml(Address);
        }

        public void PopulateNotes(string text)
        {
            Notes = text.ParseHtml(Address);
        }

        public void PopulateHints(string text)
        {
            Hints = text.ParseHtml(Address);
        }

        #endregion
    }
}
