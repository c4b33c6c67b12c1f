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
    public partial class TestSession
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
            get => _Id;
            set => _Id = value;
        }

        /// <summary>
        /// Level of the test session (e.g. general quiz, lesson test, end of course test)
        /// </summary>
        [DataMember]
        public TestLevelTypes Level
        {
            get => _level;
            set => _level = value;
        }

        /// <summary>
        /// State of the test session
        /// </summary>
        [DataMember]
        public TestSessionStates State
        {
            get => _state;
            set => _state = value;
        }



        /// <summary>
        /// Folders (that are tested)
        /// </summary>
        [DataMember]
        public List<LearnBlockV2> Folders
        {
            get => _folders;
            set => _folders = value;
        }

        /// <summary>
        /// Questions for the current test
        /// </summary>
        public List<QuestionV2> Questions
        {
            // Questions is not a DataMember. AllQuestions and MissedQuestions are what is
            // serialized.
            get => _all;
            // Both fields take the same list instance, so MissedQuestions starts as every
            // question. Removing from one removes from the other until MissedQuestions is
            // replaced.
            set { _all = value; _missed = value; }
        }

        /// <summary>
        /// All questions
        /// </summary>
        [DataMember]
        public List<QuestionV2> AllQuestions
        {
            get => _all;
            set => _all = value;
        }

        /// <summary>
        /// Missed questions (subset of all)
        /// </summary>
        [DataMember]
        public List<QuestionV2> MissedQuestions
        {
            get => _missed;
            set => _missed = value;
        }

        /// <summary>
        /// Current question index
        /// </summary>
        [DataMember]
        public int Index
        {
            get => _index;
            // Index is not checked against the question count.
            set => _index = value;
        }

        /// <summary>
        /// Id of the session as saved
        /// </summary>
        public string SessionGuid => _Id;

        /// <summary>
        /// Block (unit or lesson) that is assessed
        /// </summary>
        [DataMember]
        public string AssessmentUnitId { get; set; }

        /// <summary>
        /// Course (top block) of the assessed block
        /// </summary>
        [DataMember]
        public string CourseId { get; set; }

        /// <summary>
        /// Score of the graded session, as a percentage
        /// </summary>
        [DataMember]
        public int ExamScore { get; set; }

        /// <summary>
        /// Only the Graded state counts as complete.
        /// </summary>
        public bool IsComplete => _state == TestSessionStates.Graded;

        /// <summary>
        /// A null question list counts as 0.
        /// </summary>
        public int SlideCount => _all?.Count ?? 0;

        /// <summary>
        /// The lists stay null, and Level and State take their enums' zero values until set.
        /// </summary>
        public TestSession()
        {
        }
    }
}
