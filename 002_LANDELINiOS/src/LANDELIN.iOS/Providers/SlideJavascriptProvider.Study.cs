using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CourseEngine.Core.Interfaces;
using Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebKit;

namespace LANDELIN.iOS.Providers
{
    /// <summary>
    /// The bridge as the slide and reference screens call it: the page's script messages go to the listener's
    /// CalledFromScript, the screens' calls become scripts run in the page.
    /// </summary>
    public partial class SlideJavascriptProvider
    {
        public SlideJavascriptProvider(IJavascriptListener listener, Repo repo)
        {
            _listener = listener;
            Repo = repo;
            Localhost = new ScriptHost(this);
        }

        public SlideJavascriptProvider(WKWebView src, IJavascriptListener jsListener)
        {
            _webObject = src;
            _listener = jsListener;
            Localhost = new ScriptHost(this);
        }

        /// <summary>
        /// The narrated slide's script animations (reveal, hide, rotate, zoom) step the shown slide through showSlide
        /// </summary>
        public SlideJavascriptProvider(List<string> items, CancellationToken token)
        {
            // Only the token is set here, so Localhost, Repo and the listener stay null with this
            // constructor.
            _token = token;
        }

        readonly CancellationToken _token;

        public Action<double> showSlide;

        public Repo Repo { get; }

        /// <summary>
        /// The item the page shows
        /// </summary>
        public object Slide { get; set; }

        /// <summary>
        /// Whether the page finished loading
        /// </summary>
        public bool Loaded { get; set; }

        /// <summary>
        /// The page's script side: registers listeners, evaluates expressions
        /// </summary>
        public ScriptHost Localhost { get; }

        /// <summary>
        /// The page's script clients: "current" (the page) and "children" (its frames)
        /// </summary>
        public Dictionary<string, List<ScriptClient>> Clients { get; } = new Dictionary<string, List<ScriptClient>>();

        /// <summary>
        /// Joins the provider to a web view: its script messages ("callback") and its navigation
        /// </summary>
        public void InitWeb(WKWebView web)
        {
            _webObject = web;
            web.NavigationDelegate = this;
            // WebKit throws if a handler named "callback" is already added, so InitWeb must run
            // once per web view.
            web.Configuration.UserContentController.AddScriptMessageHandler(this, "callback");
        }

        public void CallJSFunction(string name)
        {
            // The name goes into the script as it stands, so "reset" runs "reset();".
            ExecuteScript($"{name}();");
        }

        /// <summary>
        /// Runs a load command ({"cmd": "load", "args": file path or url}): the web view loads that page
        /// </summary>
        public void LoadSlideContent(string json)
        {
            var command = JObject.Parse(json);
            var args = (string)command["args"];
            // Anything other than a load command, a missing web view or empty args is ignored, and
            // Loaded is left as it was.
            if ((string)command["cmd"] != "load" || _webObject == null || string.IsNullOrEmpty(args))
                return;
            Loaded = false;
            // A file that exists is loaded with its folder as the read-access root, so the page
            // can reach sibling files. Any other string is treated as a url.
            if (File.Exists(args))
                _webObject.LoadFileUrl(NSUrl.FromFilename(args), NSUrl.FromFilename(Path.GetDirectoryName(args)));
            else
                _webObject.LoadRequest(new NSUrlRequest(new NSUrl(args)));
        }

        public Task Revealing(SlideAction action) => Step(action.value1, action.value2);

        public Task Hiding(SlideAction action) => Step(action.value1, action.value2);

        public Task Rotating(SlideAction action) => Step(action.value1, action.value2);

        public Task Zooming(SlideAction action) => Step(action.value1, action.value2);

        async Task Step(double from, double to)
        {
            // Counts in whole steps of 1 toward the end value, both ends included. 2→5 shows 2, 3,
            // 4, 5, and 5→2 shows 5, 4, 3, 2. From 0 to 2.5 it shows 0, 1, 2, and equal values
            // show once.
            var step = from <= to ? 1 : -1;
            for (var n = from; step > 0 ? n <= to : n >= to; n += step)
            {
                if (_token.IsCancellationRequested)
                    return;
                showSlide?.Invoke(n);
                // Cancellation is checked before each step; yielding between steps lets other work
                // run.
                await Task.Yield();
            }
        }

        public class SlideAction
        {
            public SlideAction(Dictionary<string, string> args)
            {
                origin = new SlideOrigin {
                    Comprehension = args.TryGetValue("comprehension", out var c) ? c : null,
                    Spatial = args.TryGetValue("spatial", out var s) ? s : null,
                    Procedural = args.TryGetValue("procedural", out var p) ? p : null
                };
                // A missing or unparsable value becomes 0. Parsing uses the current culture.
                value1 = args.TryGetValue("value1", out var v1) && double.TryParse(v1, out var d1) ? d1 : 0;
                value2 = args.TryGetValue("value2", out var v2) && double.TryParse(v2, out var d2) ? d2 : 0;
            }

            public SlideOrigin origin;
            public double value1;
            public double value2;
        }

        public class SlideOrigin
        {
            public string Comprehension;
            public string Spatial;
            public string Procedural;
        }

        public class ScriptHost
        {
            readonly SlideJavascriptProvider _provider;

            public ScriptHost(SlideJavascriptProvider provider)
            {
                _provider = provider;
            }

            /// <summary>
            /// The page's messages posted under this name go to the listener
            /// </summary>
            public void AddEventListener(IJavascriptListener listener, string name)
            {
                _provider._listener = listener;
                // The listener is always replaced. Without a web view, only the listener and
                // clients are set.
                _provider._webObject?.Configuration.UserContentController.AddScriptMessageHandler(_provider, name);
                // Each client list is created only once; later calls keep the existing lists.
                foreach (var key in new[] { "current", "children" })
                    if (!_provider.Clients.ContainsKey(key))
                        _provider.Clients[key] = new List<ScriptClient> { new ScriptClient(_provider, key == "current" ? "window" : "window.frames[0]") };
            }

            /// <summary>
            /// Evaluates an expression in a client; the result the page gives back
            /// </summary>
            public object Eval(ScriptClient client, string expression)
            {
                object result = null;
                // The event starts already set when there is no web view, so Wait returns at once
                // with null.
                var done = new ManualResetEventSlim(_provider._webObject == null);
                // The target and the expression are joined with a dot, so "window" and "run()"
                // give "window.run()". A failed evaluation gives null.
                _provider._webObject?.EvaluateJavaScript($"{client.Target}.{expression}", (ret, err) => { result = ret?.ToString(); done.Set(); });
                done.Wait();
                return result;
            }
        }

        public class ScriptClient
        {
            readonly SlideJavascriptProvider _provider;

            public ScriptClient(SlideJavascriptProvider provider, string target)
            {
                _provider = provider;
                Target = target;
            }

            public string Target { get; }

            public void Send(string name, string value)
            {
                // Posts {"name":…,"value":…} as JSON. The '*' target origin sends it whatever the
                // target's origin is.
                _provider.ExecuteScript($"{Target}.postMessage({JsonConvert.SerializeObject(new { name, value })}, '*');");
            }
        }
    }
}
