/*
 * Holds a user-built test: its status, config and the folder identifiers it draws from, all under
 * the data contract. Units carries no [DataMember], so it stays out of serialization and lives
 * only in memory.
 */
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
    [DataContract]
    public partial class CustomTest
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public BlockTestStatusV2 TestStatus { get; set; }

        [DataMember]
        public BlockTestConfig TestConfig { get; set; }

        [DataMember]
        public List<string> FolderIdentifiers { get; set; }

        List<string> _folders;
        public List<LearnBlockV2> Units { get; set; }
    }
}
