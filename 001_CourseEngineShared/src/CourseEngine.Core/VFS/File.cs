using System;
using System.IO;
using System.Runtime.CompilerServices;


namespace CourseEngine.Core.VFS
{
    /// <summary>
    /// These members have the same bit values as System.IO.FileAttributes, so a cast between the
    /// two keeps their meaning. Inside this namespace, FileAttributes refers to this enum, not to
    /// System.IO's.
    /// </summary>
    [Flags]
    public enum FileAttributes
    {
        /// <summary>
        /// A file that is read-only.
        /// Applications can read the file but cannot write to it or delete it.
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        /// The file or directory is hidden. It is not included in an ordinary directory listing.
        /// </summary>
        Hidden = 2,

        /// <summary>
        /// The handle that identifies a directory.
        /// </summary>
        Directory = 0x00000010,

        /// <summary>
        /// A file or directory that is an archive file or directory.
        /// Applications typically use this attribute to mark files for backup or removal.
        /// </summary>
        Archive = 32,

        /// <summary>
        /// A file that does not have other attributes set.
        /// This attribute is valid only when used alone.
        /// </summary>
        Normal = 128
    }

    /// <summary>
    /// Only files have a Length. Directories expose just the common IVfsElement members.
    /// </summary>
    public interface IFileInfo : IVfsElement
    {
        long Length { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    }

    public interface IDirectoryInfo : IVfsElement
    {
    }

    public interface IVfsElement
    {
        string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        bool Exists { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        FileAttributes Attributes { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        DateTime CreationTime { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        DateTime LastAccessTime { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        DateTime LastWriteTime { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    }
}
