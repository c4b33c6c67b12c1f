using System.Threading.Tasks;

namespace CourseEngine.Core.Interfaces
{
    /// <summary>
    /// Runs script in a web view. Listener receives results and calls back from script, and
    /// WebObject holds the methods script may call. The Async variants return the JSON response as
    /// a string.
    /// </summary>
    public interface IJavascriptProvider
    {
        /// <summary>
        /// Instance of a class that implements the IJavascriptListener interface
        /// </summary>
        IJavascriptListener Listener { get; set; }

        /// <summary>
        /// Instance of an object that implements methods to be called from javascript
        /// </summary>
        object WebObject { get; set; }

        /// <summary>
        /// Execut a JS method with no response
        /// </summary>
        void ExecuteScript(string script, string args);
        
        /// <summary>
        /// Executes a method and waits for a response - response is JSON
        /// </summary>
        Task<string> ExecuteScriptAsync(string script, string args);
        
        /// <summary>
        /// Executes a method in the WebView
        /// </summary>
        void ExecuteJsonScript(string script, string args);
        
        
        /// <summary>
        /// Calls a javascript method and waits for the response - response is JSON
        /// </summary>
        Task<string> ExecuteJsonScriptAsync(string script, string args);

        /// <summary>
        /// Call to do cleanup - may not be applicable to all platforms
        /// </summary>
        void Cleanup();
    }
}
