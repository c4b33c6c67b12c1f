using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Class that describes a test-taking session: a test is created based on options
    /// selected by a student (e.g. with a lesson) and modified by the test engine to select
    /// appropriate questions
    /// </summary>
    [DataContract]
    public class TestSession
    {
        private List<QuestionV2> _all;
        private List<QuestionV2> _missed;
        private string _Id;
        private TestLevelTypes _level;
        private TestSessionStates _state;
        private List<LearnBlockV2> _folders;
        private int _index;

        /// <summary>
        /// Id of the session
        /// </summary>
        [DataMember]
        public string Id
        {
            set => _Id = value;
        }

        /// <summary>
        /// Level of the test session (e.g. general quiz, lesson test, end of course test)
        /// </summary>
        [DataMember]
        public TestLevelTypes Level
        {
            set => _level = value;
        }

        /// <summary>
        /// State of the test session
        /// </summary>
        [DataMember]
        public TestSessionStates State
        {
            set => _state = value;
        }



        /// <summary>
        /// Folders (that are tested)
        /// </summary>
        [DataMember]
        public List<LearnBlockV2> Folders
        {
            set => _folders = value;
        }

        /// <summary>
        /// Questions for the current test
        /// </summary>
        public List<QuestionV2> Questions
        {
            set { _all = value; _missed = value; }
        }

        /// <summary>
        /// All questions
        /// </summary>
        [DataMember]
        public List<QuestionV2> AllQuestions
        {
            set => _all = value;
        }

        /// <summary>
        /// Missed questions (subset of all)
        /// </summary>
        [DataMember]
        public List<QuestionV2> MissedQuestions
        {
            set => _missed = value;
        }

        /// <summary>
        /// Current question index
        /// </summary>
        [DataMember]
        public int Index
        {
            set => _index = value;
        }

        public TestSession()
        {
        }
    }
}
