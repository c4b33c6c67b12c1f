using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;

namespace LANDELIN.iOS {
    public partial class ReferenceSlideVC {
        /// <summary>
        /// Joins the buttons to what their names and the Show*/Hide* methods mean
        /// </summary>
        void WireButtons () {
            btnNext.TouchUpInside += (sender, e) => NextSlide ();
            btnPrior.TouchUpInside += (sender, e) => PriorSlide ();
            // ShowSlide runs before GoToSlide so the content and note change before the thumbnail
            // strip scrolls.
            btnGotoStart.TouchUpInside += (sender, e) => { _index = 0; ShowSlide (); GoToSlide (_index); };
            btnGotoEnd.TouchUpInside += (sender, e) => { _index = _slides.Count - 1; ShowSlide (); GoToSlide (_index); };
            btnFavorite.TouchUpInside += (sender, e) => {
                var reference = _slides[_index];
                Repo.Current.Favorites.Toggle (reference.Id);
                // The title is chosen from FavoriteCourseID as read after the toggle.
                btnFavorite.SetTitle (reference.FavoriteCourseID > 0m ? Resources.RemoveFavorite : Resources.SaveFavorite, UIControlState.Normal);
            };
            btnNotes.TouchUpInside += (sender, e) => ShowNotes ();
            btnHideNotes.TouchUpInside += (sender, e) => HideNotes ();
            btnSaveNotes.TouchUpInside += (sender, e) => ReferenceV2Service.UpdateNote (_slides[_index], txvNotes.Text, PropertyService.CloudSync);
            btnDeleteNotes.TouchUpInside += (sender, e) => {
                // A null note deletes the note; the text box is cleared to match.
                ReferenceV2Service.UpdateNote (_slides[_index], null, PropertyService.CloudSync);
                txvNotes.Text = "";
            };
        }

        /// <summary>
        /// The reference about to be shown: its note in the notes panel, and seen
        /// </summary>
        void MarkShown () {
            // Records which reference's note is in the box. NextSlide and PriorSlide save the box
            // only while it still belongs to the shown reference.
            _updateSlide = _slides[_index];
            txvNotes.Text = _updateSlide.Note ?? "";
            // Signed-out users report course 0. AddSlideView finds the reference by refId alone.
            ReferenceV2Service.AddSlideView (App.Authenticated ? CourseService.CurrentCourse.CourseID : 0, _updateSlide.RefID, _updateSlide.Location);
        }

        /// <summary>
        /// Keeps only the references that belong in the favourites, notes or missed list
        /// </summary>
        void UpdateVisibleSlides () {
            // Only one filter applies, in this order: favourites, then notes, then missed.
            if (_favorites)
                _slides = _slides.Where (s => s.Bookmarked).ToList ();
            else if (_notes)
                _slides = _slides.Where (s => !string.IsNullOrEmpty (s.Note)).ToList ();
            else if (_missed)
                _slides = _slides.Where (s => s.Entry?.ReferenceStatus != null && s.Entry.ReferenceStatus.UnseenSlideIds.Contains (s.SlideId)).ToList ();
            // Keeps the index in range. With 3 slides left, an index of 7 becomes 2; an empty list
            // gives 0.
            _index = Math.Min (_index, Math.Max (_slides.Count - 1, 0));
        }

        /// <summary>
        /// Writes the references' pages to the caches folder, where the web view loads them from
        /// </summary>
        void GetLocalFiles () {
            // The first user caches directory, in a "References" folder created if absent.
            var folder = Path.Combine (NSSearchPath.GetDirectories (NSSearchPathDirectory.CachesDirectory, NSSearchPathDomain.User)[0], "References");
            Directory.CreateDirectory (folder);
            foreach (var reference in _slides) {
                // Files are named by Id and rewritten on every call. A null Html writes an empty
                // file.
                reference.Local = Path.Combine (folder, reference.Id + ".html");
                File.WriteAllText (reference.Local, reference.Html ?? "");
            }
        }
    }

    /// <summary>
    /// The reference viewer's records, handed on to LearnModel
    /// </summary>
    public static class ReferenceV2Service {
        /// <summary>
        /// Records that the reference was viewed: it is seen
        /// </summary>
        public static void AddSlideView (int courseId, string refId, string location) {
            var reference = Repo.Current.Main.Course.GetReferenceById (refId);
            if (reference != null)
                LearnModel.Current.UpdateReferenceSeenCount (reference, true);
        }

        public static void UpdateNote (ReferenceV2 reference, string note, bool cloudSync) {
            LearnModel.Current.SetReferenceNotes (reference, note);
        }

        /// <summary>
        /// The local file of a reference's picture, if the course has it
        /// </summary>
        public static string GetLocalImageWithSize (string link, int width) {
            if (string.IsNullOrEmpty (link))
                return null;
            // The picture is looked up under ContentPath, then the active resource's id, then
            // link. With no active resource, the id part is empty.
            var path = Path.Combine (Controller.ContentPath, LearnModel.Current.ActiveResource?.Id ?? "", link);
            // Null when the file is absent; the thumbnail builder skips such references.
            return File.Exists (path) ? path : null;
        }
    }

    public static class CourseService {
        /// <summary>
        /// A new object on each read, so CourseID always reflects the current active resource.
        /// </summary>
        public static CourseInfo CurrentCourse => new CourseInfo ();
    }

    /// <summary>
    /// The active course's number (its place in the course list, from 1)
    /// </summary>
    public class CourseInfo {
        /// <summary>
        /// The third course in the list gives 3. A resource not in the list gives IndexOf -1, so 0.
        /// </summary>
        public int CourseID => LearnModel.Current.Resources.IndexOf (LearnModel.Current.ActiveResource) + 1;
    }

    /// <summary>
    /// The reference viewer reports where it was opened; nothing here keeps it
    /// </summary>
    public static class STDService {
        public static void MarkSlideAccessed (int index, int count) {
        }

        public static void MarkViewAccessed () {
        }
    }

    public static class DialogService {
        public static Task ToastAlert (string title, string message) {
            Debug.WriteLine ($"{title}: {message}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Whether the full ("complete") edition was bought: the store answers not bought
    /// </summary>
    public static class CompleteValidator {
        public static bool IsComplete () {
            // Always false, so ShowSlide always takes the branch that loads the local HTML file.
            return false;
        }
    }

    public static class NativeImagingService {
        public static Task<object> SetImageTask (string path) {
            return Task.FromResult<object> (UIImage.FromFile (path));
        }
    }

    public static class PropertyService {
        /// <summary>
        /// Notes are not synchronised anywhere (no network)
        /// </summary>
        public static bool CloudSync => false;
    }
}

namespace LANDELIN.iOS.Controls {
    /// <summary>
    /// Thumbnail buttons of the reference scroller
    /// </summary>
    public class CirclesButton : UIButton {
        public CirclesButton (CoreGraphics.CGRect frame) : base (frame) {
        }
    }

    public class CornersButton : UIButton {
        public CornersButton (CoreGraphics.CGRect frame) : base (frame) {
        }
    }

    public class SquareButton : UIButton {
        public SquareButton (CoreGraphics.CGRect frame) : base (frame) {
        }
    }

    /// <summary>
    /// The current reference's thumbnail
    /// </summary>
    public class FilledButton : UIButton {
        public FilledButton (CoreGraphics.CGRect frame) : base (frame) {
        }

        /// <summary>
        /// The button itself, not a separate view.
        /// </summary>
        public UIButton Button => this;
    }

    public class FilledCornersButton : FilledButton {
        public FilledCornersButton (CoreGraphics.CGRect frame) : base (frame) {
        }
    }
}
