// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// The nib and storyboard reader: Interface Builder's XML in its plainest form (see stubs/iOS/README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using WebKit;

namespace UIKit
{
    internal static class NibLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
        static readonly Dictionary<string, (DateTime stamp, XDocument doc)> documents = new Dictionary<string, (DateTime, XDocument)>();

        /// <summary>The Objective-C name of a class: its own [Register] name, else its class name.</summary>
        internal static string RegisteredName(Type type) => type.GetCustomAttribute<RegisterAttribute>(false)?.Name ?? type.Name;

        /// <summary>The NSObject class registered under the name (or, failing that, so called), in any loaded assembly.</summary>
        internal static Type FindClass(string name)
        {
            lock (classes)
            {
                if (classes.TryGetValue(name, out var known))
                {
                    return known;
                }
                var types = AllTypes().Where(t => typeof(NSObject).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).ToList();
                var found = types.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name) ?? types.FirstOrDefault(t => t.Name == name);
                if (found != null)
                {
                    classes[name] = found;
                }
                return found;
            }
        }

        /// <summary>The types of the loaded assemblies, the entry assembly's first.</summary>
        internal static IEnumerable<Type> AllTypes()
        {
            var entry = Assembly.GetEntryAssembly();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == entry ? 0 : 1))
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var t in types)
                {
                    yield return t;
                }
            }
        }

        /// <summary>Creates an object as a nib does: through its (IntPtr handle) constructor, else its parameterless one.</summary>
        internal static object CreateInstance(Type type)
        {
            const BindingFlags ctors = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var byHandle = type.GetConstructor(ctors, null, new[] { typeof(IntPtr) }, null);
            if (byHandle != null)
            {
                // UIKit decodes nib objects with initWithCoder:, which this stub never calls;
                // objects are made through a zero handle or a plain constructor instead.
                return Invoke(() => byHandle.Invoke(new object[] { IntPtr.Zero }));
            }
            var plain = type.GetConstructor(ctors, null, Type.EmptyTypes, null)
                ?? throw new InvalidOperationException($"{type.Name} has neither an (IntPtr) nor a parameterless constructor to create it from a nib.");
            return Invoke(() => plain.Invoke(null));
        }

        static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static XDocument ReadXml(string path)
        {
            lock (documents)
            {
                var stamp = File.GetLastWriteTimeUtc(path);
                if (!documents.TryGetValue(path, out var d) || d.stamp != stamp)
                {
                    documents[path] = d = (stamp, XDocument.Load(path));
                }
                return d.doc;
            }
        }

        /// <summary>Builds a nib's objects, sets the outlets (File's Owner's on the owner); returns the top-level objects.</summary>
        internal static NSObject[] LoadNib(string path, NSObject owner)
        {
            var doc = ReadXml(path);
            var objects = doc.Root.Name.LocalName == "objects" ? doc.Root : doc.Root.Element("objects")
                ?? throw new InvalidOperationException($"{Path.GetFileName(path)}: no <objects> element.");
            var build = new Build(Path.GetFileName(path), null);
            var top = new List<NSObject>();
            foreach (var e in objects.Elements())
            {
                if (e.Name.LocalName == "placeholder")
                {
                    bool filesOwner = (string)e.Attribute("placeholderIdentifier") == "IBFilesOwner";
                    // Placeholders other than File's Owner register as null, so outlets to them
                    // get null and actions aimed at them, such as First Responder's, are dropped
                    // in Finish; UIKit sends such actions along the responder chain.
                    build.Register(e, filesOwner ? owner : null);
                    if (filesOwner && owner != null)
                    {
                        build.Connections(owner, e);
                    }
                    continue;
                }
                if (build.Make(e) is NSObject o)
                {
                    top.Add(o);
                }
            }
            build.Finish();
            return top.ToArray();
        }

        /// <summary>Builds the view of a storyboard (or nested) controller scene and sets the controller's outlets.</summary>
        internal static void LoadScene(UIViewController vc, XElement scene)
        {
            var build = new Build((string)scene.Attribute("customClass") ?? scene.Name.LocalName, vc.Storyboard);
            build.Register(scene, vc);
            var viewElement = scene.Elements().FirstOrDefault(x => (string)x.Attribute("key") == "view");
            if (viewElement != null)
            {
                vc.View = (UIView)build.Make(viewElement);
            }
            build.Connections(vc, scene);
            build.Finish();
        }

        /// <summary>Creates the controller a storyboard (or nib) element describes; its view loads later, on first use.</summary>
        internal static UIViewController CreateController(XElement e, UIStoryboard storyboard)
        {
            string custom = (string)e.Attribute("customClass");
            var type = custom != null
                ? FindClass(custom) ?? throw new InvalidOperationException($"Unknown class '{custom}' in {storyboard?.Name ?? "nib"}.")
                : e.Name.LocalName switch
                {
                    "navigationController" => typeof(UINavigationController),
                    "tabBarController" => typeof(UITabBarController),
                    _ => typeof(UIViewController),
                };
            var vc = (UIViewController)CreateInstance(type);
            vc.sceneElement = e;
            vc.Storyboard = storyboard;
            string title = (string)e.Attribute("title") ?? (string)e.Element("navigationItem")?.Attribute("title");
            if (title != null)
            {
                vc.Title = title;
            }
            var related = (e.Element("connections")?.Elements("segue") ?? Enumerable.Empty<XElement>())
                .Where(s => (string)s.Attribute("kind") == "relationship")
                .Select(s => e.Document.Descendants().FirstOrDefault(d => (string)d.Attribute("id") == (string)s.Attribute("destination")))
                .Concat(e.Elements().Where(c => c.Name.LocalName.EndsWith("Controller")))
                .Where(d => d != null)
                .Select(d => CreateController(d, storyboard))
                .ToArray();
            if (vc is UINavigationController nav)
            {
                nav.SetViewControllers(related, false);
            }
            else if (vc is UITabBarController tabs)
            {
                tabs.SetViewControllers(related, false);
            }
            return vc;
        }

        /// <summary>
        /// Any tag not listed, such as a slider or stack view, becomes a plain UIView, whereas
        /// UIKit decodes the real class.
        /// </summary>
        static Type DefaultType(string tag) => tag switch
        {
            "label" => typeof(UILabel),
            "button" => typeof(UIButton),
            "tableView" => typeof(UITableView),
            "tableViewCell" => typeof(UITableViewCell),
            "textField" => typeof(UITextField),
            "textView" => typeof(UITextView),
            "switch" => typeof(UISwitch),
            "segmentedControl" => typeof(UISegmentedControl),
            "tabBar" => typeof(UITabBar),
            "tabBarItem" => typeof(UITabBarItem),
            "imageView" => typeof(UIImageView),
            "progressView" => typeof(UIProgressView),
            "scrollView" => typeof(UIScrollView),
            "activityIndicatorView" => typeof(UIActivityIndicatorView),
            "searchBar" => typeof(UISearchBar),
            "wkWebView" => typeof(WKWebView),
            "toolbar" => typeof(UIToolbar),
            "barButtonItem" => typeof(UIBarButtonItem),
            "navigationBar" => typeof(UINavigationBar),
            _ => typeof(UIView),
        };

        static bool Yes(XElement e, string attribute) => (string)e.Attribute(attribute) is "YES" or "yes" or "true";

        static double Number(XElement e, string attribute, double missing = 0) =>
            e.Attribute(attribute) is XAttribute a ? double.Parse(a.Value, CultureInfo.InvariantCulture) : missing;

        static void SetText(object target, string text)
        {
            switch (target)
            {
                case UILabel l:
                    l.Text = text;
                    break;
                case UITextField f:
                    f.Text = text;
                    break;
                case UITextView t:
                    t.Text = text;
                    break;
                case UISearchBar s:
                    s.Text = text;
                    break;
            }
        }

        /// <summary>One nib or scene being built: its objects by id, and the connections to make once all exist.</summary>
        sealed class Build
        {
            readonly string source;
            readonly UIStoryboard storyboard;
            readonly Dictionary<string, object> ids = new Dictionary<string, object>();
            readonly List<(object source, XElement connections)> pending = new List<(object, XElement)>();
            readonly List<NSObject> created = new List<NSObject>();

            public Build(string source, UIStoryboard storyboard)
            {
                this.source = source;
                this.storyboard = storyboard;
            }

            public void Register(XElement e, object o)
            {
                string id = (string)e.Attribute("id");
                if (id != null)
                {
                    ids[id] = o;
                }
            }

            public void Connections(object o, XElement e)
            {
                var c = e.Element("connections");
                if (c != null)
                {
                    pending.Add((o, c));
                }
            }

            /// <summary>Creates the object an element describes, with its settings and subviews.</summary>
            public object Make(XElement e)
            {
                string tag = e.Name.LocalName;
                if (tag.EndsWith("Controller"))
                {
                    var vc = CreateController(e, storyboard);
                    Register(e, vc);
                    return vc;
                }
                string custom = (string)e.Attribute("customClass");
                var type = custom != null ? FindClass(custom) ?? throw new InvalidOperationException($"{source}: unknown class '{custom}'.") : DefaultType(tag);
                var o = CreateInstance(type);
                Register(e, o);
                if (o is NSObject n)
                {
                    created.Add(n);
                }
                Configure(o, e);
                return o;
            }

            /// <summary>Applies the element's attributes (hidden, text, title, on, ...) and its children (frame, subviews, ...).</summary>
            void Configure(object o, XElement e)
            {
                string Text(string name) => (string)e.Attribute(name);
                if (o is UIView view)
                {
                    // Only these view attributes are read; colours, fonts, content modes and
                    // autoresizing in the nib are ignored, whereas UIKit applies them.
                    view.Hidden = Yes(e, "hidden");
                    view.Alpha = (nfloat)Number(e, "alpha", 1);
                    view.Tag = (nint)Number(e, "tag");
                    view.UserInteractionEnabled = Text("userInteractionEnabled") == null ? view.UserInteractionEnabled : Yes(e, "userInteractionEnabled");
                    view.ClipsToBounds = Yes(e, "clipsSubviews");
                }
                if (Text("text") != null)
                {
                    SetText(o, Text("text"));
                }
                if (o is UIControl control)
                {
                    control.Enabled = Text("enabled") == null || Yes(e, "enabled");
                    control.Selected = Yes(e, "selected");
                }
                switch (o)
                {
                    case UIButton b when Text("title") != null:
                        b.SetTitle(Text("title"), UIControlState.Normal);
                        break;
                    case UITabBarItem item:
                        item.Title = Text("title");
                        item.Tag = (nint)Number(e, "tag");
                        break;
                    case UIBarButtonItem bar:
                        bar.Title = Text("title");
                        break;
                    case UITableViewCell cell:
                        cell.ReuseIdentifier = Text("reuseIdentifier");
                        break;
                    case UILabel label:
                        label.Lines = (nint)Number(e, "numberOfLines", 1);
                        break;
                    case UISwitch sw:
                        sw.On = Yes(e, "on");
                        break;
                    case UIProgressView p:
                        p.Progress = (float)Number(e, "progress");
                        break;
                    case UITableView table:
                        table.RowHeight = (nfloat)Number(e, "rowHeight", 44);
                        break;
                    case UITextView tv:
                        tv.Editable = Text("editable") == null || Yes(e, "editable");
                        break;
                    case UIImageView iv when Text("image") != null:
                        iv.Image = UIImage.FromBundle(Text("image"));
                        break;
                    case UITextField tf:
                        tf.Placeholder = Text("placeholder");
                        break;
                    case UISearchBar sb:
                        sb.Placeholder = Text("placeholder");
                        break;
                }
                foreach (var c in e.Elements())
                {
                    Child(o, c);
                }
                if (o is UISegmentedControl seg)
                {
                    seg.SelectedSegment = (nint)Number(e, "selectedSegmentIndex", -1);
                }
            }

            void Child(object o, XElement c)
            {
                string key = (string)c.Attribute("key");
                // Child elements matching no case here, including constraints, are skipped, so
                // Auto Layout from the nib has no effect in this stub, unlike UIKit.
                switch (c.Name.LocalName)
                {
                    case "rect" when key == "frame" && o is UIView view:
                        view.Frame = new CGRect(Number(c, "x"), Number(c, "y"), Number(c, "width"), Number(c, "height"));
                        break;
                    case "subviews" when o is UIView parent:
                        var into = parent is UITableViewCell cell ? cell.ContentView : parent;
                        foreach (var sub in c.Elements().Select(Make).OfType<UIView>().ToList())
                        {
                            into.AddSubview(sub);
                        }
                        break;
                    case "tableViewCellContentView" when o is UITableViewCell owner:
                        Register(c, owner.ContentView);
                        Configure(owner.ContentView, c);
                        break;
                    case "connections":
                        pending.Add((o, c));
                        break;
                    case "state" when o is UIButton b:
                        var state = key switch
                        {
                            "highlighted" => UIControlState.Highlighted,
                            "disabled" => UIControlState.Disabled,
                            "selected" => UIControlState.Selected,
                            _ => UIControlState.Normal,
                        };
                        if (c.Attribute("title") != null)
                        {
                            b.SetTitle((string)c.Attribute("title"), state);
                        }
                        if (c.Attribute("image") != null)
                        {
                            b.SetImage(UIImage.FromBundle((string)c.Attribute("image")), state);
                        }
                        break;
                    case "segments" when o is UISegmentedControl seg:
                        int i = 0;
                        foreach (var s in c.Elements("segment"))
                        {
                            seg.SetTitle((string)s.Attribute("title"), i++);
                        }
                        break;
                    case "items" when o is UITabBar bar:
                        bar.Items = c.Elements().Select(Make).OfType<UITabBarItem>().ToArray();
                        break;
                    case "items" when o is UIToolbar toolbar:
                        toolbar.Items = c.Elements().Select(Make).OfType<UIBarButtonItem>().ToArray();
                        break;
                    case "string" when key == "text":
                        SetText(o, c.Value);
                        break;
                    case "prototypes" when o is UITableView table:
                        foreach (var p in c.Elements().Where(p => p.Attribute("reuseIdentifier") != null))
                        {
                            table.RegisterCellMaker((string)p.Attribute("reuseIdentifier"), () => MakeCell(p));
                        }
                        break;
                }
            }

            UITableViewCell MakeCell(XElement prototype)
            {
                var b = new Build(source, storyboard);
                var cell = (UITableViewCell)b.Make(prototype);
                b.Finish();
                return cell;
            }

            /// <summary>Makes the outlet and action connections, then wakes the objects.</summary>
            public void Finish()
            {
                foreach (var (from, connections) in pending)
                {
                    foreach (var c in connections.Elements())
                    {
                        string destination = (string)c.Attribute("destination");
                        if (c.Name.LocalName == "outlet")
                        {
                            if (!ids.TryGetValue(destination ?? "", out var value))
                            {
                                throw new InvalidOperationException($"{source}: outlet '{c.Attribute("property")}' points to unknown id '{destination}'.");
                            }
                            string property = (string)c.Attribute("property");
                            SetOutlet(from, property, value, property != "dataSource" && property != "delegate");
                        }
                        else if (c.Name.LocalName == "action" && from is UIControl control && ids.TryGetValue(destination ?? "", out var target) && target is NSObject t)
                        {
                            string selector = (string)c.Attribute("selector");
                            string kind = (string)c.Attribute("eventType") ?? "touchUpInside";
                            if (Enum.TryParse<UIControlEvent>(char.ToUpperInvariant(kind[0]) + kind.Substring(1), out var events))
                            {
                                control.AddTarget((sender, args) => SendAction(t, selector, sender), events);
                            }
                        }
                    }
                }
                // Controllers made by Make never enter created, so they get no AwakeFromNib,
                // whereas UIKit sends awakeFromNib to every object the nib instantiates.
                foreach (var o in created)
                {
                    o.AwakeFromNib();
                }
            }

            static void SendAction(NSObject target, string selector, object sender)
            {
                if (target.PerformExport(selector, sender))
                {
                    return;
                }
                // Beyond PerformExport, a method is matched by the selector's first part alone,
                // ignoring later parts, whereas UIKit matches the full selector.
                string name = selector.Split(':')[0];
                for (var t = target.GetType(); t != null; t = t.BaseType)
                {
                    var m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                    if (m != null)
                    {
                        Invoke(() => m.Invoke(target, m.GetParameters().Length == 1 ? new[] { sender } : null));
                        return;
                    }
                }
                throw new InvalidOperationException($"{target.GetType().Name} does not respond to the action '{selector}'.");
            }

            /// <summary>Sets a property or field (any visibility, on the class or its bases) named as the outlet.</summary>
            void SetOutlet(object target, string name, object value, bool required)
            {
                foreach (string candidate in new[] { name, char.ToUpperInvariant(name[0]) + name.Substring(1) })
                {
                    for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    {
                        var p = t.GetProperty(candidate, Members);
                        FieldInfo f = null;
                        Type memberType = null;
                        if (p != null && p.GetIndexParameters().Length == 0)
                        {
                            memberType = p.PropertyType;
                            if (p.GetSetMethod(true) == null)
                            {
                                f = t.GetField($"<{candidate}>k__BackingField", Members);
                            }
                        }
                        else
                        {
                            f = t.GetField(candidate, Members);
                            memberType = f?.FieldType;
                        }
                        if (memberType == null)
                        {
                            continue;
                        }
                        if (value != null && !memberType.IsInstanceOfType(value))
                        {
                            throw new InvalidOperationException(
                                $"{source}: outlet '{name}' of {target.GetType().Name} is a {memberType.Name}; the nib gives it a {value.GetType().Name}.");
                        }
                        if (f != null)
                        {
                            f.SetValue(target, value);
                        }
                        else if (p?.GetSetMethod(true) != null)
                        {
                            p.GetSetMethod(true).Invoke(target, new[] { value });
                        }
                        else
                        {
                            throw new InvalidOperationException($"{source}: outlet '{name}' of {target.GetType().Name} cannot be set.");
                        }
                        return;
                    }
                }
                // Missing dataSource or delegate outlets are skipped; any other missing outlet
                // throws InvalidOperationException, whereas UIKit raises NSUnknownKeyException.
                if (required)
                {
                    throw new InvalidOperationException($"{source}: {target.GetType().Name} has no outlet named '{name}' (setValue:forUndefinedKey:).");
                }
            }
        }
    }
}
