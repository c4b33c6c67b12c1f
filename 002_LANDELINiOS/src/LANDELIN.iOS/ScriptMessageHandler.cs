using WebKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// Receives the messages a bundled page posts to "iosListener"; the pages shown by WebViewVC need no answer.
    /// </summary>
    public class ScriptMessageHandler : WKScriptMessageHandler
    {
        /// <summary>
        /// The body is empty, so each posted message is dropped unread.
        /// </summary>
        public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
        }
    }
}
