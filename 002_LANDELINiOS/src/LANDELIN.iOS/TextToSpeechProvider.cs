using System;
using AVFoundation;
using WebKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// Reads a text aloud through the device's speech synthesizer (the sound implementation's AVSpeechSynthesizer)
    /// and tells the caller when it has finished; cancelling stops it.
    /// </summary>
    public static class TextToSpeechProvider
    {
        static Action _finished;

        static AVSpeechSynthesizer _observed;

        static AVSpeechSynthesizer Synthesizer
        {
            get
            {
                // The handler is attached once per synthesizer instance. If Sound.Impl hands out a
                // new one, the new one is subscribed too, and the old one keeps its handler.
                var speech = CourseEngine.Implementations.Sound.Impl?.Speech;
                if (speech != null && speech != _observed)
                {
                    speech.DidFinishSpeechUtterance += (sender, e) => Finished ();
                    _observed = speech;
                }
                return speech;
            }
        }

        public static WKWebView Webview { get; private set; }
        public static bool Scrolling { get; private set; }

        /// <summary>Speaks the text; finished runs when it has been spoken (not when it is cancelled)</summary>
        public static void Speak (string text, Action finished = null)
        {
            // Only one callback is kept, so a later Speak replaces an earlier one.
            _finished = finished;
            var utterance = new AVSpeechUtterance (text ?? "") {
                Voice = AVSpeechSynthesisVoice.FromLanguage (AVSpeechSynthesisVoice.CurrentLanguageCode),
                Rate = AVSpeechUtterance.DefaultSpeechRate
            };
            // With no synthesizer, nothing is spoken and finished never runs.
            Synthesizer?.SpeakUtterance (utterance);
        }

        public static void CancelSpeech ()
        {
            // The callback is cleared before stopping, so a finish raised by the stop calls
            // nothing.
            _finished = null;
            Synthesizer?.StopSpeaking (AVSpeechBoundary.Immediate);
        }

        public static void SetWebview (WKWebView webView) => Webview = webView;

        public static void SetScrolling (bool leftToRight) => Scrolling = leftToRight;

        static void Finished ()
        {
            var finished = _finished;
            // The callback is cleared before it runs, so it runs at most once and can itself call
            // Speak to set a new one.
            _finished = null;
            finished?.Invoke ();
        }
    }
}
