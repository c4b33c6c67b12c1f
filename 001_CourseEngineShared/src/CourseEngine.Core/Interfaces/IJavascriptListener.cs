using System.Threading.Tasks;
using System.Collections.Generic;

namespace CourseEngine.Core.Interfaces
{
    /// <summary>
    /// Receives what comes back from script: results of calls and calls made from the page.
    /// </summary>
    public interface IJavascriptListener
    {
        /// <summary>
        /// Result of the call if the success is true, otherwise it is an error message
        /// </summary>
        Task<int> ReceivedScriptResult(bool success, string message);


        void CalledFromScript(string args);
        void CalledFromScript(string cmd, string args);
        void CalledFromScript(Dictionary<string, string> args);
    }
}
