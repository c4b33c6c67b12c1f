// TEMPORARY (issue 5 commit only): screens that the next issues bring
using System.Collections.Generic;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using UIKit;
namespace LANDELIN.iOS {
    public class SearchSlidesVC : UIViewController { }
    public class SlideNotesVC : UIViewController { }
    public class FlaggedSlidesVC : UIViewController { }
    public class GenAnnouncementVC : UIViewController { public GenAnnouncementVC (string url) { } }
    public class ReferenceSlideVC : UIViewController { public ReferenceSlideVC (List<ReferenceV2> r, IRefresh c, int i = 0) { } }
    public class StudySlideVC : UIViewController { public StudySlideVC (List<SlideV2> s, IRefresh c, int i = 0) { } }
}
