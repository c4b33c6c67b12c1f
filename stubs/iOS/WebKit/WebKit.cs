// Stand-in for Apple's WebKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// No engine: a web view keeps what it was given to load (its HTML, or the file or URL), tells its navigation
// delegate the load finished (or failed, for a missing file), completes scripts with no result, and lets the
// driver deliver script messages to the handlers the app registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;

namespace WebKit
{
    public delegate void WKJavascriptEvaluationResult(NSObject result, NSError error);

    public interface IWKScriptMessageHandler
    {
        void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
    }

    public abstract partial class WKScriptMessageHandler : NSObject, IWKScriptMessageHandler
    {
        protected WKScriptMessageHandler()
        {
        }

        public abstract void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
    }

    /// <summary>A message a page's script posts (window.webkit.messageHandlers.NAME.postMessage(body)).</summary>
    public partial class WKScriptMessage : NSObject
    {
        public WKScriptMessage(NSObject body, string name)
        {
            Body = body;
            Name = name;
        }

        public NSObject Body { get; }
        public string Name { get; }
    }

    public partial class WKUserContentController : NSObject
    {
        readonly Dictionary<string, IWKScriptMessageHandler> handlers = new Dictionary<string, IWKScriptMessageHandler>();

        public void AddScriptMessageHandler(IWKScriptMessageHandler scriptMessageHandler, string name)
        {
            if (handlers.ContainsKey(name))
            {
                throw new InvalidOperationException($"Attempt to add script message handler with name '{name}' when one already exists.");
            }
            handlers[name] = scriptMessageHandler ?? throw new ArgumentNullException(nameof(scriptMessageHandler));
        }

        internal IWKScriptMessageHandler HandlerFor(string name) => handlers.TryGetValue(name, out var h) ? h : null;
    }

    [Flags]
    public enum WKDataDetectorTypes : ulong
    {
        None = 0,
        PhoneNumber = 1 << 0,
        Link = 1 << 1,
        Address = 1 << 2,
        CalendarEvent = 1 << 3,
        All = uint.MaxValue,
    }

    public partial class WKWebViewConfiguration : NSObject
    {
        public WKUserContentController UserContentController { get; set; } = new WKUserContentController();
        public WKDataDetectorTypes DataDetectorTypes { get; set; }
    }

    public partial class WKNavigation : NSObject
    {
    }

    public interface IWKNavigationDelegate
    {
    }

    /// <summary>Navigation callbacks; the web view calls the methods its delegate exports under their selectors.</summary>
    public partial class WKNavigationDelegate : NSObject, IWKNavigationDelegate
    {
    }

    public partial class WKWebView : UIView
    {
        Action lastLoad;
        bool notifying;

        public WKWebView(IntPtr handle) : base(handle)
        {
            AddSubview(ScrollView);
        }

        public WKWebViewConfiguration Configuration { get; } = new WKWebViewConfiguration();
        public UIScrollView ScrollView { get; } = new UIScrollView();
        public IWKNavigationDelegate NavigationDelegate { get; set; }
        /// <summary>
        /// Always false, since a load ends before Start returns; WebKit reports true while a page
        /// is still loading.
        /// </summary>
        public bool IsLoading => false;
        public NSUrl Url { get; private set; }

        /// <summary>The HTML the view shows: given to LoadHtmlString, or read from the file URL it loaded.</summary>
        public string Html { get; private set; }

        public WKNavigation LoadHtmlString(string htmlString, NSUrl baseUrl)
        {
            lastLoad = () => Show(htmlString, baseUrl, null);
            return Start();
        }

        public WKNavigation LoadHtmlString(NSString htmlString, NSUrl baseUrl) => LoadHtmlString(htmlString?.ToString(), baseUrl);

        public WKNavigation LoadRequest(NSUrlRequest request)
        {
            var url = request?.Url;
            lastLoad = () => Open(url);
            return Start();
        }

        public WKNavigation LoadFileUrl(NSUrl url, NSUrl readAccessUrl)
        {
            lastLoad = () => Open(url);
            return Start();
        }

        public WKNavigation Reload() => lastLoad == null ? null : Start();

        public void StopLoading()
        {
        }

        /// <summary>
        /// The script is never run here; WebKit runs it in the page, completes asynchronously and
        /// gives the script's value or an error.
        /// </summary>
        public void EvaluateJavaScript(string javascript, WKJavascriptEvaluationResult completionHandler)
        {
            completionHandler?.Invoke(null, null);
        }

        public Task<NSObject> EvaluateJavaScriptAsync(string javascript) => Task.FromResult<NSObject>(null);

        void Open(NSUrl url)
        {
            if (url != null && url.IsFileUrl)
            {
                string path = url.Path;
                if (!File.Exists(path))
                {
                    Show(null, url, new NSError("NSURLErrorDomain", -1100, "The requested URL was not found on this server."));
                    return;
                }
                Show(File.ReadAllText(path), url, null);
                return;
            }
            Show(null, url, null);
        }

        NSError failure;

        void Show(string html, NSUrl url, NSError error)
        {
            Html = html;
            Url = url;
            failure = error;
        }

        /// <summary>
        /// Loading and every delegate call finish here before the navigation is returned; WebKit
        /// returns at once and calls the delegate later. The notifying flag makes a load started
        /// from inside a delegate callback still load but send no callbacks of its own.
        /// </summary>
        WKNavigation Start()
        {
            lastLoad();
            var navigation = new WKNavigation();
            var d = NavigationDelegate as NSObject;
            if (d == null || notifying)
            {
                return navigation;
            }
            notifying = true;
            try
            {
                d.PerformExport("webView:didStartProvisionalNavigation:", this, navigation);
                if (failure != null)
                {
                    d.PerformExport("webView:didFailProvisionalNavigation:withError:", this, navigation, failure);
                }
                else
                {
                    d.PerformExport("webView:didCommitNavigation:", this, navigation);
                    d.PerformExport("webView:didFinishNavigation:", this, navigation);
                }
            }
            finally
            {
                notifying = false;
            }
            return navigation;
        }

        /// <summary>Delivers a script message to the handler registered under the name; false if there is none.</summary>
        public bool PostScriptMessage(string name, NSObject body)
        {
            var ucc = Configuration.UserContentController;
            var handler = ucc.HandlerFor(name);
            handler?.DidReceiveScriptMessage(ucc, new WKScriptMessage(body, name));
            return handler != null;
        }

        /// <summary>What the screen print shows: the page's text (tags stripped, at most 300 characters), else its URL.</summary>
        internal string ScreenText()
        {
            if (Html != null)
            {
                string text = Regex.Replace(Html, "(?is)<(script|style|head)\\b.*?</\\1\\s*>", " ");
                text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
                text = Regex.Replace(text, "\\s+", " ").Trim();
                if (text.Length > 300)
                {
                    text = text.Substring(0, 300) + "…";
                }
                if (text.Length > 0)
                {
                    return text;
                }
            }
            if (failure != null)
            {
                return $"(failed to load {Url?.AbsoluteString}: {failure.LocalizedDescription})";
            }
            return Url?.AbsoluteString ?? "(blank)";
        }
    }
}
