using System;
using System.Collections.Generic;
using CourseEngine.Core.Interfaces;
using Newtonsoft.Json;
using TinyMessenger;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Options for a selected test
    /// </summary>
    public class TestOptions
    {
        private string _id;
        private int _questionCount;
        private bool _shuffle;
        private bool _smartPick;
        private bool _isMissedQuestions;
        private List<LearnBlockV2> _folders;

        /// <summary>
        /// Id of the unit, lesson or course object
        /// </summary>
        public String Id
        {
            set => _id = value;
        }

        /// <summary>
        /// Number of questions to show
        /// </summary>
        public int QuestionCount
        {
            set => _questionCount = value;
        }

        /// <summary>
        /// Flag to shuffle the questions
        /// </summary>
        public bool Shuffle
        {
            set => _shuffle = value;
        }

        /// <summary>
        /// Flag to "smart pick" the questions based on current question weighting
        /// </summary>
        public bool SmartPick
        {
            set => _smartPick = value;
        }

        /// <summary>
        /// Flag to indicate we are testing over missed questions only
        /// </summary>
        public bool IsMissedQuestions
        {
            set { _isMissedQuestions= value; }
        }

        /// <summary>
        /// Folders to be studied
        /// </summary>
        public List<LearnBlockV2> Folders
        {
            set => _folders = value;
        }
    }
}
