/*
 * Settings for one block's test: question count, minimum score, multiple-choice support, retry
 * count, due date, feedback flag and an explicit question list. Id carries a sqlite-net primary
 * key, and every property has [DataMember]. There is no [Table] attribute, so sqlite-net names the
 * table after the class, BlockTestConfig.
 */
namespace CourseEngine.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using SQLite;

    using System.Runtime.CompilerServices;

    public class BlockTestConfig
    {
        // Fields
        private string _id ;
        /// <summary>
        /// QuestionCount and the length of Questions are separate values that the class never ties
        /// together. A list of 20 IDs can sit beside a count of 10.
        /// </summary>
        private int _questionCount ;
        /// <summary>
        /// MinScore and RetryCount accept any int, including negatives; their range is up to the
        /// code that reads them.
        /// </summary>
        private int _minScore ;
        private bool _supportsMc ;
        /// <summary>
        /// Neither the field nor the constructor creates a list, so Questions is null on a new
        /// instance until it is assigned.
        /// </summary>
        private List<string> _questions ;
        private DateTime _dueDate ;
        private int _retryCount ;
        private bool _showFeedback ;

        [DataMember]
        [PrimaryKey]
        public string Id { [MethodImpl(MethodImplOptions.NoInlining)] get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        [DataMember]
        public int QuestionCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return _questionCount; } [MethodImpl(MethodImplOptions.NoInlining)] set { _questionCount = value; } }
        [DataMember]
        public int MinScore { [MethodImpl(MethodImplOptions.NoInlining)] get { return _minScore; } [MethodImpl(MethodImplOptions.NoInlining)] set { _minScore = value; } }
        [DataMember]
        public bool SupportsMc { [MethodImpl(MethodImplOptions.NoInlining)] get { return _supportsMc; } [MethodImpl(MethodImplOptions.NoInlining)] set { _supportsMc = value; } }
        [DataMember]
        public int RetryCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return _retryCount; } [MethodImpl(MethodImplOptions.NoInlining)] set { _retryCount = value; } }
        [DataMember]
        public DateTime DueDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _dueDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _dueDate = value; } }
        [DataMember]
        public List<string> Questions { [MethodImpl(MethodImplOptions.NoInlining)] get { return _questions; } [MethodImpl(MethodImplOptions.NoInlining)] set { _questions = value; } }
        [DataMember]
        public bool ShowFeedback { [MethodImpl(MethodImplOptions.NoInlining)] get { return _showFeedback; } [MethodImpl(MethodImplOptions.NoInlining)] set { _showFeedback = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockTestConfig()
        {
        }
    }
}
