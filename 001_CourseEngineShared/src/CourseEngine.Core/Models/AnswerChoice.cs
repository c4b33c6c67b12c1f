/*
 * Holds one answer choice with its text, explanation and correctness flag, plus a key derived from
 * its id.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public class AnswerChoice
    {
        private string _choice;
        private string _explanation;
        private int _id;
        private bool _isCorrect;

        [DataMember]
        public int Id { get => _id; set =>_id = value; }
        [DataMember]
        public string Choice { get => _choice; set => _choice = value; }
        [DataMember]
        public string Explanation { get => _explanation; set => _explanation = value; }
        [DataMember]
        public bool IsCorrect { get { return _isCorrect; } set { _isCorrect = value; } }

        /// <summary>
        /// Computed from Id on each read, so SQLite stores no column and Json.NET skips it; Id 7
        /// gives SHUFFLE_PREFIX followed by "7".
        /// </summary>
        [Ignore, JsonIgnore]
        public string ShuffleString {
            get { 
                return $"{Constants.SHUFFLE_PREFIX}{_id}"; 
            }
        }
    }
}
