/*
 * Gives three screen controllers the same handler for a script's result: each writes the success
 * flag and message to the debug output, tagged with its class name, and answers 1 for success or 0
 * otherwise.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace LANDELIN.iOS {
    public partial class StudySlideVC {
        public Task<int> ReceivedScriptResult (bool success, string message) {
            Debug.WriteLine ($"StudySlideVC script result: {success} {message}");
            // The task is already complete, so an awaiting caller goes on at once; the message is
            // only logged.
            return Task.FromResult (success ? 1 : 0);
        }
    }

    public partial class ReferenceVC {
        public Task<int> ReceivedScriptResult (bool success, string message) {
            Debug.WriteLine ($"ReferenceVC script result: {success} {message}");
            return Task.FromResult (success ? 1 : 0);
        }
    }

    public partial class ReferenceSlideVC {
        public Task<int> ReceivedScriptResult (bool success, string message) {
            Debug.WriteLine ($"ReferenceSlideVC script result: {success} {message}");
            return Task.FromResult (success ? 1 : 0);
        }
    }
}
