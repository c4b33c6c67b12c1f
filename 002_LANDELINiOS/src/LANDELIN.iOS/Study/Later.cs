// TEMPORARY (issue 5 commit only): screens that the next issues bring
using System.Collections.Generic;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using UIKit;
namespace LANDELIN.iOS {
    public class SearchSlidesVC : UIViewController { }
    public class SlideNotesVC : UIViewController { }
    public class FlaggedSlidesVC : UIViewController { }
}
