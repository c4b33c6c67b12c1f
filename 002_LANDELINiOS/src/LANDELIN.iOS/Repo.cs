using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;

namespace LANDELIN.iOS {
    /// <summary>
    /// The screens' store of the course, notes and favourites, handed on to LearnModel
    /// </summary>
    public class Repo {
        public static Repo Current { get; } = new Repo ();

        public RepoMain Main { get; } = new RepoMain ();

        public NoteRepo Note { get; } = new NoteRepo ();

        public FavoritesRepo Favorites { get; } = new FavoritesRepo ();

        /// <summary>
        /// The slide or reference with this id
        /// </summary>
        internal static object Find (string id) {
            var course = Current.Main.Course;
            // Slides are searched before references, so an id used by both resolves to the slide.
            // The result is null when neither matches.
            return (object)course.Slides.FirstOrDefault (s => s.Id == id) ?? course.References.FirstOrDefault (r => r.Id == id);
        }
    }

    public class RepoMain {
        public CourseRepo Course { get; } = new CourseRepo ();

        /// <summary>
        /// Saves a note on its slide or reference; the user and location stay in AppState
        /// </summary>
        public void AddOrUpdate (object item) {
            // Items that are not a UserNote are ignored, and so is a note whose SlideId matches no
            // slide or reference.
            if (item is UserNote note) {
                switch (Repo.Find (note.SlideId)) {
                    case SlideV2 slide:
                        LearnModel.Current.SetSlideNotes (slide, note.Note);
                        break;
                    case ReferenceV2 reference:
                        LearnModel.Current.SetReferenceNotes (reference, note.Note);
                        break;
                }
            }
        }

        /// <summary>
        /// Removes a note, known by "slide id-user id"
        /// </summary>
        public void Remove<T> (string key) where T : UserNote {
            var suffix = "-" + AppState.CurrentUser.Id;
            // For example, key "s12-u7" with user id "u7" gives "s12". A key without the suffix is
            // used whole.
            var id = key.EndsWith (suffix) ? key.Substring (0, key.Length - suffix.Length) : key;
            // Removing means saving a null note through AddOrUpdate.
            AddOrUpdate (new UserNote { SlideId = id, Note = null });
        }
    }

    /// <summary>
    /// The active course's slides, references and questions, in the course's order
    /// </summary>
    public class CourseRepo {
        /// <summary>
        /// With no active resource this is empty. Each read of Slides, References or Questions
        /// rebuilds its list from here.
        /// </summary>
        IEnumerable<LearnBlockV2> Lessons => (LearnModel.Current.ActiveResource?.Blocks ?? new List<LearnBlockV2> ()).OrderBy (l => l.SequenceNumber);

        public List<SlideV2> Slides => Lessons.SelectMany (l => l.AllSlides).ToList ();

        /// <summary>
        /// Within each lesson, its References come before its ChildReferences.
        /// </summary>
        public List<ReferenceV2> References => Lessons.SelectMany (l => l.References.Concat (l.ChildReferences)).ToList ();

        public List<QuestionV2> Questions => Lessons.SelectMany (l => l.AllQuestions).ToList ();

        public ReferenceV2 GetReferenceById (string id) {
            return References.FirstOrDefault (r => r.Id == id);
        }
    }

    public class NoteRepo {
        public UserNote GetItemBySlideId (string id) {
            string note = null;
            switch (Repo.Find (id)) {
                case SlideV2 slide:
                    note = slide.Note;
                    break;
                case ReferenceV2 reference:
                    note = reference.Note;
                    break;
            }
            // An empty note counts as no note, so the result is null.
            return string.IsNullOrEmpty (note) ? null : new UserNote { SlideId = id, Note = note };
        }

        /// <summary>
        /// The note of the index-th slide that has one (course order)
        /// </summary>
        public UserNote GetItemAt (int index) {
            // Only slides count, not references. For example, if notes exist on the 2nd and 5th
            // slides, index 1 gives the 5th. ElementAt throws when index is negative or not below
            // the count of noted slides.
            var slide = Repo.Current.Main.Course.Slides.Where (s => !string.IsNullOrEmpty (s.Note)).ElementAt (index);
            return new UserNote { SlideId = slide.Id, Note = slide.Note };
        }

        public UserNote CreateNote (string id, string text) {
            return new UserNote { SlideId = id, Note = text };
        }
    }

    public class FavoritesRepo {
        /// <summary>
        /// Bookmarks the slide or reference, or clears its bookmark; whether it is a favourite now
        /// </summary>
        public Task<bool> Toggle (string id) {
            var model = LearnModel.Current;
            switch (Repo.Find (id)) {
                case SlideV2 slide:
                    if (slide.Bookmarked)
                        model.ClearSlideBookmark (slide);
                    else
                        model.BookmarkSlide (slide);
                    // Bookmarked is read after the model call, so the result is the slide's state
                    // afterwards.
                    return Task.FromResult (slide.Bookmarked);
                case ReferenceV2 reference:
                    if (reference.Bookmarked)
                        model.ClearReferenceBookmark (reference);
                    else
                        model.BookmarkReference (reference);
                    return Task.FromResult (reference.Bookmarked);
            }
            // For an unknown id nothing changes and the result is false.
            return Task.FromResult (false);
        }
    }

    public enum ScreenTypes {
        Slide,
        Reference
    }

    /// <summary>
    /// Where the user is in the app
    /// </summary>
    public class AppState {
        public static StudyUser CurrentUser { get; } = new StudyUser ();

        public static ScreenLocation CurrentLocation { get; } = new ScreenLocation ();

        /// <summary>
        /// The row a list screen opened the slide viewer at
        /// </summary>
        public int CurrentSlideIndex { get; set; }
    }

    public class StudyUser {
        /// <summary>
        /// Without an active profile the id is empty.
        /// </summary>
        public string Id => LearnModel.Current.ActiveProfile ?? "";
        public DateTime LastActivity { get; set; }
    }

    public class ScreenLocation {
        public string ScreenId { get; set; }
        public ScreenTypes ScreenType { get; set; }
    }
}
