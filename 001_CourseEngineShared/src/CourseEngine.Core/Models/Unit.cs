/*
 * Maps a row of the SQLite table tbl_units, holding content, lesson and unit identifiers, a name
 * and a sequence number. XmlData and the RTM properties are write-only, and the RTM ones carry no
 * DataMember, so DataContract serialization leaves them out.
 */
using System;
using SQLite;
using System.Runtime.Serialization;

namespace CourseEngine.Core.Models
{
	[DataContract]
	[Table("tbl_units")]
	public class Unit
	{
		private string _contentID;
		private string _lessonID;
		private String _id;
		private int _sequenceNumber;
		private String _name;
		private String _xmlData;
		private String _rtmStatus;
		private double _rtmLastStudiedDate;
		private int _rtmCurrentSlide;
		private int _rtmLastQuizScore;
		private double _rtmLastQuizDate;

		[DataMember]
		public string ContentID
		{
			get { return _contentID; }
			set { if (_contentID != value) _contentID = value; }
		}

		[DataMember]
		public string LessonID
		{
			get { return _lessonID; }
			set { if (_lessonID != value) _lessonID = value; }
		}

		[DataMember]
		public string ID
		{
			get { return _id; }
			set { if (_id != value) _id = value; }
		}

		[DataMember]
		public string Name
		{
			get { return _name; }
			set { if (_name != value) _name = value; }
		}

		[DataMember]
		public int SequenceNumber
		{
			get { return _sequenceNumber; }
			set { if (_sequenceNumber != value) _sequenceNumber = value; }
		}

		/// <summary>
		/// Can be assigned but is never read back by this class.
		/// </summary>
		[DataMember]
		public string XmlData
		{
			set { if (_xmlData != value) _xmlData = value; }
		}

		public string RTMStatus
		{
			set { if (_rtmStatus != value) _rtmStatus = value; }
		}

		/// <summary>
		/// Held as a double rather than a DateTime.
		/// </summary>
		public double RTMLastStudiedDate
		{
			set { if (_rtmLastStudiedDate != value) _rtmLastStudiedDate = value; }
		}

		public int RTMCurrentSlide
		{
			set	{ if (_rtmCurrentSlide != value) _rtmCurrentSlide = value; }
		}

		public int RTMLastQuizScore
		{
			set { if (_rtmLastQuizScore != value) _rtmLastQuizScore = value; }
		}

		public double RTMLastQuizDate
		{
			set { if (_rtmLastQuizDate != value) _rtmLastQuizDate = value; }
		}


		/// <summary>
		/// Leaves every field at its default, so the strings start null, unlike the slide models,
		/// which start them empty.
		/// </summary>
		public Unit()
		{
		}
	}
}
