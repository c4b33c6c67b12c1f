using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Where a viewer stands in a course: the content, lesson and unit, the slides shown and the
    /// position among them.
    /// </summary>
    public class SlideShow
    {
        [DataMember]
        public ContentV2 CurrentContent { get; set; }
        
        [DataMember]
        public LearnBlockV2 CurrentLesson { get; set; }
        
        [DataMember]
        public LearnBlockV2 CurrentUnit { get; set; }
        
        [DataMember]
        public List<SlideV2> Slides { get; set; }
        
        /// <summary>
        /// FirstSlide, SlideIndex and Slides are set separately, and nothing here keeps them
        /// consistent.
        /// </summary>
        [DataMember]
        public bool FirstSlide { get; set; }

        [DataMember]
        public int SlideIndex { get; set; }

        [DataMember]
        public bool LastLesson { get; set; } // is current learngroup last in flip block?

        [DataMember]
        public bool LastUnit { get; set; }   // is this the last learngroup in current curriculum (CurrentUnit plus HotPlugs)?

        [DataMember]
        public bool ShowMessage { get; set; } // when slides reach the end, start over where first page goes to last block.
    }
}
