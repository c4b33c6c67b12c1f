/*
 * Holds the platform services as static slots that the app fills at start.
 * CourseEngineImplementationBase.Initialize sets Current, and each SetImpl fills its class's Impl,
 * which stays null until then.
 */
namespace CourseEngine
{
    /// <summary>
    /// The platform implementations the app registers at start
    /// </summary>
    public class CourseEngineImplementationBase
    {
        /// <summary>
        /// Null until Initialize runs; each call to Initialize replaces it with a new instance.
        /// </summary>
        public static CourseEngineImplementationBase Current { get; private set; }

        /// <summary>
        /// Whether the app may fetch updates over the network (off: the app works on its bundled content)
        /// </summary>
        public bool NetworkGet => Xamarin.Essentials.Preferences.Get("NetworkGet", false);

        public static void Initialize()
        {
            Current = new CourseEngineImplementationBase();
        }
    }
}

namespace CourseEngine.Implementations
{
    public static class Applications
    {
        public static iOS.ApplicationImplIOS Impl { get; private set; }

        public static void SetImpl(iOS.ApplicationImplIOS impl) => Impl = impl;

        /// <summary>
        /// SetImpl must have run first; while Impl is still null this throws
        /// NullReferenceException.
        /// </summary>
        public static void SetPushToken(string token) => Impl.PushToken = token;
    }

    public static class Files
    {
        public static iOS.FileImplIOS Impl { get; private set; }

        public static void SetImpl(iOS.FileImplIOS impl) => Impl = impl;
    }

    public static class Sound
    {
        public static iOS.SoundImplIOS Impl { get; private set; }

        public static void SetImpl(iOS.SoundImplIOS impl) => Impl = impl;
    }

    public static class Storage
    {
        public static iOS.StorageImplIOS Impl { get; private set; }

        public static void SetImpl(iOS.StorageImplIOS impl) => Impl = impl;
    }
}

namespace CourseEngine.Implementations.iOS
{
    public class ApplicationImplIOS
    {
        public string PushToken { get; set; }
    }

    public class FileImplIOS
    {
        /// <summary>
        /// Forwarded from FileSystemProvider on each read rather than stored here.
        /// </summary>
        public string DataDirectory => LANDELIN.iOS.Providers.FileSystemProvider.DataDirectory;
    }

    public class SoundImplIOS
    {
        /// <summary>
        /// One synthesizer per SoundImplIOS, created with the instance and kept for its lifetime.
        /// </summary>
        public AVFoundation.AVSpeechSynthesizer Speech { get; } = new AVFoundation.AVSpeechSynthesizer();
    }

    public class StorageImplIOS
    {
        /// <summary>
        /// Read anew on each access; no reference to the defaults is stored.
        /// </summary>
        public Foundation.NSUserDefaults Defaults => Foundation.NSUserDefaults.StandardUserDefaults;
    }
}
