/*
 * Narrates slides one at a time through text-to-speech, moving through them with buttons and left
 * or right swipes on `laySwipe`. `_playing` and `_activeId` track the running narration, and
 * `_index` picks the slide to speak. When speech completes, `Played` stamps the entry's audio
 * study date, counts the slide as heard and restores the play image. `BackToLandingPage` cancels
 * speech, leaves by dismiss or pop, then refreshes the caller so its progress reflects what was
 * heard.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using CoreGraphics;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The narrated slides' controls: play/pause speaks the slide's text and counts it as heard, the pager buttons
    /// and swipes move through the slides, close returns to the list.
    /// </summary>
    public partial class AudioSlideVC
    {
        string ScenePath => "Audio/Slides";

        /// <summary>
        /// Completes synchronously: 0 on success, -1 on failure.
        /// </summary>
        public Task<int> ReceivedScriptResult (bool success, string message) => Task.FromResult (success ? 0 : -1);

        void WireAudio ()
        {
            btnPlay.TouchUpInside += (sender, e) => PlayPause ();
            btnNext.TouchUpInside += (sender, e) => NextSlide ();
            btnPrior.TouchUpInside += (sender, e) => PriorSlide ();
            btnGotoStart.TouchUpInside += (sender, e) => GoToSlide (0, true);
            btnGotoEnd.TouchUpInside += (sender, e) => GoToSlide (_slides.Count - 1, true);
            btnClose.TouchUpInside += (sender, e) => BackToLandingPage ();
            // Swipes on the overlay view give the same paging as the buttons.
            laySwipe.AddGestureRecognizer (new UISwipeGestureRecognizer (SwipeLeft) { Direction = UISwipeGestureRecognizerDirection.Left });
            laySwipe.AddGestureRecognizer (new UISwipeGestureRecognizer (SwipeRight) { Direction = UISwipeGestureRecognizerDirection.Right });
        }

        void PlayPause ()
        {
            // Pressing while speaking pauses by cancelling, without starting new speech.
            if (_playing)
            {
                CancelSpeech ();
                return;
            }
            _playing = true;
            // The button swaps to the pause image while speaking; `Played` swaps it back.
            btnPlay.SetImage (UIImage.FromBundle ("Pause_btn_1_large.png"), UIControlState.Normal);
            var slide = _slides [_index];
            _activeId = slide.SlideId;
            TextToSpeechProvider.Speak (slide.Text, () => Played (slide));
        }

        void Played (SlideV2 slide)
        {
            // The audio study date is stamped only when the slide's entry has a study status.
            if (slide.Entry?.StudyStatus != null)
                slide.Entry.StudyStatus.AudioStudyDate = DateTime.Now;
            LearnModel.Current.UpdateAudioSlideSeenCount (slide, true);
            _playing = false;
            _activeId = null;
            btnPlay.SetImage (UIImage.FromBundle ("Play_btn_1_large.png"), UIControlState.Normal);
        }

        /// <summary>
        /// Clears the pause address first; if narration is still running, `PlayPause` then cancels
        /// it instead of speaking.
        /// </summary>
        void PlayFromPauseAddress ()
        {
            _pauseAddress = null;
            PlayPause ();
        }

        /// <summary>Keeps the shown slide's thumbnail in the middle of the scroller</summary>
        void CheckLocation (UIScrollView scroller, int delay = 0)
        {
            // Offset puts the current thumbnail at mid-scroller. For example, with a width of 100,
            // a spacing of 10, an `_index` of 3 and a 200-wide scroller, x = 330 - 100 = 230.
            // Negative values near the start clamp to 0.
            var x = _index * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING) - scroller.Frame.Width / 2;
            // Animates only when `delay` is positive; the delay itself is not waited.
            scroller.SetContentOffset (new CGPoint (x < 0 ? 0 : x, 0), delay > 0);
        }

        void UpdateTopBottomViewVisibilities ()
        {
            // With fewer than two slides there is nowhere to page, so both pager areas hide.
            layPrior.Hidden = _slides.Count < 2;
            layNext.Hidden = _slides.Count < 2;
        }

        void BackToLandingPage ()
        {
            CancelSpeech ();
            // A modally presented screen is dismissed; a pushed one is popped. Either way the
            // caller refreshes afterwards.
            if (PresentingViewController != null)
                DismissViewController (true, null);
            else
                NavigationController?.PopViewController (true);
            _caller?.Refresh ();
        }

        void ExtractContents (string args)
        {
            // Null or empty text is not spoken.
            if (!string.IsNullOrEmpty (args))
                TextToSpeechProvider.Speak (args);
        }
    }
}
