/*
 * Per-block study settings: the block Id, whether studying it is required, and a due date. All
 * three are [DataMember] properties of a data contract, and the class has no table mapping.
 */
namespace CourseEngine.Core.Models
{
    using System;
    using System.Runtime.Serialization;

    using System.Runtime.CompilerServices;

    [DataContract]
    public class BlockStudyConfig
    {
        private string _id ;
        private  bool _required ;
        private DateTime _dueDate ;

        [DataMember]
        public string Id { [MethodImpl(MethodImplOptions.NoInlining)] get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        [DataMember]
        public bool Required { [MethodImpl(MethodImplOptions.NoInlining)] get { return _required; } [MethodImpl(MethodImplOptions.NoInlining)] set { _required = value; } }
        /// <summary>
        /// If never set, DueDate is DateTime.MinValue, which sorts before every real date.
        /// </summary>
        [DataMember]
        public DateTime DueDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _dueDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { _dueDate = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockStudyConfig()
        {
        }
    }
}
