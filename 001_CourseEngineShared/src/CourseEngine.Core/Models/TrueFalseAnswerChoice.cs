/*
 * Holds one true/false answer option, its truth value and an explanation, both exposed as
 * data-contract members for serialization.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public class TrueFalseAnswerChoice
    {
        private string _explanation;
        private bool _isTrue;

        [DataMember]
        public bool IsTrue { get => _isTrue; set { _isTrue = value; } }
        [DataMember]
        public string Explanation { get => _explanation; set => _explanation = value; }
    }
}
