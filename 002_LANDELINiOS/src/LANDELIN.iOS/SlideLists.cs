using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;
using WebKit;

namespace LANDELIN.iOS {
    public partial class SearchSlidesVC {
        Repo Repo => Repo.Current;

        AppState AppState { get; } = new AppState ();

        SlideSearch _search;

        /// <summary>
        /// The search over the course's slides
        /// </summary>
        SlideSearch Search => _search ??= new SlideSearch (this);

        /// <summary>
        /// The slides found by the last search
        /// </summary>
        public List<SlideV2> Results { get; private set; } = new List<SlideV2> ();

        void Dismiss (bool animated) {
            NavigationController?.PopViewController (animated);
        }

        /// <summary>
        /// Lists the course's slides whose text holds every word typed (any case)
        /// </summary>
        public class SlideSearch {
            readonly SearchSlidesVC _vc;

            public SlideSearch (SearchSlidesVC vc) {
                _vc = vc;
            }

            public void ShowKeywords (string text) {
                // A null separator splits on any whitespace. Empty or blank text gives no words,
                // and that clears the results instead of listing every slide.
                var words = (text ?? "").Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Each word must occur somewhere in the slide's text as a substring, in any order,
                // so "heart rate" matches "Rate of the heart". A slide with null Text matches
                // nothing.
                _vc.Results = words.Length == 0
                    ? new List<SlideV2> ()
                    : _vc.Slides.Where (s => words.All (w => (s.Text ?? "").IndexOf (w, StringComparison.OrdinalIgnoreCase) >= 0)).ToList ();
                // The table may not be loaded yet. When it is, the reload shows the new Results.
                _vc.tv?.ReloadData ();
            }
        }
    }

    /// <summary>
    /// A found slide's row: opens the slide viewer on the results at its row
    /// </summary>
    [Register ("SlideSearchCell")]
    public class SlideSearchCell : SlideCellView {
        public static readonly UINib SearchNib = UINib.FromName ("SlideSearchCell", NSBundle.MainBundle);

        List<SlideV2> _results;
        int _index;
        UINavigationController _navigation;
        CourseEngine.Core.Interfaces.IRefresh _caller;

        public SlideSearchCell (IntPtr handle) : base (handle) {
        }

        /// <summary>
        /// The index must be within the results. The cell keeps the whole list so the viewer can
        /// page through the same results.
        /// </summary>
        public void Show (List<SlideV2> results, int index, UINavigationController navigation, CourseEngine.Core.Interfaces.IRefresh caller) {
            _results = results;
            _index = index;
            _navigation = navigation;
            _caller = caller;
            Slide = results[index];
        }

        public async void OnClick () {
            // The viewer opens on the same list, at this cell's index.
            _navigation.PushViewController (new StudySlideVC (_results, _caller, _index, false, false, true), true);
        }
    }

    public partial class SlideNotesVC {
        Repo Repo => Repo.Current;

        AppState AppState { get; } = new AppState ();

        void Dismiss (bool animated) {
            NavigationController?.PopViewController (animated);
        }

        /// <summary>
        /// The slides that have notes, in the course's order
        /// </summary>
        public List<SlideV2> NoteSlides => Slides.Where (s => !string.IsNullOrEmpty (s.Note)).ToList ();

        /// <summary>
        /// The notes' slide viewer: the segue "segSlideView" opens it on the slides with notes at the selected row
        /// </summary>
        public override void PerformSegue (string identifier, NSObject sender) {
            // Any other segue goes on to the base behaviour.
            if (identifier != "segSlideView") {
                base.PerformSegue (identifier, sender);
                return;
            }
            // The row is used as an index into NoteSlides, so the table's rows must follow that
            // order. With no row selected, the viewer opens on the first slide.
            var row = (int)(tv.IndexPathForSelectedRow?.Row ?? 0);
            NavigationController.PushViewController (new StudySlideVC (NoteSlides, this, row, false, true, false), true);
        }
    }

    /// <summary>
    /// A note's row: the slide's title and the note
    /// </summary>
    [Register ("NoteCell")]
    public class NoteCell : UITableViewCell {
        public static readonly UINib Nib = UINib.FromName ("NoteCell", NSBundle.MainBundle);

        [Outlet]
        UILabel lblSlide { get; set; }

        [Outlet]
        UILabel lblNote { get; set; }

        [Outlet]
        public WKWebView ReadView { get; set; }

        public NoteCell (IntPtr handle) : base (handle) {
        }

        public void Show (SlideV2 slide) {
            lblSlide.Text = slide.displayedText;
            lblNote.Text = slide.Note;
        }
    }

    /// <summary>
    /// The look of the notes list
    /// </summary>
    public static partial class Appearance {
        /// <summary>
        /// A note's text as the page the notes list shows
        /// </summary>
        public static string NotePage (string note) {
            // The note goes into the body as it stands, so any markup in it is rendered as HTML.
            return $"<html><body style='font-family:-apple-system;font-size:14px'>{note}</body></html>";
        }
    }

    public static class AppStyles {
        public static class Colors {
            public static UIColor TextColorWhite => UIColor.White;
            public static UIColor SlateAction => UIColor.FromRGB (62, 76, 89);
        }
    }
}
