/*
 * Reads and narrates the references one at a time. The `_slides` list and the `_index` cursor are
 * moved by the pager methods. `_playing` and `_activeId` hold the narration state that the play
 * button, the pager buttons and close all check or reset. A reference counts as heard only when
 * the speech completion callback reaches `Played`. Closing cancels speech before leaving and then
 * refreshes the calling list so its counts are current.
 */
using System;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The narrated references' controls: play/pause speaks the reference's text and counts it as heard, the pager
    /// buttons move through the references, close returns to the list.
    /// </summary>
    public partial class AudioReferenceVC
    {
        /// <summary>
        /// Completes at once, mapping success to 0 and failure to -1.
        /// </summary>
        public Task<int> ReceivedScriptResult (bool success, string message) => Task.FromResult (success ? 0 : -1);

        void WireAudio ()
        {
            btnPlay.TouchUpInside += (sender, e) => PlayPause ();
            // Each move cancels the running narration first, so the old reference's text is not
            // spoken over the new one.
            btnNext.TouchUpInside += (sender, e) => { CancelSpeech (); NextSlide (); };
            btnPrior.TouchUpInside += (sender, e) => { CancelSpeech (); PriorSlide (); };
            btnGotoStart.TouchUpInside += (sender, e) => { CancelSpeech (); GoToSlide (0, true); };
            btnGotoEnd.TouchUpInside += (sender, e) => { CancelSpeech (); GoToSlide (_slides.Count - 1, true); };
            btnClose.TouchUpInside += (sender, e) => Close ();
        }

        void PlayPause ()
        {
            // A press while speaking acts as pause: it cancels and returns without starting new
            // speech.
            if (_playing)
            {
                CancelSpeech ();
                return;
            }
            _playing = true;
            btnPlay.SetTitle ("Pause", UIControlState.Normal);
            // The reference is captured for the callback, so the one actually spoken is credited
            // even if `_index` moves meanwhile.
            var reference = _slides [_index];
            _activeId = reference.SlideId;
            TextToSpeechProvider.Speak (reference.Text, () => Played (reference));
        }

        void Played (ReferenceV2 reference)
        {
            // Runs from the `Speak` completion callback. It records the reference as seen in
            // `LearnModel`, then clears the playing state so the next press starts fresh.
            LearnModel.Current.UpdateAudioReferenceSeenCount (reference, true);
            _playing = false;
            _activeId = null;
            btnPlay.SetTitle ("Play", UIControlState.Normal);
        }

        /// <summary>Stops the narration</summary>
        void StopNarration ()
        {
            TextToSpeechProvider.CancelSpeech ();
            _playing = false;
            btnPlay?.SetTitle ("Play", UIControlState.Normal);
        }

        void Close ()
        {
            CancelSpeech ();
            // A modally presented screen is dismissed; a pushed one is popped.
            if (PresentingViewController != null)
                DismissViewController (true, null);
            else
                NavigationController?.PopViewController (true);
            _caller?.Refresh ();
        }
    }
}
