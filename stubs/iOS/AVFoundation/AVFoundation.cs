// Stand-in for Apple's AVFoundation (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// No sound device: speech prints what it would say ("SPEAK: text") and reports it finished at once.
using System;
using Foundation;
using UIKit;

namespace AVFoundation
{
    public partial class AVSpeechSynthesisVoice : NSObject
    {
        public static string CurrentLanguageCode => "en-US";

        public static AVSpeechSynthesisVoice FromLanguage(string language) => new AVSpeechSynthesisVoice();
    }

    public partial class AVSpeechUtterance : NSObject
    {
        public const float DefaultSpeechRate = 0.5f;

        public AVSpeechUtterance(string speechString)
        {
            SpeechString = speechString ?? string.Empty;
        }

        public string SpeechString { get; }
        public AVSpeechSynthesisVoice Voice { get; set; }
        public float Rate { get; set; } = DefaultSpeechRate;
    }

    public enum AVSpeechBoundary : long
    {
        Immediate,
        Word,
    }

    public class AVSpeechSynthesizerUteranceEventArgs : EventArgs
    {
    }

    public partial class AVSpeechSynthesizer : NSObject
    {
        public event EventHandler<AVSpeechSynthesizerUteranceEventArgs> DidFinishSpeechUtterance;

        /// <summary>Prints "SPEAK: text", then reports the utterance finished.</summary>
        public void SpeakUtterance(AVSpeechUtterance utterance)
        {
            if (utterance == null)
            {
                throw new ArgumentNullException(nameof(utterance));
            }
            StandIn.Say("SPEAK: " + utterance.SpeechString);
            DidFinishSpeechUtterance?.Invoke(this, new AVSpeechSynthesizerUteranceEventArgs());
        }

        public bool StopSpeaking(AVSpeechBoundary boundary) => true;
    }
}
