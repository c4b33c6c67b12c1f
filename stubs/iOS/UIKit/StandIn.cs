// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// The device's part: launching the app, the main loop, the driver's commands and the screen print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Foundation;
using UserNotifications;
using WebKit;

namespace UIKit
{
    /// <summary>
    /// Drives the app as a user on the device would. UIApplication.Main uses it: Launch, print the screen, then one
    /// command a line from standard input (tap, row, text, switch, segment, tab, swipe, alert, js, back, push, screen, quit).
    /// Tests call Launch, Run and Screen directly.
    /// </summary>
    public static class StandIn
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object sayLock = new object();
        static StringBuilder capture;
        static MainLoop loop = new MainLoop();

        /// <summary>How long a command waits for the app's pending async work (async void handlers) to finish.</summary>
        public static TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>True once Launch has run (the app finished launching).</summary>
        public static bool Launched { get; private set; }

        /// <summary>The controller on screen: from the key window's root, through navigation tops, selected tabs and presented controllers.</summary>
        public static UIViewController Visible => Resolve(out _);

        /// <summary>The alert presented over the visible controller, if any.</summary>
        public static UIAlertController VisibleAlert
        {
            get
            {
                Resolve(out var alert);
                return alert;
            }
        }

        /// <summary>Forgets the running app (application, windows, defaults in memory, observers), as after quitting it.</summary>
        public static void Reset()
        {
            UIApplication.ResetShared();
            NSUserDefaults.ResetAll();
            NSNotificationCenter.ResetDefault();
            UNUserNotificationCenter.ResetCurrent();
            UIAlertView.Showing.Clear();
            UIResponder.FirstResponder = null;
            UIView.SetAnimationsEnabled(true);
            Launched = false;
            loop = new MainLoop();
        }

        /// <summary>
        /// Launches the app as UIApplication.Main does before reading commands: makes the sandbox folders under $HOME
        /// (Documents, Library/Preferences, Library/Caches), creates the application delegate (the
        /// given type, else the class registered as "AppDelegate", else the only UIApplicationDelegate subclass), calls
        /// FinishedLaunching, shows the key window's root controller (LoadView, ViewDidLoad, ViewWillAppear, layout,
        /// ViewDidAppear), then OnActivated. Returns what was reported (errors, speech) and the first screen.
        /// </summary>
        public static string Launch(Type appDelegateType = null) => Capture(() =>
        {
            NSSearchPath.EnsureSandbox();
            var app = UIApplication.SharedApplication;
            var type = appDelegateType ?? FindDelegateType()
                ?? throw new InvalidOperationException("No application delegate: register a UIApplicationDelegate subclass with [Register(\"AppDelegate\")].");
            var appDelegate = (UIApplicationDelegate)NibLoader.CreateInstance(type);
            app.Delegate = appDelegate;
            Guard(() => appDelegate.FinishedLaunching(app, null));
            Launched = true;
            var window = app.KeyWindow ?? appDelegate.Window;
            if (window != null)
            {
                if (app.KeyWindow == null)
                {
                    window.MakeKeyWindow();
                }
                Guard(window.Show);
            }
            Guard(() => appDelegate.OnActivated(app));
            Guard(() => NSNotificationCenter.DefaultCenter.PostNotificationName(UIApplication.DidBecomeActiveNotification, null));
        });

        /// <summary>Runs one driver command, waits for the app to settle, and returns what was reported and the screen.</summary>
        public static string Run(string commandLine) => Capture(() => Execute(commandLine ?? string.Empty));

