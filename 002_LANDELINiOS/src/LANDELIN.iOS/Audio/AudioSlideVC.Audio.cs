using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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

        public Task<int> ReceivedScriptResult (bool success, string message) => Task.FromResult (success ? 0 : -1);

        void WireAudio ()
        {
            btnPlay.TouchUpInside += (sender, e) => PlayPause ();
            btnNext.TouchUpInside += (sender, e) => NextSlide ();
            btnPrior.TouchUpInside += (sender, e) => PriorSlide ();
            btnGotoStart.TouchUpInside += (sender, e) => GoToSlide (0, true);
            btnGotoEnd.TouchUpInside += (sender, e) => GoToSlide (_slides.Count - 1, true);
            btnClose.TouchUpInside += (sender, e) => BackToLandingPage ();
            laySwipe.AddGestureRecognizer (new UISwipeGestureRecognizer (SwipeLeft) { Direction = UISwipeGestureRecognizerDirection.Left });
            laySwipe.AddGestureRecognizer (new UISwipeGestureRecognizer (SwipeRight) { Direction = UISwipeGestureRecognizerDirection.Right });
        }

        void PlayPause ()
        {
            if (_playing)
            {
                CancelSpeech ();
                return;
            }
            _playing = true;
            btnPlay.SetImage (UIImage.FromBundle ("Pause_btn_1_large.png"), UIControlState.Normal);
            var slide = _slides [_index];
            _activeId = slide.SlideId;
            TextToSpeechProvider.Speak (slide.Text, () => Played (slide));
        }

        void Played (SlideV2 slide)
        {
            if (slide.Entry?.StudyStatus != null)
                slide.Entry.StudyStatus.AudioStudyDate = DateTime.Now;
            LearnModel.Current.UpdateAudioSlideSeenCount (slide, true);
            _playing = false;
            _activeId = null;
            btnPlay.SetImage (UIImage.FromBundle ("Play_btn_1_large.png"), UIControlState.Normal);
        }

        void PlayFromPauseAddress ()
        {
            _pauseAddress = null;
            PlayPause ();
        }

        /// <summary>Keeps the shown slide's thumbnail in the middle of the scroller</summary>
        void CheckLocation (UIScrollView scroller, int delay = 0)
        {
            var x = _index * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING) - scroller.Frame.Width / 2;
            scroller.SetContentOffset (new CGPoint (x < 0 ? 0 : x, 0), delay > 0);
        }

        void UpdateTopBottomViewVisibilities ()
        {
            layPrior.Hidden = _slides.Count < 2;
            layNext.Hidden = _slides.Count < 2;
        }

        void BackToLandingPage ()
        {
            CancelSpeech ();
            if (PresentingViewController != null)
                DismissViewController (true, null);
            else
                NavigationController?.PopViewController (true);
            _caller?.Refresh ();
        }

        void ExtractContents (string args)
        {
            if (!string.IsNullOrEmpty (args))
                TextToSpeechProvider.Speak (args);
        }

        /// <summary>
        /// The slide's script animations (reveal, hide, rotate, zoom) step the shown slide through showSlide.
        /// </summary>
        class SlideJavascriptProvider
        {
            readonly List<string> _items;
            readonly CancellationToken _token;

            public Action<double> showSlide;

            public SlideJavascriptProvider (List<string> items, CancellationToken token)
            {
                _items = items;
                _token = token;
            }

            public class SlideAction
            {
                public SlideAction (Dictionary<string, string> args)
                {
                    origin = new SlideOrigin {
                        Comprehension = args.TryGetValue ("comprehension", out var c) ? c : null,
                        Spatial = args.TryGetValue ("spatial", out var s) ? s : null,
                        Procedural = args.TryGetValue ("procedural", out var p) ? p : null
                    };
                    value1 = args.TryGetValue ("value1", out var v1) && double.TryParse (v1, out var d1) ? d1 : 0;
                    value2 = args.TryGetValue ("value2", out var v2) && double.TryParse (v2, out var d2) ? d2 : 0;
                }

                public SlideOrigin origin;
                public double value1;
                public double value2;
            }

            public class SlideOrigin
            {
                public string Comprehension;
                public string Spatial;
                public string Procedural;
            }

            public Task Revealing (SlideAction action) => Step (action.value1, action.value2);

            public Task Hiding (SlideAction action) => Step (action.value1, action.value2);

            public Task Rotating (SlideAction action) => Step (action.value2, action.value2);

            public Task Zooming (SlideAction action) => Step (action.value2, action.value2);

            async Task Step (double from, double to)
            {
                var step = from <= to ? 1 : -1;
                for (var n = from; step > 0 ? n <= to : n >= to; n += step)
                {
                    if (_token.IsCancellationRequested)
                        return;
                    showSlide?.Invoke (n);
                    await Task.Yield ();
                }
            }
        }
    }
}
