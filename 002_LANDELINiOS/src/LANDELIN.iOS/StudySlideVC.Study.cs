/*
 * Fills the selected course's slide list and order from this screen's slides, then connects each
 * button to its navigation, favorite, notes, reference or close action. Every handler works on the
 * slide at _index, so that index must stay valid for _slides. UpdateSlide marks a single slide
 * seen. GeneratePreviews lays out one tappable thumbnail per slide along the scroller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS {
    public partial class StudySlideVC {
        /// <summary>
        /// Joins the buttons to what their names and the Show*/Hide* methods mean
        /// </summary>
        void WireButtons () {
            // The selected course gets this screen's slides and their ids in the same order, so
            // its order matches what the buttons step through.
            App.Selected.Slides = _slides;
            App.Selected.SlideOrder = _slides.Select (s => s.Id).ToList ();
            btnNext.TouchUpInside += (sender, e) => NextSlide ();
            btnPrior.TouchUpInside += (sender, e) => PriorSlide ();
            // _index is set before GoToSlide so later Next/Prior taps continue from the first
            // slide.
            btnGotoStart.TouchUpInside += (sender, e) => { _index = 0; GoToSlide (_index); };
            btnGotoEnd.TouchUpInside += (sender, e) => { _index = _slides.Count - 1; GoToSlide (_index); };
            btnFavorite.TouchUpInside += (sender, e) => ToggleFavorite ();
            btnNotes.TouchUpInside += (sender, e) => ShowNotes ();
            btnHideNotes.TouchUpInside += (sender, e) => HideNotes ();
            // Saves the text box as the notes of the slide shown at tap time.
            btnSaveNotes.TouchUpInside += (sender, e) => LearnModel.Current.SetSlideNotes (_slides[_index], txvNotes.Text);
            btnDeleteNotes.TouchUpInside += (sender, e) => {
                // Null is passed to remove the notes, and the text box is emptied so the cleared
                // state shows.
                LearnModel.Current.SetSlideNotes (_slides[_index], null);
                txvNotes.Text = "";
            };
            btnGoTo.TouchUpInside += (sender, e) => ShowDropdown ();
            btnCloseDropdown.TouchUpInside += (sender, e) => HideDropdown ();
            btnRef.TouchUpInside += (sender, e) => {
                // a slide without a reference has nothing to open
                if (!string.IsNullOrEmpty (_slides[_index].ReferenceID))
                    NavigationController.PushViewController (new ReferenceVC (_slides[_index].ReferenceID), true);
            };
            btnClose.TouchUpInside += (sender, e) => {
                // The screen is popped first and then the caller, if one was given, is refreshed
                // so it reflects favorites or views changed here.
                NavigationController.PopViewController (true);
                _caller?.Refresh ();
            };
        }

        void ToggleFavorite () {
            var slide = _slides[_index];
            Repo.Current.Favorites.Toggle (slide.Id);
            // The image and Selected state are read from slide.IsFavorite after the toggle: red
            // when it is a favorite, white otherwise.
            btnFavorite.SetImage (UIImage.FromFile (slide.IsFavorite ? "Images/Study/Favorite-Red18.png" : "Images/Study/Favorite-White18.png"), UIControlState.Normal);
            btnFavorite.Selected = slide.IsFavorite;
        }

        /// <summary>
        /// Marks the slide shown seen
        /// </summary>
        void UpdateSlide () {
            if (_updateSlide == null)
                return;
            _updateSlide.Viewed = true;
            // The slide is passed as a one-item list, together with the flag true and 0.
            App.Selected.SetSlideViewed (new List<SlideV2> { _updateSlide }, true, 0);
        }

        /// <summary>
        /// Puts a thumbnail per slide in the scroller (tagged with the slide's index), each going to its slide
        /// </summary>
        void GeneratePreviews (int index) {
            for (int i = 0; i < _slides.Count; i++) {
                // The loop variable is copied because a C# for variable is shared across
                // iterations; without the copy, every thumbnail's handler would see the final
                // value, _slides.Count.
                var idx = i;
                // Thumbnails are square, and each one starts a full width plus spacing after the
                // last, so thumbnail i = 2 starts at 2 × (THUMBNAIL_WIDTH + THUMBNAIL_SPACING).
                var thumb = new UIButton (new CGRect (i * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING), 0, THUMBNAIL_WIDTH, THUMBNAIL_WIDTH)) { Tag = i };
                thumb.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                thumb.TouchUpInside += (sender, e) => { _index = idx; GoToSlide (_index, true); };
                layScroll.AddSubview (thumb);
            }
            // The content width is Count × (width + spacing), which covers the last thumbnail plus
            // one trailing gap so the scroller can reach it.
            layScroll.ContentSize = new CGSize (_slides.Count * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING), THUMBNAIL_WIDTH);
        }
    }
}
