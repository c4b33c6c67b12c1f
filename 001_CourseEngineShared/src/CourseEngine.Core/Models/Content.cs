/*
 * Describes one content item by ID, name, short name, version and XML payload, and is serialized
 * as a data contract. Only the five [DataMember] members take part in serialization. The RTM and
 * MKTS values and the icon name are plain in-memory state that starts from fixed values.
 */
namespace CourseEngine.Core.Models
{
    #region Using Directives

    using System;
    using System.Runtime.Serialization;

    using System.Runtime.CompilerServices;

    #endregion

    [DataContract]
    public class Content
    {
        private string _id ;
        private string _name;
        private string _shortName ;
        /// <summary>
        /// Version is a double, unlike the int versions in the applet and status types, so
        /// comparing two versions is a floating-point comparison.
        /// </summary>
        private double _version ; 
        private string _xmlData ;
        private string _iconName = "person";

        private int _rtmLastTestScore = 0;
        /// <summary>
        /// A double starting at 0 rather than a DateTime; the class does no conversion, so its unit
        /// is whatever the caller of RTMLastTestDate supplies.
        /// </summary>
        private double _rtmLastTestDate = 0;

        private int _mkts1 = 0;
        private int _mkts2 = 0;
        private int _mkts3 = 0;

        [DataMember]
        public string ID { get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        [DataMember]
        public string Name { get { return _name; } [MethodImpl(MethodImplOptions.NoInlining)] set { _name = value; } }
        [DataMember]
        public string ShortName { get { return _shortName; } [MethodImpl(MethodImplOptions.NoInlining)] set { _shortName = value; } }
        [DataMember]
        public double Version { [MethodImpl(MethodImplOptions.NoInlining)] set { _version = value; } }
        [DataMember]
        public string XmlData { [MethodImpl(MethodImplOptions.NoInlining)] set { _xmlData = value; } }

        /// <summary>
        /// These setters, like the MKTS ones, have no [DataMember]; under the class's
        /// [DataContract] their values are left out of serialization.
        /// </summary>
        public int RTMLastTestScore { [MethodImpl(MethodImplOptions.NoInlining)] set { _rtmLastTestScore = value; } }
        public double RTMLastTestDate { [MethodImpl(MethodImplOptions.NoInlining)] set { _rtmLastTestDate = value; } }

        public int MKTS1 { [MethodImpl(MethodImplOptions.NoInlining)] set { _mkts1 = value; } }
        public int MKTS2 { [MethodImpl(MethodImplOptions.NoInlining)] set { _mkts2 = value; } }
        public int MKTS3 { [MethodImpl(MethodImplOptions.NoInlining)] set { _mkts3 = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Content()
        {
        }
    }
}
