using System;
using System.Linq;
using CourseEngine.Core;

namespace LANDELIN.iOS {
    /// <summary>
    /// The screens' access to the course's study records, handed on to LearnModel
    /// </summary>
    public static class App {
        public static StudyBll BLL { get; } = new StudyBll ();
    }

    public class StudyBll {
        public SlidesBll Slides { get; } = new SlidesBll ();
    }

    public class SlidesBll {
        /// <summary>
        /// The user whose records are shown: the active profile
        /// </summary>
        public string GetUserForHighlightedSlides () {
            return LearnModel.Current.ActiveProfile;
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

        public DateTime GetLastAccessDate (string user, string type, string id) {
            var block = LearnModel.Current.Lessons.FirstOrDefault (b => b.Id == id);
            return block?.DateAccessed ?? Never;
        }

        public DateTime GetFirstAccessDate (string user, string type, string id) {
            return GetLastAccessDate (user, type, id);
        }
    }
}
