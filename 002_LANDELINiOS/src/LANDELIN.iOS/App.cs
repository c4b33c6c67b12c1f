using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS {
    /// <summary>
    /// The screens' access to the course's study records, handed on to LearnModel; the narrated screens'
    /// look (colours, fonts by name) and words, and the opening of a narrated slide by id
    /// </summary>
    public static class App {
        public static StudyBll BLL { get; } = new StudyBll ();

        /// <summary>
        /// The slides being studied
        /// </summary>
        public static SelectedSlides Selected { get; } = new SelectedSlides ();

        public static StudySettings Settings { get; } = new StudySettings ();

        /// <summary>
        /// A name not listed here gets Black from GetColor.
        /// </summary>
        static readonly Dictionary<string, UIColor> Colors = new Dictionary<string, UIColor> {
            { "AccentColor", UIColor.FromRGB (0, 122, 255) },
            { "lbl.text.header.accent", UIColor.FromRGB (0, 122, 255) },
            { "btn.text.control.action", UIColor.White },
            { "btn.text.control.action.pressed", UIColor.FromRGB (200, 200, 200) },
            { "btn.text.control.action.selected", UIColor.White },
            { "btn.text.control.action.disabled", UIColor.Gray },
            { "lay.previews", UIColor.FromRGB (60, 60, 60) },
            { "lay.slides", UIColor.FromRGB (60, 60, 60) },
        };

        /// <summary>
        /// An unknown name gives Black and never throws.
        /// </summary>
        public static UIColor GetColor (string name) => Colors.TryGetValue (name, out var color) ? color : UIColor.Black;

        public static UIFont GetFont (string name) {
            // Large fonts add 4 points. For example, "lbl.pad.title" is bold 20 + 4 = 24, and a
            // phone name without "lbl." is 14 + 4 = 18.
            var size = AppGlobal.UseLargeFonts ? 4 : 0;
            // The name must not be null. Names starting with "lbl." are bold, and ".pad." anywhere
            // picks the larger size.
            if (name.StartsWith ("lbl."))
                return UIFont.BoldSystemFontOfSize ((name.Contains (".pad.") ? 20 : 15) + size);
            return UIFont.SystemFontOfSize ((name.Contains (".pad.") ? 18 : 14) + size);
        }

        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        public static string Localize (string text) => text;

        /// <summary>
        /// Opens the narrated slide with that id over its unit's slides
        /// </summary>
        public static void SetSlide (UIViewController caller, string slideId, bool animated) {
            // Searches each block's Slides and then its ChildSlides, and takes the first slide
            // with that id. No active resource gives null.
            var slide = LearnModel.Current.ActiveResource?.Blocks.SelectMany (b => b.Slides.Concat (b.ChildSlides)).FirstOrDefault (s => s.SlideId == slideId);
            var nav = AppDelegate.Instance.MainWindow.RootViewController as UINavigationController;
            // Nothing opens when the slide is missing, has no Entry, or the root controller is not
            // a navigation controller.
            if (slide?.Entry == null || nav == null)
                return;
            // The viewer gets the entry's whole slide list and the slide's index in it. A caller
            // that is not IRefresh is passed as null.
            nav.PushViewController (new AudioSlideVC (slide.Entry.Slides, caller as CourseEngine.Core.Interfaces.IRefresh, slide.Entry.Slides.IndexOf (slide)), animated);
        }

        /// <summary>
        /// Whether a user signed in to an account: this build has no sign-in, so never
        /// </summary>
        public static bool Authenticated => false;

        public static int MAJOR_VERSION => UidHelpers.MajorVersion;
    }

    /// <summary>
    /// The slides being studied, in their order, and the records of their study through LearnModel
    /// </summary>
    public class SelectedSlides {
        public List<string> SlideOrder { get; set; } = new List<string> ();

        /// <summary>
        /// The slides being studied
        /// </summary>
        public List<SlideV2> Slides { get; set; } = new List<SlideV2> ();

        /// <summary>
        /// The course's units
        /// </summary>
        public List<LearnBlockV2> Units => LearnModel.Current.Units;

        /// <summary>
        /// Records the slide as the current one of its unit and the unit's study date
        /// </summary>
        public void SetLastSlideViewed (string studentId, string slideId) {
            // An id not in Slides gives null, which InModel rejects.
            var slide = Slides.FirstOrDefault (s => s.Id == slideId);
            if (!InModel (slide))
                return;
            // The status is changed in place and then saved, so the unit's shared status object
            // sees the change at once.
            var status = slide.Entry.StudyStatus;
            status.CurrentSlideID = slide.Id;
            // The index stored is the slide's SlideSort, not its position in Slides.
            status.CurrentSlideIndex = slide.SlideSort;
            // Local time.
            status.StudyDate = DateTime.Now;
            LearnModel.Current.SaveStudyStatusToDisk (status);
        }

        /// <summary>
        /// Marks the slides seen
        /// </summary>
        public void SetSlideViewed (List<SlideV2> slides, bool viewed, int index) {
            // Slides outside the running model are skipped, not reported.
            foreach (var slide in slides.Where (InModel))
                LearnModel.Current.UpdateSlideSeenCount (slide, viewed);
        }

        /// <summary>
        /// Whether the slide is one of the running course model's (not of a model stopped since the viewer opened)
        /// </summary>
        static bool InModel (SlideV2 slide) {
            // The entry must be one of the model's current Units. A slide kept from a stopped
            // model fails this.
            return slide?.Entry?.StudyStatus != null && LearnModel.Current.Units.Contains (slide.Entry);
        }
    }

    public class StudySettings {
        public Student LoggedInStudent { get; } = new Student ();

        /// <summary>
        /// Whether a swipe may only go forwards
        /// </summary>
        public bool SwipeOnlyForwards { get; set; }

        /// <summary>
        /// Lesson, unit and slide index of the last slide shown
        /// </summary>
        public int[] LastSlidePosition { get; set; }
    }

    /// <summary>
    /// The user: the course's active profile
    /// </summary>
    public class Student {
        /// <summary>
        /// With no active profile this is an empty string, never null.
        /// </summary>
        public string Id => LearnModel.Current.ActiveProfile ?? "";
    }

    public class StudyBll {
        public SlidesBll Slides { get; } = new SlidesBll ();

        public FlaggedSlidesBll FlaggedSlides { get; } = new FlaggedSlidesBll ();

        public LearnBlocksBll LearnBlocks { get; } = new LearnBlocksBll ();
    }

    public class LearnBlocksBll {
        /// <summary>
        /// All the course model's blocks
        /// </summary>
        public List<LearnBlockV2> GetLearnBlocks () {
            // Returns Lessons as the model gives it.
            return LearnModel.Current.Lessons;
        }
    }

    /// <summary>
    /// The favourite (bookmarked) slides
    /// </summary>
    public class FlaggedSlidesBll {
        public bool Exists (string user, string slideId) {
            return Repo.Current.Main.Course.Slides.Any (s => s.Id == slideId && s.Bookmarked);
        }

        /// <summary>
        /// The flagged folders (a folder with its bookmarks); the model bookmarks slides only, so there are none
        /// </summary>
        public List<FlaggedFolder> GetAllForUserTreeview () {
            return new List<FlaggedFolder> ();
        }
    }

    public class FlaggedFolder {
        public string name { get; set; }
        public List<SlideV2> bookmarks { get; set; } = new List<SlideV2> ();
    }

    public class SlidesBll {
        /// <summary>
        /// The user whose records are shown: the active profile
        /// </summary>
        public string GetUserForHighlightedSlides () {
            // May be null when no profile is active, unlike Student.Id.
            return LearnModel.Current.ActiveProfile;
        }

        /// <summary>
        /// The course's slides, in the course's order
        /// </summary>
        public List<SlideV2> GetSlideReferencesWithFolders () {
            return Repo.Current.Main.Course.Slides;
        }

        public AccessDates CacheImplementation () {
            return new AccessDates ();
        }
    }

    /// <summary>
    /// When a block was studied; the model keeps the last study date only, so it answers both
    /// </summary>
    public class AccessDates {
        /// <summary>
        /// The date that means "never accessed"
        /// </summary>
        public static readonly DateTime Never = new DateTime (2017, 9, 1, 0, 0, 1, DateTimeKind.Utc);

        /// <summary>
        /// AccessDates.Never is the value for no recorded access, so callers compare against it.
        /// </summary>
        public DateTime GetLastAccessDate (string user, string type, string id) {
            // Only "Slide" looks up a slide. Every other type looks up Lessons by id.
            if (type == "Slide") {
                var status = Repo.Current.Main.Course.Slides.FirstOrDefault (s => s.Id == id)?.Entry?.StudyStatus;
                // A slide gets its unit's study date only when it is the unit's current slide and
                // the date was set. A unit whose current slide is another id gives Never for this
                // slide.
                return status != null && status.CurrentSlideID == id && status.StudyDate != DateTime.MinValue ? status.StudyDate : Never;
            }
            var block = LearnModel.Current.Lessons.FirstOrDefault (b => b.Id == id);
            // An unknown block id gives Never.
            return block?.DateAccessed ?? Never;
        }

        public DateTime GetFirstAccessDate (string user, string type, string id) {
            // The model keeps one date, so the first and last access are always equal.
            return GetLastAccessDate (user, type, id);
        }
    }
}

namespace LANDELIN.Common {
    /// <summary>
    /// The app's services as the shared screens reach them
    /// </summary>
    public static class CoreGlobals {
        public static AppManagerServices AppManager { get; } = new AppManagerServices ();
    }

    public class AppManagerServices {
        /// <summary>
        /// The same instance as App.BLL, not a copy.
        /// </summary>
        public LANDELIN.iOS.StudyBll BLL => LANDELIN.iOS.App.BLL;
    }
}
