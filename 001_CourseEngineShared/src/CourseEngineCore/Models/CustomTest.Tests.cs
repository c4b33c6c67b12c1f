using System;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    public partial class CustomTest
    {
        /// <summary>
        /// When the custom test expires
        /// </summary>
        [DataMember]
        public DateTime Expired { get; set; }
    }
}
