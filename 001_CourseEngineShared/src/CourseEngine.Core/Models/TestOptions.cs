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
        /// <summary>
        /// Nothing here checks the options: QuestionCount is unbounded, and Shuffle and SmartPick
        /// can both be set.
        /// </summary>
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
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Number of questions to show
        /// </summary>
        public int QuestionCount
        {
            get => _questionCount;
            set => _questionCount = value;
        }

        /// <summary>
        /// Flag to shuffle the questions
        /// </summary>
        public bool Shuffle
        {
            get => _shuffle;
            set => _shuffle = value;
        }

        /// <summary>
        /// Flag to "smart pick" the questions based on current question weighting
        /// </summary>
        public bool SmartPick
        {
            get => _smartPick;
            set => _smartPick = value;
        }

        /// <summary>
        /// Flag to indicate we are testing over missed questions only
        /// </summary>
        public bool IsMissedQuestions
        {
            get => _isMissedQuestions;
            set { _isMissedQuestions= value; }
        }

        /// <summary>
        /// Folders to be studied
        /// </summary>
        public List<LearnBlockV2> Folders
        {
            get => _folders;
            // The caller's list itself is kept, so later changes to that list show here.
            set => _folders = value;
        }
    }
}
