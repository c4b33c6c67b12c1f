using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using CoreGraphics;
using Foundation;
using LANDELIN.iOS.Helpers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The narrated flashcards: play reads the question, then the answer, and counts the card as heard; shuffle
    /// mixes the deck; close returns to the list.
    /// </summary>
    public partial class AudioFlashcardVC
    {
        bool _closed;

        public Task<int> ReceivedScriptResult (bool success, string message) => Task.FromResult (success ? 0 : -1);

        /// <summary>Reads a side of the card; after the question of a played card comes its answer</summary>
        void SpeakText (string text, string id)
        {
            // A read that starts while stopped counts as the question, so while play is on Spoken
            // reads the answer after it.
            if (_speakType == AudioSpeakTypes.Stop)
                _speakType = AudioSpeakTypes.Question;
            TextToSpeechProvider.Speak (text, () => Spoken (id));
        }

        void Spoken (string id)
        {
            var card = _slides.FirstOrDefault (s => s.Id == id);
            // A played question is followed by that card's answer, so the seen count waits until
            // the answer ends.
            if (_playing && _speakType == AudioSpeakTypes.Question && card != null)
            {
                _speakType = AudioSpeakTypes.Answer;
                SpeakText (card.Answer.Text, id);
                return;
            }
            // A card counts as heard only after its last side is read; an id matching no card just
            // stops playback.
            if (card != null)
                LearnModel.Current.UpdateAudioFlashcardSeenCount (card, true);
            StopPlaying ();
        }

        void StopPlaying ()
        {
            TextToSpeechProvider.CancelSpeech ();
            _playing = false;
            _speakType = AudioSpeakTypes.Stop;
            btnPlay.SetImage (UIImage.FromBundle ("SpeakOn"), UIControlState.Normal);
        }

        void Shuffle ()
        {
            StopPlaying ();
            var random = new Random ();
            // Each card gets a fresh random key to sort by, and the deck starts again at the first
            // card.
            _slides = _slides.OrderBy (s => random.Next ()).ToList ();
            _index = 0;
            ShowSlide ();
        }

        /// <summary>Shows the card's question in the page and its place in the deck</summary>
        void ShowCard (WKWebView web)
        {
            var card = _slides [_index];
            web.LoadHtmlString (card.Flashcard?.HTML ?? card.Html, NSBundle.MainBundle.BundleUrl);
            lblChapter.Text = $"{_index + 1} of {_slides.Count}";
        }

        void PlaceLabel (int x, int width, UILabel label, string text)
        {
            label.Frame = new CGRect (x, label.Frame.Y, width, label.Frame.Height);
            label.Text = text;
        }

        CGRect GetLayoutFrame ()
        {
            var frame = laySlides.Frame;
            // The width leaves the left margin on both sides and the height stops above the
            // footer. E.g. view 375x812, frame at (16, 100): 375 - 32 = 343 wide, 812 - 100 - 116
            // = 596 high.
            return new CGRect (frame.X, frame.Y, View.Bounds.Width - 2 * frame.X, View.Bounds.Height - frame.Y - FooterHeight);
        }

        /// <summary>
        /// A missing file gives an empty array, which RenderContainer skips.
        /// </summary>
        async Task<byte []> ReadFileBytes (string path) =>
            File.Exists (path) ? await File.ReadAllBytesAsync (path) : new byte [0];

        Task RenderContainer (UIImageView view, byte [] data, bool fill, bool clip)
        {
            if (data.Length > 0)
                InvokeOnMainThread (() => {
                    // Image views are changed only on the main thread; data that is not an image
                    // keeps the current picture.
                    view.Image = UIImage.LoadFromData (NSData.FromArray (data)) ?? view.Image;
                    view.ContentMode = fill ? UIViewContentMode.ScaleAspectFill : UIViewContentMode.ScaleAspectFit;
                    view.ClipsToBounds = clip;
                });
            return Task.CompletedTask;
        }

        /// <summary>At the deck's end: yes starts it over, no closes it</summary>
        Action<bool> GetTryAgainPermissionCallback () => yes => {
            if (yes)
            {
                _index = 0;
                ShowSlide ();
            }
            else
            {
                // The index is left on the last card before closing.
                _index = _slides.Count - 1;
                ClosePage ();
            }
        };

        void ClosePage (string args = null)
        {
            StopPlaying ();
            // covered by what it presents (an image zoomed in WebViewVC), the screen stays
            if (_closed || PresentedViewController != null)
                return;
            // Set before leaving so a later call, such as the one from ViewWillDisappear after the
            // close button, does nothing.
            _closed = true;
            // Popped only when on top of a navigation stack, dismissed only when presented outside
            // one; the caller refreshes in every case.
            if (NavigationController != null && NavigationController.TopViewController == this)
                NavigationController.PopViewController (true);
            else if (PresentingViewController != null && NavigationController == null)
                DismissViewController (true, null);
            _caller?.Refresh ();
        }
    }
}
