// Stand-in for Apple's AVFoundation (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// No sound device: speech prints what it would say ("SPEAK: text") and reports it finished at once.
using System;
using Foundation;
using UIKit;

namespace AVFoundation
{
    public partial class AVSpeechSynthesisVoice : NSObject
    {
        AVSpeechSynthesisVoice(string language)
        {
            Language = language;
        }

        public string Language { get; }

        public static string CurrentLanguageCode => "en-US";

        public static AVSpeechSynthesisVoice FromLanguage(string language) => new AVSpeechSynthesisVoice(language ?? CurrentLanguageCode);

    }

    public partial class AVSpeechUtterance : NSObject
    {
        public const float MinimumSpeechRate = 0f;
        public const float DefaultSpeechRate = 0.5f;
        public const float MaximumSpeechRate = 1f;

        public AVSpeechUtterance(string speechString)
        {
            SpeechString = speechString ?? string.Empty;
        }

        public static AVSpeechUtterance FromString(string speechString) => new AVSpeechUtterance(speechString);

        public string SpeechString { get; }
        public AVSpeechSynthesisVoice Voice { get; set; }
        public float Rate { get; set; } = DefaultSpeechRate;
        public float PitchMultiplier { get; set; } = 1;
        public float Volume { get; set; } = 1;
    }

    public enum AVSpeechBoundary : long
    {
        Immediate,
        Word,
    }

    public class AVSpeechSynthesizerUteranceEventArgs : EventArgs
    {
        public AVSpeechSynthesizerUteranceEventArgs(AVSpeechUtterance utterance)
        {
            Utterance = utterance;
        }

        public AVSpeechUtterance Utterance { get; }
    }

    public partial class AVSpeechSynthesizerDelegate : NSObject
    {
        public virtual void DidStartSpeechUtterance(AVSpeechSynthesizer synthesizer, AVSpeechUtterance utterance)
        {
        }

        public virtual void DidFinishSpeechUtterance(AVSpeechSynthesizer synthesizer, AVSpeechUtterance utterance)
        {
        }

        public virtual void DidCancelSpeechUtterance(AVSpeechSynthesizer synthesizer, AVSpeechUtterance utterance)
        {
        }

    }

    public partial class AVSpeechSynthesizer : NSObject
    {
        public AVSpeechSynthesizerDelegate Delegate { get; set; }
        public bool Speaking => false;
        public bool Paused => false;

        public event EventHandler<AVSpeechSynthesizerUteranceEventArgs> DidStartSpeechUtterance;
        public event EventHandler<AVSpeechSynthesizerUteranceEventArgs> DidFinishSpeechUtterance;

        /// <summary>Prints "SPEAK: text", then reports the utterance started and finished.</summary>
        public void SpeakUtterance(AVSpeechUtterance utterance)
        {
            if (utterance == null)
            {
                throw new ArgumentNullException(nameof(utterance));
            }
            StandIn.Say("SPEAK: " + utterance.SpeechString);
            Delegate?.DidStartSpeechUtterance(this, utterance);
            DidStartSpeechUtterance?.Invoke(this, new AVSpeechSynthesizerUteranceEventArgs(utterance));
            Delegate?.DidFinishSpeechUtterance(this, utterance);
            DidFinishSpeechUtterance?.Invoke(this, new AVSpeechSynthesizerUteranceEventArgs(utterance));
        }

        public bool StopSpeaking(AVSpeechBoundary boundary) => true;
        public bool PauseSpeaking(AVSpeechBoundary boundary) => true;
        public bool ContinueSpeaking() => true;
    }

    public enum AVAudioSessionCategory
    {
        Ambient,
        SoloAmbient,
        Playback,
        Record,
        PlayAndRecord,
    }

    public partial class AVAudioSession : NSObject
    {
        static readonly AVAudioSession shared = new AVAudioSession();

        public static AVAudioSession SharedInstance() => shared;

        public AVAudioSessionCategory Category { get; private set; } = AVAudioSessionCategory.SoloAmbient;
        public bool Active { get; private set; }

        public NSError SetCategory(AVAudioSessionCategory category)
        {
            Category = category;
            return null;
        }

        public NSError SetActive(bool active)
        {
            Active = active;
            return null;
        }
    }
}
