// Stand-in for Apple's Foundation (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// The root object, the binding attributes and the small value objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ObjCRuntime;

namespace Foundation
{
    /// <summary>Names a class for the Objective-C side (nibs, storyboards and UIApplication.Main find classes by it).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>Publishes a member under an Objective-C selector.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; set; }
    }

    /// <summary>Marks a member that a nib connects.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class OutletAttribute : ExportAttribute
    {
        public OutletAttribute()
        {
        }
    }

    public partial class NSObject : IDisposable
    {
        static long lastHandle = 0x1000;

        public NSObject()
        {
            // Handle here is only a value from a shared counter that is advanced in steps of 16,
            // not the address of a native Objective-C object as on iOS, so it cannot be passed to
            // native code.
            Handle = new IntPtr(Interlocked.Add(ref lastHandle, 16));
        }

        public NSObject(IntPtr handle)
        {
            Handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Add(ref lastHandle, 16));
        }

        public IntPtr Handle { get; private set; }
        public bool IsDisposed { get; private set; }

        public virtual string Description => $"<{GetType().Name}: 0x{Handle.ToInt64():x}>";

        public override string ToString() => Description;

        /// <summary>Runs the action at once, on the calling thread (the stand-in has one "main" thread of control).</summary>
        public void InvokeOnMainThread(Action action) => action?.Invoke();

        /// <summary>
        /// Runs the action synchronously before returning, unlike iOS, where
        /// BeginInvokeOnMainThread queues the action on the main run loop and returns at once.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action?.Invoke();

        /// <summary>Called on every object a nib or storyboard creates, once its outlets are set.</summary>
        public virtual void AwakeFromNib()
        {
        }

        /// <summary>
        /// Only methods carrying [Export] in managed types are found, so exported properties and
        /// natively implemented selectors give false here, while the real call asks the Objective-C
        /// runtime and knows them.
        /// </summary>
        public virtual bool RespondsToSelector(Selector sel) => sel != null && FindExport(GetType(), sel.Name) != null;

        /// <summary>Key-value coding: nothing reads the values back here.</summary>
        public virtual void SetValueForKey(NSObject value, NSString key)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag, while the real Dispose also releases the managed reference to
            // the native object.
            IsDisposed = true;
        }

        /// <summary>Invokes the method exported under the selector, if the object has one. Returns false if it has none.</summary>
        internal bool PerformExport(string selector, params object[] args)
        {
            var method = FindExport(GetType(), selector) as MethodInfo;
            if (method == null)
            {
                return false;
            }
            var ps = method.GetParameters();
            var callArgs = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                callArgs[i] = i < args.Length ? args[i] : null;
            }
            try
            {
                method.Invoke(this, callArgs);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static MemberInfo FindExport(Type type, string selector)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(all))
                {
                    if (m.GetCustomAttributes<ExportAttribute>(false).Any(a => a.Selector == selector))
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    public partial class NSString : NSObject
    {
        readonly string value;

        public NSString(string str)
        {
            value = str ?? throw new ArgumentNullException(nameof(str));
        }

        public override string Description => value;

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is NSString s && s.value == value;

        public override int GetHashCode() => value.GetHashCode();

        public static implicit operator string(NSString str) => str?.value;

        public static explicit operator NSString(string str) => str == null ? null : new NSString(str);
    }

    public partial class NSNumber : NSObject
    {
        readonly object value;

        NSNumber(object value)
        {
            this.value = value;
        }

        public static NSNumber FromInt32(int value) => new NSNumber(value);

        public double DoubleValue => Convert.ToDouble(value, CultureInfo.InvariantCulture);

        public override string Description => value is bool b ? (b ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is NSNumber n && n.DoubleValue == DoubleValue;

        public override int GetHashCode() => DoubleValue.GetHashCode();

    }

    public partial class NSData : NSObject
    {
        readonly byte[] bytes;

        NSData(byte[] bytes)
        {
            this.bytes = bytes ?? Array.Empty<byte>();
        }

        public static NSData FromArray(byte[] buffer) => new NSData((byte[])buffer.Clone());

        public byte[] ToArray() => (byte[])bytes.Clone();

        /// <summary>The length and the bytes in hex, as iOS 13 and later describe data: "{length = 6, bytes = 0x0a1b2c3d4e5f}".</summary>
        public override string Description => "{length = " + bytes.Length + ", bytes = 0x" + Convert.ToHexString(bytes).ToLowerInvariant() + "}";
    }

    public partial class NSError : NSObject
    {
        internal NSError(string domain, nint code, string description)
        {
            Domain = domain;
            Code = code;
            localizedDescription = description;
        }

        readonly string localizedDescription;

        public string Domain { get; }
        public nint Code { get; }
        public string LocalizedDescription => localizedDescription ?? $"The operation couldn't be completed. ({Domain} error {Code}.)";

        public override string Description => $"Error Domain={Domain} Code={Code} \"{LocalizedDescription}\"";
    }

    public partial class NSDictionary : NSObject
    {
        protected readonly Dictionary<NSObject, NSObject> entries = new Dictionary<NSObject, NSObject>();

        public NSDictionary()
        {
        }

        public NSDictionary(NSObject key, NSObject value)
        {
            entries[key] = value;
        }

        public virtual NSObject this[NSObject key]
        {
            get => ObjectForKey(key);
            set => throw new InvalidOperationException("NSDictionary is immutable; use NSMutableDictionary.");
        }

        public NSObject this[NSString key]
        {
            get => this[(NSObject)key];
            set => this[(NSObject)key] = value;
        }

        public bool ContainsKey(NSObject key) => key != null && entries.ContainsKey(key);

        public NSObject ObjectForKey(NSObject key) => key != null && entries.TryGetValue(key, out var v) ? v : null;

    }

    public partial class NSMutableDictionary : NSDictionary
    {
        public override NSObject this[NSObject key]
        {
            get => ObjectForKey(key);
            set => entries[key] = value;
        }

        public void Add(NSObject key, NSObject value) => entries[key] = value;
    }

    /// <summary>A row in a section of a table.</summary>
    public partial class NSIndexPath : NSObject
    {
        NSIndexPath(int row, int section)
        {
            Row = row;
            Section = section;
        }

        public static NSIndexPath FromRowSection(nint row, nint section) => new NSIndexPath((int)row, (int)section);

        public int Row { get; }
        public int Section { get; }

        public override bool Equals(object obj) => obj is NSIndexPath p && p.Row == Row && p.Section == Section;

        public override int GetHashCode() => HashCode.Combine(Row, Section);

        /// <summary>
        /// Gives only the braced part; the real description also starts with the class name and the
        /// object's address.
        /// </summary>
        public override string Description => $"{{length = 2, path = {Section} - {Row}}}";
    }

    public partial class NSUrl : NSObject
    {
        readonly string absolute;

        public NSUrl(string urlString)
        {
            absolute = urlString ?? throw new ArgumentNullException(nameof(urlString));
        }

        /// <summary>A file URL for a path (relative paths are taken from the current directory).</summary>
        public NSUrl(string path, bool isDir)
        {
            string full = System.IO.Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            if (isDir && !full.EndsWith("/"))
            {
                full += "/";
            }
            absolute = new Uri(full).AbsoluteUri;
        }

        public static NSUrl FromFilename(string path) => new NSUrl(path, Directory.Exists(path));

        public string AbsoluteString => absolute;

        public bool IsFileUrl => absolute.StartsWith("file:", StringComparison.OrdinalIgnoreCase);

        public string Path
        {
            get
            {
                if (!Uri.TryCreate(absolute, UriKind.Absolute, out var u))
                {
                    return absolute;
                }
                string p = u.IsFile ? u.LocalPath : Uri.UnescapeDataString(u.AbsolutePath);
                return p.Length > 1 ? p.TrimEnd('/') : p;
            }
        }

        public override string Description => absolute;

        public override bool Equals(object obj) => obj is NSUrl u && u.absolute == absolute;

        public override int GetHashCode() => absolute.GetHashCode();
    }

    public partial class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url)
        {
            Url = url;
        }

        public NSUrl Url { get; }
    }
}
