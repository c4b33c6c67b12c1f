using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TinyMessenger;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public class TestShow
    {
        private object _obj;
        private List<QuestionV2> _questions;
        private int _questionIndex;
        private bool _multipleChoice;
        private bool _isReview;
        private int _testLevel;

        /// <summary>
        /// Values for TestLevel; TestLevel itself accepts any int.
        /// </summary>
        public static readonly int END_OF_COURSE_TEST = 1;
        public static readonly int LESSON_TEST = 2;
        public static readonly int UNIT_QUIZ = 3;
        public static readonly int VIEW_BOOKMARK = 4;

        [DataMember]
        public object Obj
        {
            // != on object compares references, so an equal but distinct object still replaces
            // _obj.
            set { if (_obj != value) _obj = value; }
        }

        [DataMember]
        public List<QuestionV2> Questions
        {
            set
            {
                _questions = value;
                // A new question list always restarts at the first question, even when the same
                // list is assigned again; a null list also sets the index to 0.
                _questionIndex = 0;
            }
        }

        /// <summary>
        /// The question index
        /// </summary>
        [DataMember]
        public int QuestionIndex
        {
            set { if (_questionIndex != value) _questionIndex = value; }
        }


        /// <summary>
        /// Flag to determine if the test is multiple choice or true false
        /// </summary>
        [DataMember]
        public bool MultipleChoice
        {
            set { _multipleChoice = value; }
        }

        /// <summary>
        /// Flag to determine if the test is a review
        /// </summary>
        [DataMember]
        public bool IsReview
        {
            set { _isReview = value; }
        }

        /// <summary>
        /// Indicates the test level (e.g. unit, lesson, eoc, etc)
        /// </summary>
        [DataMember]
        public int TestLevel
        {
            set { _testLevel = value; }
        }
    }
}
