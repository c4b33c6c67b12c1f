/*
 * Connects a WKWebView page with a C# listener in both directions. Script messages posted by the
 * page go to the listener as a name and a body string. C# calls go the other way, mostly by
 * wrapping a script name and arguments in a page-side dispatchMessage call. The web object and
 * listener must be set through the properties first, because every script call does nothing while
 * no web view is set. A finished navigation sets Loaded, and Cleanup stops and disposes the web
 * view and drops both references.
 */
using System;
using System.Diagnostics;
using CourseEngine.Core.Interfaces;
using System.Threading.Tasks;
using CourseEngine.Core.Managers.Logging;
using WebKit;
using Foundation;
using CourseEngine.Core;
using UIKit;



namespace LANDELIN.iOS.Providers
{
    public partial class SlideJavascriptProvider : WKScriptMessageHandler, IWKNavigationDelegate, IJavascriptProvider
    {
        IJavascriptListener _listener;
        WKWebView _webObject;
        object _mapsVc;
        string _file;


        static bool UserInterfaceIdiomIsPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;


        public IJavascriptListener Listener { get { return _listener; } set { _listener = value; } }
        /// <summary>
        /// The value is cast with as, so anything that is not a WKWebView stores null, and every
        /// script call then does nothing.
        /// </summary>
        public object WebObject { get { return _webObject; } set { _webObject = value as WKWebView; } }
        public object MapsVC { set { _mapsVc = value; } }




        public SlideJavascriptProvider(string file = null)
        {
            _file = file;
        }

        public void Cleanup()
        {
            // Cleanup can run more than once, because a second call finds the web view already
            // null and only clears the fields.
            if (_webObject != null)
            {
                _webObject.StopLoading();
                _webObject.Dispose();
            }
            _webObject = null;

            _listener = null;
        }

        public void ExecuteScript(string js)
        {
            if (_webObject != null)
                this._webObject.EvaluateJavaScript(js, (result, err) =>
                {
                    Log.Debug($"Controller: Executed '{js}'");
                });
        }

        public void ExecuteJsonScript(string script, string args)
        {
            if (_webObject != null)
            {
                // The args text is inserted unquoted, so it must be a JavaScript literal. For
                // example, script "open" with args {"id":3} gives dispatchMessage('open',
                // {"id":3});.
                var js = $"dispatchMessage('{script}', {args});";
                Log.Message($"SlideJavascriptProvider.ExecuteJsonScript(web): {js}");
                this._webObject.EvaluateJavaScript(js, (result, err) =>
                {
                    Log.Debug($"Controller: Executed '{js}'");
                });
            }
        }

        public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
            // A null body reaches the listener as a null string.
            _listener?.CalledFromScript(message.Name, message.Body?.ToString());
        }

        [Export("webView:didFinishNavigation:")]
        public void DidFinishNavigation(WebKit.WKWebView webView, WKNavigation navigation)
        {
            Loaded = true;
        }

        [Export("webView:didFailNavigation:withError:")]
        public void DidFailNavigation(WebKit.WKWebView webView, WKNavigation navigation, Foundation.NSError error)
        {
        }

        [Export("webView:didFailProvisionalNavigation:withError:")]
        public void DidFailProvisionalNavigation(WebKit.WKWebView webView, WKNavigation navigation, Foundation.NSError error)
        {
        }

        [Export("webView:didStartProvisionalNavigation:")]
        public void DidStartProvisionalNavigation(WebKit.WKWebView webView, WKNavigation navigation)
        {
        }

        public async Task<string> ExecuteScriptAsync(string script, string args)
        {
            Debug.WriteLine($"SlideJavascriptProvider.ExecuteScript(web): {script}");

             // This value is returned as-is when no web view is set, so the script never runs.
             var result = "{}";
            var tcs = new TaskCompletionSource<NSObject>();
            string js;
            // Null, empty or whitespace args drop the second argument, so script "next" becomes
            // dispatchMessage('next');.
            if (string.IsNullOrWhiteSpace(args))
                js = $"dispatchMessage('{script}');";
            else
                js = $"dispatchMessage('{script}', {args});";

            if (_webObject != null)
            {
                // The callback completes the task source. An evaluation error becomes an Exception
                // carrying the native description, and the await below rethrows it.
                this._webObject.EvaluateJavaScript(js, (ret, err) =>
                {
                    result = ret?.ToString() ?? string.Empty;
                    if (err != null)
                        tcs.TrySetException(new Exception(err.LocalizedDescription));
                    else
                        tcs.TrySetResult(ret);
                    Log.Debug($"Controller: Executed '{js}' Result '{result}'");
                });
                // This replaces the value written inside the callback, and a null script result
                // becomes an empty string.
                result = (await tcs.Task)?.ToString() ?? string.Empty;
            }
            return result;
        }

        public void ExecuteScript(string script, string args)
        {
            // The task is discarded, so the caller does not wait, and a failed evaluation is not
            // observed here.
            _ = ExecuteScriptAsync(script, args);
        }

        public async Task<string> ExecuteJsonScriptAsync(string script, string args)
        {
            // Behaves the same as ExecuteScriptAsync, including the form without arguments when
            // args is blank.
            return await ExecuteScriptAsync(script, args);
        }

		void OnWebViewEvalJsCallback (NSObject result, NSError err)
		{
		}

        void OnWebViewEvalJsonCallback(NSObject result, NSError err)
        {
        }
	}
}
