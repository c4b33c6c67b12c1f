// Stand-in for Apple's Foundation (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// Notifications, timers, the file system, the app bundle and the user defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Foundation
{
    public partial class NSNotification : NSObject
    {
        public NSNotification(string name, NSObject obj = null)
        {
            Name = name;
            Object = obj;
        }

        public string Name { get; }
        public NSObject Object { get; }
    }

    /// <summary>Delivers posted notifications to the observers registered for their name, at once and in order.</summary>
    public partial class NSNotificationCenter : NSObject
    {
        sealed class Observer : NSObject
        {
            public string Name;
            public NSObject Sender;
            public Action<NSNotification> Handler;
        }

        static NSNotificationCenter defaultCenter;
        readonly List<Observer> observers = new List<Observer>();

        public static NSNotificationCenter DefaultCenter => defaultCenter ??= new NSNotificationCenter();

        internal static void ResetDefault() => defaultCenter = null;

        /// <summary>Adds an observer block; returns the token to remove it with.</summary>
        public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null) => AddObserver(aName?.ToString(), notify, fromObject);

        public NSObject AddObserver(string aName, Action<NSNotification> notify, NSObject fromObject = null)
        {
            var o = new Observer { Name = aName, Sender = fromObject, Handler = notify ?? throw new ArgumentNullException(nameof(notify)) };
            lock (observers)
            {
                observers.Add(o);
            }
            return o;
        }

        public void PostNotificationName(string aName, NSObject anObject) => PostNotification(new NSNotification(aName, anObject));

        public void PostNotification(NSNotification notification)
        {
            Observer[] targets;
            lock (observers)
            {
                targets = observers.Where(o => (o.Name == null || o.Name == notification.Name) && (o.Sender == null || o.Sender == notification.Object)).ToArray();
            }
            foreach (var o in targets)
            {
                o.Handler(notification);
            }
        }

        /// <summary>Removes an observer token (other objects observe nothing through blocks, so nothing else goes).</summary>
        public void RemoveObserver(NSObject observer)
        {
            lock (observers)
            {
                observers.RemoveAll(o => o == observer);
            }
        }

        public void RemoveObserver(NSObject observer, NSString aName, NSObject anObject = null) => RemoveObserver(observer, aName?.ToString(), anObject);

        public void RemoveObserver(NSObject observer, string aName, NSObject anObject = null)
        {
            lock (observers)
            {
                observers.RemoveAll(o => o == observer && (aName == null || o.Name == aName) && (anObject == null || o.Sender == anObject));
            }
        }

        /// <summary>How many observers the name has now (what a test reads to see that a closed screen let go of its own).</summary>
        public int ObserverCount(string aName)
        {
            lock (observers)
            {
                return observers.Count(o => o.Name == aName);
            }
        }

        public void RemoveObservers(IEnumerable<NSObject> keys)
        {
            foreach (var k in keys ?? Enumerable.Empty<NSObject>())
            {
                RemoveObserver(k);
            }
        }
    }

    /// <summary>A timer. The stand-in never fires it.</summary>
    public partial class NSTimer : NSObject
    {
        /// <summary>
        /// The interval and block are ignored. Foundation's scheduled timer would call the block
        /// after the given number of seconds.
        /// </summary>
        public static NSTimer CreateScheduledTimer(double seconds, Action<NSTimer> block) => new NSTimer();
    }

    public enum NSSearchPathDirectory : ulong
    {
        ApplicationDirectory = 1,
        LibraryDirectory = 5,
        DocumentDirectory = 9,
        CachesDirectory = 13,
        ApplicationSupportDirectory = 14,
    }

    [Flags]
    public enum NSSearchPathDomain : ulong
    {
        None = 0,
        User = 1,
        Local = 2,
        Network = 4,
        System = 8,
        All = 0xffff,
    }

    /// <summary>
    /// The app's sandbox folders: the app's home is $HOME, with Documents, Library/Preferences and Library/Caches in it,
    /// as on the device. (.NET on Linux maps SpecialFolder.Personal to $HOME/Documents, the app's Documents folder,
    /// and returns "" while that folder does not exist: EnsureSandbox creates the folders, as installing the app does.)
    /// </summary>
    public static class NSSearchPath
    {
        internal static string Home => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify);

        internal static void EnsureSandbox()
        {
            foreach (var sub in new[] { "Documents", Path.Combine("Library", "Preferences"), Path.Combine("Library", "Caches") })
            {
                Directory.CreateDirectory(Path.Combine(Home, sub));
            }
        }

        public static string[] GetDirectories(NSSearchPathDirectory directory, NSSearchPathDomain domainMask, bool expandTilde = true)
        {
            string home = Home;
            string sub = directory switch
            {
                NSSearchPathDirectory.DocumentDirectory => "Documents",
                NSSearchPathDirectory.LibraryDirectory => "Library",
                NSSearchPathDirectory.CachesDirectory => Path.Combine("Library", "Caches"),
                NSSearchPathDirectory.ApplicationSupportDirectory => Path.Combine("Library", "Application Support"),
                _ => null,
            };
            if (sub == null || (domainMask & NSSearchPathDomain.User) == 0)
            {
                return Array.Empty<string>();
            }
            string dir = Path.Combine(home, sub);
            // The stub also creates the folder, which Foundation's directory lookup does not do.
            Directory.CreateDirectory(dir);
            return new[] { dir };
        }
    }

    public partial class NSFileManager : NSObject
    {
        static readonly NSFileManager defaultManager = new NSFileManager();

        public static NSFileManager DefaultManager => defaultManager;

        /// <summary>The names of the entries of a folder, or null (with an error) if it can't be read.</summary>
        public string[] DirectoryContent(string path, out NSError error)
        {
            error = null;
            try
            {
                // Names are sorted by ordinal order here; Foundation's listing has no set order.
                return Directory.EnumerateFileSystemEntries(path).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                error = new NSError("NSCocoaErrorDomain", 260, e.Message);
                return null;
            }
        }

        public bool Remove(string path, out NSError error)
        {
            error = null;
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    return true;
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
                error = new NSError("NSCocoaErrorDomain", 4, $"“{Path.GetFileName(path)}” couldn't be removed because it doesn't exist.");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = new NSError("NSCocoaErrorDomain", 513, e.Message);
            }
            return false;
        }
    }

    /// <summary>The app bundle: the program's output folder (AppContext.BaseDirectory).</summary>
    public partial class NSBundle : NSObject
    {
        static NSBundle mainBundle;
        NSDictionary infoDictionary;

        NSBundle(string path)
        {
            BundlePath = path;
        }

        public static NSBundle MainBundle => mainBundle ??= new NSBundle(AppContext.BaseDirectory.TrimEnd('/', '\\'));

        public string BundlePath { get; }
        public NSUrl BundleUrl => new NSUrl(BundlePath, true);

        /// <summary>The full path of "name.type" in the bundle (or its subfolder), or null if there is no such file.</summary>
        public string PathForResource(string name, string ofType, string subpath)
        {
            string dir = string.IsNullOrEmpty(subpath) ? BundlePath : Path.Combine(BundlePath, subpath);
            if (string.IsNullOrEmpty(name))
            {
                return Directory.Exists(dir) ? dir : null;
            }
            string file = string.IsNullOrEmpty(ofType) || name.EndsWith("." + ofType) ? name : name + "." + ofType.TrimStart('.');
            string path = Path.Combine(dir, file);
            return File.Exists(path) || Directory.Exists(path) ? path : null;
        }

        public NSUrl GetUrlForResource(string name, string fileExtension) => GetUrlForResource(name, fileExtension, null);

        public NSUrl GetUrlForResource(string name, string fileExtension, string subdirectory)
        {
            string path = PathForResource(name, fileExtension, subdirectory);
            return path == null ? null : new NSUrl(path, Directory.Exists(path));
        }

        /// <summary>The bundle's Info.plist entries: name, identifier and version (the entry assembly's, "1.0" by default).</summary>
        public NSDictionary InfoDictionary => infoDictionary ??= LoadInfo();

        public NSObject ObjectForInfoDictionary(string key) => InfoDictionary.ObjectForKey(new NSString(key));

        NSDictionary LoadInfo()
        {
            var d = new NSMutableDictionary();
            var entry = Assembly.GetEntryAssembly()?.GetName();
            string name = entry?.Name ?? "App";
            var v = entry?.Version;
            string version = v == null ? "1.0" : v.Build > 0 ? $"{v.Major}.{v.Minor}.{v.Build}" : $"{v.Major}.{v.Minor}";
            d.Add(new NSString("CFBundleName"), new NSString(name));
            d.Add(new NSString("CFBundleDisplayName"), new NSString(name));
            d.Add(new NSString("CFBundleIdentifier"), new NSString("com." + name.ToLowerInvariant()));
            d.Add(new NSString("CFBundleShortVersionString"), new NSString(version));
            d.Add(new NSString("CFBundleVersion"), new NSString(v == null ? "1" : v.Revision > 0 ? v.Revision.ToString() : "1"));
            // The bundle's own Info.plist (a dict of key/string pairs) overrides these
            string plist = Path.Combine(BundlePath, "Info.plist");
            if (File.Exists(plist))
            {
                var items = System.Xml.Linq.XDocument.Load(plist).Descendants("dict").First().Elements().ToList();
                for (int i = 0; i + 1 < items.Count; i += 2)
                    if (items[i].Name == "key" && items[i + 1].Name == "string")
                        d[new NSString(items[i].Value)] = new NSString(items[i + 1].Value);
            }
            return d;
        }
    }

    public enum NSUserDefaultsType
    {
        UserName,
        SuiteName,
    }

    /// <summary>
    /// The user's defaults, kept in memory and written at once to a JSON file under $HOME/Library/Preferences
    /// (userdefaults.json for the standard defaults, "suite".json for a suite), so they survive a restart.
    /// </summary>
    public partial class NSUserDefaults : NSObject
    {
        static readonly Dictionary<string, NSUserDefaults> instances = new Dictionary<string, NSUserDefaults>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string file;

        public NSUserDefaults() : this("userdefaults", NSUserDefaultsType.SuiteName)
        {
        }

        /// <summary>
        /// The type is ignored, so a UserName is used as a file name like a suite. In Foundation, a
        /// UserName names a user, not a suite.
        /// </summary>
        public NSUserDefaults(string name, NSUserDefaultsType type)
        {
            file = Path.Combine(NSSearchPath.Home, "Library", "Preferences", name + ".json");
            if (File.Exists(file))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(file));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    values[p.Name] = p.Value.ValueKind switch
                    {
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        JsonValueKind.Number => p.Value.TryGetInt64(out long l) ? l : p.Value.GetDouble(),
                        _ => p.Value.ToString(),
                    };
                }
            }
        }

        public static NSUserDefaults StandardUserDefaults
        {
            get
            {
                lock (instances)
                {
                    if (!instances.TryGetValue("", out var d))
                    {
                        instances[""] = d = new NSUserDefaults();
                    }
                    return d;
                }
            }
        }

        /// <summary>Forgets the in-memory defaults; the next use reads them from disk again, as after a restart.</summary>
        internal static void ResetAll()
        {
            lock (instances)
            {
                instances.Clear();
            }
        }

        object Get(string key)
        {
            lock (values)
            {
                return key != null && values.TryGetValue(key, out var v) ? v : null;
            }
        }

        void Set(string key, object value)
        {
            lock (values)
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Every change rewrites the whole file at once, whereas Foundation saves defaults
                // later on its own schedule.
                File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        public string StringForKey(string defaultName) => Get(defaultName) switch
        {
            null => null,
            string s => s,
            bool b => b ? "1" : "0",
            object o => Convert.ToString(o, CultureInfo.InvariantCulture),
        };

        public void SetString(string value, string defaultName) => Set(defaultName, value);
        public void RemoveObject(string defaultName) => Set(defaultName, null);

        /// <summary>Values are written as they are set; this only reports success.</summary>
        public bool Synchronize() => true;
    }
}
