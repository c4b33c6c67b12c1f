using System;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Class that describes a completed test
    /// </summary>
    public class TestHistory
    {
        private string _id;
        private string _folderId;
        private int _questionCount;
        private int _numberCorrect;
        private DateTime _date;

        /// <summary>
        /// Absolute identifier
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            get => _id;
            set { if (value != _id) _id = value; }
        }

        /// <summary>
        /// Folder to which the test history applies
        /// </summary>
        public string FolderId
        {
            get => _folderId;
            set { if (value != _folderId) _folderId = value; }
        }

        /// <summary>
        /// Number of questions asked for the test
        /// </summary>
        public int QuestionCount
        {
            get => _questionCount;
            set { if (value != _questionCount) _questionCount = value; }
        }

        /// <summary>
        /// Number of questions answered correctly
        /// </summary>
        public int NumberCorrect
        {
            get => _numberCorrect;
            set { if (value != _numberCorrect) _numberCorrect = value; }
        }

        /// <summary>
        /// Date the history was recorded
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set { if(value!=_date) _date = value; }
        }

        /// <summary>
        /// Block to which the test history applies (the folder)
        /// </summary>
        [Ignore, JsonIgnore]
        public string BlockId
        {
            get => _folderId;
            set => FolderId = value;
        }

        /// <summary>
        /// Score as a percentage
        /// </summary>
        [Ignore]
        public double Score
        {
            // Computed in double, so QuestionCount 0 gives NaN (0 correct) or infinity rather than
            // an exception. For example, 7 correct of 9 gives 77.78.
            get => ((_numberCorrect * 1.0) / _questionCount) * 100.0;
        }

        [Ignore]
        public String TestScoreString
        {
            // "{0:0}" rounds to a whole number, so 77.78 shows as "78%".
            get => String.Format("{0:0}", Score) + "%";
        }
    }
}
