// Stand-in for Apple's WebKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
namespace WebKit
{
    public partial class WKWebView
    {
        /// <summary>The binding's other spelling of EvaluateJavaScript: runs no script, completes with no result.</summary>
        public void EvaluateJavascript(string javascript, WKJavascriptEvaluationResult completionHandler) =>
            EvaluateJavaScript(javascript, completionHandler);
    }
}