        /// <summary>UIApplication.Main: launch, print the screen, then run commands from standard input until "quit" or its end.</summary>
        internal static void RunMain(Type appDelegateType)
        {
            Console.Out.Write(Launch(appDelegateType));
            Console.Out.Flush();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                Console.Out.WriteLine("> " + line);
                Console.Out.Write(Run(line));
                Console.Out.Flush();
            }
        }

        /// <summary>Reports a line (speech, opened URLs, errors): into the current command's output, else to the console.</summary>
        internal static void Say(string line)
        {
            lock (sayLock)
            {
                if (capture != null)
                {
                    capture.AppendLine(line);
                }
                else
                {
                    Console.Out.WriteLine(line);
                }
            }
        }

        static string Capture(Action action)
        {
            var mine = new StringBuilder();
            StringBuilder outer;
            lock (sayLock)
            {
                outer = capture;
                capture = mine;
            }
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(loop);
            try
            {
                Guard(action);
                // Unlike a device, whose main run loop keeps running, posted continuations run
                // only here, between commands, until nothing is queued and no async void method is
                // pending or SettleTimeout (two seconds by default) has passed. Work posted after
                // that stays in the loop's queue and runs during the next command's Capture, and
                // its reported lines go into that command's output.
                loop.Settle(SettleTimeout);
                mine.Append(Screen());
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                lock (sayLock)
                {
                    capture = outer;
                }
            }
            return mine.ToString();
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        internal static void ReportError(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Say($"ERROR: {e.GetType().FullName}: {e.Message}");
            foreach (var line in (e.StackTrace ?? string.Empty).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(3))
            {
                Say("  " + line);
            }
        }

        static Type FindDelegateType()
        {
            var registered = NibLoader.FindClass("AppDelegate");
            if (registered != null && typeof(UIApplicationDelegate).IsAssignableFrom(registered))
            {
                return registered;
            }
            return NibLoader.AllTypes().FirstOrDefault(t => typeof(UIApplicationDelegate).IsAssignableFrom(t) && t != typeof(UIApplicationDelegate) && !t.IsAbstract);
        }

        static UIViewController Resolve(out UIAlertController alert)
        {
            alert = null;
            var app = UIApplication.SharedApplication;
            var vc = (app.KeyWindow ?? app.Delegate?.Window)?.RootViewController;
            while (vc != null)
            {
                var presented = vc.PresentedViewController;
                if (presented != null && !(presented is UIAlertController))
                {
                    vc = presented;
                }
                else if (vc is UINavigationController nav && nav.TopViewController != null)
                {
                    alert ??= presented as UIAlertController;
                    vc = nav.TopViewController;
                }
                else if (vc is UITabBarController tabs && tabs.SelectedViewController != null)
                {
                    alert ??= presented as UIAlertController;
                    vc = tabs.SelectedViewController;
                }
                else
                {
                    alert ??= presented as UIAlertController;
                    return vc;
                }
            }
            return null;
        }

        // Outlets: the views a controller (or cell) holds in its own fields and properties, in declaration order.

        static IEnumerable<(string name, object value)> Held(object owner)
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            for (var t = owner.GetType(); t != null && t.Assembly != typeof(StandIn).Assembly; t = t.BaseType)
            {
                var props = t.GetProperties(Members).Where(p => p.GetIndexParameters().Length == 0 && p.GetMethod != null).OrderBy(p => p.MetadataToken)
                    .Select(p => (p.Name, p.PropertyType, (Func<object>)(() => p.GetValue(owner))));
                var fields = t.GetFields(Members).Where(f => !f.Name.StartsWith("<")).OrderBy(f => f.MetadataToken)
                    .Select(f => (f.Name, f.FieldType, (Func<object>)(() => f.GetValue(owner))));
                foreach (var (name, type, get) in props.Concat(fields))
                {
                    if (!typeof(NSObject).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    object value;
                    try
                    {
                        value = get();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (value != null && seen.Add(value))
                    {
                        yield return (name, value);
                    }
                }
            }
        }

        static IEnumerable<(string name, UIView view)> Outlets(object owner) =>
            Held(owner).Where(m => m.value is UIView).Select(m => (m.name, (UIView)m.value));

        static object FindOutlet(object owner, string name)
        {
            for (var t = owner.GetType(); t != null && t.Assembly != typeof(StandIn).Assembly; t = t.BaseType)
            {
                var p = t.GetProperty(name, Members);
                if (p != null && p.GetIndexParameters().Length == 0 && p.GetMethod != null)
                {
                    return p.GetValue(owner);
                }
                var f = t.GetField(name, Members);
                if (f != null)
                {
                    return f.GetValue(owner);
                }
            }
            return null;
        }

        /// <summary>True if the view is in the root's tree and neither it nor an ancestor is hidden.</summary>
        static bool Shows(UIView view, UIView root)
        {
            for (var v = view; v != null; v = v.Superview)
            {
                if (v.Hidden)
                {
                    return false;
                }
                if (v == root)
                {
                    return true;
                }
            }
            return false;
        }

        static IEnumerable<UIView> Tree(UIView root)
        {
            if (root == null || root.Hidden)
            {
                yield break;
            }
            yield return root;
            foreach (var v in root.Subviews)
            {
                foreach (var d in Tree(v))
                {
                    yield return d;
                }
            }
        }

        // The screen print

        /// <summary>The screen: "== Class" of the visible controller, one line per visible outlet, and any alert.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var vc = Resolve(out var alert);
            if (vc == null)
            {
                sb.AppendLine(UIApplication.SharedApplication.KeyWindow == null ? "== (no window)" : "== (no root view controller)");
            }
            else
            {
                sb.AppendLine("== " + vc.GetType().Name);
                var root = vc.View;
                foreach (var (name, view) in Outlets(vc))
                {
                    if (!Shows(view, root))
                    {
                        continue;
                    }
                    try
                    {
                        Describe(sb, name, view);
                    }
                    catch (Exception e)
                    {
                        sb.AppendLine($"{name}: ERROR: {Unwrap(e).GetType().FullName}: {Unwrap(e).Message}");
                    }
                }
                foreach (var line in vc.ScreenLines())
                {
                    sb.AppendLine(line);
                }
            }
            if (alert != null)
            {
                sb.AppendLine($"ALERT: {alert.Title} / {alert.Message}".TrimEnd());
                foreach (var a in alert.Actions)
                {
                    sb.AppendLine($"  [{a.Title}]" + (a.Enabled ? "" : " (disabled)"));
                }
            }
            foreach (var av in UIAlertView.Showing)
            {
                sb.AppendLine($"ALERT: {av.Title} / {av.Message}".TrimEnd());
                for (int i = 0; i < av.ButtonCount; i++)
                {
                    sb.AppendLine($"  [{av.ButtonTitle(i)}]");
                }
            }
            return sb.ToString();
        }

        static Exception Unwrap(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e;
        }

        static void Describe(StringBuilder sb, string name, UIView view)
        {
            switch (view)
            {
                case UILabel l:
                    sb.AppendLine($"{name}: {l.Text}".TrimEnd());
                    break;
                case UIButton b:
                    string title = string.IsNullOrEmpty(b.CurrentTitle) ? "[button]" : b.CurrentTitle;
                    sb.AppendLine($"{name}: {title}{(b.Enabled ? "" : " (disabled)")}{(b.Selected ? " (selected)" : "")}");
                    break;
                case UISwitch s:
                    sb.AppendLine($"{name}: {(s.On ? "on" : "off")}{(s.Enabled ? "" : " (disabled)")}");
                    break;
                case UISegmentedControl seg:
                    sb.AppendLine($"{name}: [{seg.SelectedSegment}] {seg.TitleAt(seg.SelectedSegment)}".TrimEnd());
                    break;
                case UITabBar bar:
                    int index = Array.IndexOf(bar.Items, bar.SelectedItem);
                    sb.AppendLine(index < 0 ? $"{name}: tab none" : $"{name}: tab {index} {bar.SelectedItem.Title}".TrimEnd());
                    break;
                case UITextField f:
                    sb.AppendLine($"{name}: \"{f.Text}\"");
                    break;
                case UITextView tv:
                    sb.AppendLine($"{name}: \"{tv.Text}\"");
                    break;
                case UISearchBar sbar:
                    sb.AppendLine($"{name}: \"{sbar.Text}\"");
                    break;
                case UIProgressView p:
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1:0}%", name, p.Progress * 100));
                    break;
                case UITableView table:
                    DescribeTable(sb, name, table);
                    break;
                case WKWebView web:
                    sb.AppendLine($"{name}: {web.ScreenText()}");
                    break;
            }
        }

        static void DescribeTable(StringBuilder sb, string name, UITableView table)
        {
            var source = table.Source;
            if (source == null)
            {
                sb.AppendLine($"{name}: (no source)");
                return;
            }
            sb.AppendLine($"{name}:");
            nint sections = source.NumberOfSections(table);
            for (nint s = 0; s < sections; s++)
            {
                string header = source.TitleForHeader(table, s);
                if (!string.IsNullOrEmpty(header))
                {
                    sb.AppendLine($"  -- {header}");
                }
                nint rows = source.RowsInSection(table, s);
                for (nint r = 0; r < rows && r < 500; r++)
                {
                    string text;
                    try
                    {
                        var cell = table.ShowCell(NSIndexPath.FromRowSection(r, s));
                        text = cell == null ? "(no cell)" : CellText(cell);
                    }
                    catch (Exception e)
                    {
                        text = $"ERROR: {Unwrap(e).GetType().FullName}: {Unwrap(e).Message}";
                    }
                    sb.AppendLine($"  [{s}.{r}] {text}".TrimEnd());
                }
            }
        }

        /// <summary>A cell's label texts: its outlets, then its text labels, then any other label in it (shown, non-empty).</summary>
        static string CellText(UITableViewCell cell)
        {
            var labels = Outlets(cell).Select(o => o.view).OfType<UILabel>()
                .Concat(Tree(cell).OfType<UILabel>())
                .Where(l => Shows(l, cell) && !string.IsNullOrWhiteSpace(l.Text))
                .Distinct(ReferenceEqualityComparer.Instance).Cast<UILabel>();
            return string.Join(" | ", labels.Select(l => l.Text.Trim()));
        }

        // Commands: a command that cannot be done reports "ERROR: why" (a CommandException) and changes nothing.

        sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }

        static void Check(bool ok, string message)
        {
            if (!ok)
            {
                throw new CommandException(message);
            }
        }

        static void Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : string.Empty;
            string name = words.Length > 1 ? words[1] : string.Empty;
            string tail = words.Length > 2 ? words[2] : string.Empty;
            string rest = (name + " " + tail).Trim();
            try
            {
                if (command is "" or "screen" or "quit")
                {
                    return;
                }
                var vc = Visible ?? throw new CommandException("nothing is on screen");
                switch (command)
                {
                    case "tap":
                        Tap(vc, rest);
                        break;
                    case "row":
                        Row(vc, rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList());
                        break;
                    case "text":
                        Text(vc, name, tail);
                        break;
                    case "switch":
                        var sw = Control<UISwitch>(vc, name);
                        Check(tail is "on" or "off", "usage: switch NAME on|off");
                        sw.On = tail == "on";
                        sw.SendActionForControlEvents(UIControlEvent.ValueChanged);
                        break;
                    case "segment":
                        var seg = Control<UISegmentedControl>(vc, name);
                        Check(int.TryParse(tail, out int n) && n >= 0 && n < seg.NumberOfSegments, $"{name} has no segment '{tail}'");
                        seg.SelectedSegment = n;
                        seg.SendActionForControlEvents(UIControlEvent.ValueChanged);
                        break;
                    case "tab":
                        Tab(vc, name, tail);
                        break;
                    case "swipe":
                        Check(Enum.TryParse<UISwipeGestureRecognizerDirection>(rest, true, out var dir), "usage: swipe left|right|up|down");
                        var swipe = Tree(vc.View).SelectMany(v => v.GestureRecognizers).OfType<UISwipeGestureRecognizer>()
                            .FirstOrDefault(g => g.Enabled && (g.Direction & dir) != 0);
                        Check(swipe != null, $"nothing on {vc.GetType().Name} recognises a swipe {rest}");
                        swipe.Fire();
                        break;
                    case "alert":
                        Alert(rest);
                        break;
                    case "js":
                        var webViews = Outlets(vc).Select(o => o.view).Concat(Tree(vc.View)).OfType<WKWebView>().Distinct().ToList();
                        Check(webViews.Any(w => w.PostScriptMessage(name, new NSString(tail))), $"no web view on {vc.GetType().Name} has a script message handler '{name}'");
                        break;
                    case "back":
                        Back(vc);
                        break;
                    case "push":
                        var aps = new NSDictionary(new NSString("category"), new NSString(rest));
                        // On iOS a remote notification that arrives while the app runs goes to
                        // DidReceiveRemoteNotification with a completion handler when the delegate
                        // implements it. This command always calls the older
                        // ReceivedRemoteNotification, with an aps dictionary that holds only the
                        // category key.
                        UIApplication.SharedApplication.Delegate.ReceivedRemoteNotification(UIApplication.SharedApplication, new NSDictionary(new NSString("aps"), aps));
                        break;
                    default:
                        throw new CommandException($"unknown command '{command}' (tap, row, text, switch, segment, tab, swipe, alert, js, back, push, screen, quit)");
                }
            }
            catch (CommandException e)
            {
                Say("ERROR: " + e.Message);
            }
        }

        /// <summary>The visible controller's outlet of that name, which must be a T that shows and, if a control, is enabled.</summary>
        static T Control<T>(UIViewController vc, string name) where T : class
        {
            var o = FindOutlet(vc, name);
            Check(o != null, $"{vc.GetType().Name} has no outlet '{name}'");
            Check(o is T, $"{name} is a {o.GetType().Name}, not a {typeof(T).Name}");
            Check(!(o is UIView v) || Shows(v, vc.View), $"{name} is not on screen");
            Check(!(o is UIControl c) || (c.Enabled && c.UserInteractionEnabled), $"{name} is disabled");
            return (T)o;
        }

        /// <summary>Touches down and up inside the control (or fires the view's tap recognisers, or the bar item's action).</summary>
        static void Tap(UIViewController vc, string name)
        {
            var button = Tree(vc.View).OfType<UIButton>().FirstOrDefault(b => b.CurrentTitle == name);
            var target = FindOutlet(vc, name) != null ? Control<NSObject>(vc, name) : button;
            Check(target != null, $"{vc.GetType().Name} has no control or button titled '{name}'");
            Check(!(target is UIControl c) || (c.Enabled && c.UserInteractionEnabled), $"{name} is disabled");
            var taps = (target as UIView)?.GestureRecognizers.OfType<UITapGestureRecognizer>().ToList();
            switch (target)
            {
                case UIControl control:
                    control.SendActionForControlEvents(UIControlEvent.TouchDown);
                    control.SendActionForControlEvents(UIControlEvent.TouchUpInside);
                    break;
                case UIView when taps.Count > 0:
                    taps.ForEach(g => g.Fire());
                    break;
                case UIBarButtonItem item:
                    UIApplication.SharedApplication.SendAction(item.Action, item.Target, item, null);
                    break;
                default:
                    throw new CommandException($"{name} ({target.GetType().Name}) cannot be tapped");
            }
        }

        static void Row(UIViewController vc, List<string> words)
        {
            UITableView table;
            if (words.Count > 0 && !int.TryParse(words[0], out _))
            {
                table = Control<UITableView>(vc, words[0]);
                words.RemoveAt(0);
            }
            else
            {
                table = Outlets(vc).Select(o => o.view).OfType<UITableView>().FirstOrDefault(t => Shows(t, vc.View))
                    ?? Tree(vc.View).OfType<UITableView>().FirstOrDefault();
                Check(table != null, $"{vc.GetType().Name} shows no table");
            }
            int row = 0, section = 0;
            Check(words.Count > 0 && int.TryParse(words[0], out row) && (words.Count == 1 || int.TryParse(words[1], out section)),
                "usage: row [TABLE] N [SECTION]");
            Check(table.Source != null, "the table has no source");
            Check(row >= 0 && section >= 0 && section < table.NumberOfSections() && row < table.NumberOfRowsInSection(section),
                $"the table has no row {row} in section {section}");
            var path = NSIndexPath.FromRowSection(row, section);
            table.CellAt(path);
            path = table.Source.WillSelectRow(table, path);
            if (path != null)
            {
                // Unlike a tap on a device, ShouldHighlightRow is not asked first, and a
                // previously selected row gets no WillDeselectRow or RowDeselected. Only
                // WillSelectRow and RowSelected are called, because SelectRow by itself, as on
                // iOS, calls neither.
                table.SelectRow(path, false, UITableViewScrollPosition.None);
                table.Source.RowSelected(table, path);
            }
        }

        /// <summary>Types into a text field, text view or search bar, with the events the device raises.</summary>
        static void Text(UIViewController vc, string name, string value)
        {
            var input = Control<UIView>(vc, name);
            input.BecomeFirstResponder();
            switch (input)
            {
                case UITextField f:
                    f.SendActionForControlEvents(UIControlEvent.EditingDidBegin);
                    f.Text = value;
                    // The whole value is set at once and sent with one EditingChanged, where
                    // typing on a device sends EditingChanged after each keystroke. ValueChanged
                    // goes out in the same call here.
                    f.SendActionForControlEvents(UIControlEvent.EditingChanged | UIControlEvent.ValueChanged);
                    f.ResignFirstResponder();
                    f.SendActionForControlEvents(UIControlEvent.EditingDidEnd);
                    break;
                case UITextView tv:
                    tv.Text = value;
                    tv.ResignFirstResponder();
                    break;
                case UISearchBar bar:
                    bar.Text = value;
                    bar.RaiseTextChanged();
                    break;
                default:
                    input.ResignFirstResponder();
                    throw new CommandException($"{name} is not a text field, text view or search bar");
            }
        }

        /// <summary>Selects an item of a tab bar outlet; with no such outlet, a tab of the tab bar controller the screen is in.</summary>
        static void Tab(UIViewController vc, string name, string number)
        {
            Check(int.TryParse(number, out int n), "usage: tab NAME N");
            if (FindOutlet(vc, name) == null && vc.TabBarController is UITabBarController tabs)
            {
                Check(n >= 0 && n < tabs.ViewControllers.Length, $"the tab bar controller has no tab {n}");
                tabs.SelectedIndex = n;
                return;
            }
            var bar = Control<UITabBar>(vc, name);
            Check(n >= 0 && n < bar.Items.Length, $"{name} has no item {n}");
            bar.SelectedItem = bar.Items[n];
            bar.RaiseItemSelected(bar.SelectedItem);
        }

        /// <summary>Chooses the action of the presented alert (or the button of the alert view) with that title.</summary>
        static void Alert(string title)
        {
            var alert = VisibleAlert;
            if (alert != null)
            {
                var action = alert.Actions.FirstOrDefault(a => a.Title == title)
                    ?? alert.Actions.FirstOrDefault(a => string.Equals(a.Title, title, StringComparison.OrdinalIgnoreCase));
                Check(action != null, $"the alert has no action '{title}'");
                Check(action.Enabled, $"the action '{title}' is disabled");
                alert.Choose(action);
                return;
            }
            var view = UIAlertView.Showing.LastOrDefault();
            Check(view != null, "no alert is up");
            int index = Enumerable.Range(0, (int)view.ButtonCount).FirstOrDefault(i => string.Equals(view.ButtonTitle(i), title, StringComparison.OrdinalIgnoreCase), -1);
            Check(index >= 0, $"the alert has no button '{title}'");
            view.DismissWithClickedButtonIndex(index, true);
        }

        /// <summary>Pops the screen off its navigation controller, or dismisses it (or the controller it is in) if presented.</summary>
        static void Back(UIViewController vc)
        {
            Check(VisibleAlert == null, "an alert is up; choose one of its actions (alert TITLE)");
            var presenter = vc.PresentingViewController;
            if ((presenter == null || presenter.PresentedViewController != vc) && vc.NavigationController?.ViewControllers.Length > 1)
            {
                vc.NavigationController.PopViewController(true);
                return;
            }
            Check(presenter != null, $"{vc.GetType().Name} has nothing to go back to");
            vc.DismissViewController(true, null);
        }

        /// <summary>The main thread's loop: runs the continuations the app's async code posts, between commands.</summary>
        sealed class MainLoop : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
            int pending;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    queue.Enqueue((d, state));
                    Monitor.PulseAll(queue);
                }
            }

            /// <summary>
            /// Send runs the callback at once on whatever thread calls it, where UIKit's
            /// main-thread context would run it on the main thread.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            public override void OperationStarted() => Interlocked.Increment(ref pending);

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref pending);
                lock (queue)
                {
                    Monitor.PulseAll(queue);
                }
            }

            /// <summary>Runs the queued work until nothing is queued and no async void method is pending, or the time is up.</summary>
            public void Settle(TimeSpan max)
            {
                var until = DateTime.UtcNow + max;
                while (true)
                {
                    (SendOrPostCallback callback, object state) item;
                    lock (queue)
                    {
                        while (queue.Count == 0)
                        {
                            var left = until - DateTime.UtcNow;
                            if (Volatile.Read(ref pending) <= 0 || left <= TimeSpan.Zero)
                            {
                                return;
                            }
                            Monitor.Wait(queue, left);
                        }
                        item = queue.Dequeue();
                    }
                    Guard(() => item.callback(item.state));
                }
            }
        }
    }
}
