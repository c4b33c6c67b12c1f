/*
 * Implements the virtual file system on the device. Every relative path is resolved against the
 * Personal folder, and read-only assets are read from the main app bundle. Streams are wrapped in
 * VfsProxyStream together with the caller's relative name, and file or directory info in VfsInfo.
 * CheckCopyFile seeds the data folder from the bundle, copying a file only when the data folder
 * lacks it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using CourseEngine.Core.VFS;

namespace LANDELIN.iOS.Providers
{
    /// <summary>
    /// The app's virtual file system: its data folder (the Personal folder), with the bundle as its resources.
    /// </summary>
    public class FileSystemProvider : IVirtualFileSystem
    {
        public static string DataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Points to the same file that VirtualFileSystemExtensions opens as its database, because
        /// GetDataDirectory() without an applet returns this folder.
        /// </summary>
        public static string LocalDataDatabase => Path.Combine(DataDirectory, "learn.db");

        public NativeOsTypes OsType => NativeOsTypes.iOS;

        public string CurrentDirectory => DataDirectory;

        string IVirtualFileSystem.Path => DataDirectory;

        public char DirectorySeparatorChar => Path.DirectorySeparatorChar;

        /// <summary>
        /// Path.Combine drops DataDirectory when the path is absolute, and Path.GetFullPath
        /// resolves "." and ".." segments.
        /// </summary>
        public string GetFullPath(string path) => Path.GetFullPath(Path.Combine(DataDirectory, path));

        public IEnumerable<string> GetFiles(string directory) => Directory.GetFiles(GetFullPath(directory));

        public IEnumerable<string> GetDirectories(string directory) => Directory.GetDirectories(GetFullPath(directory));

        public IDirectoryInfo GetDirectoryInfo(string directoryName) => new VfsInfo(new DirectoryInfo(GetFullPath(directoryName)));

        public IFileInfo GetFileInfo(string filename) => new VfsInfo(new FileInfo(GetFullPath(filename)));

        public void SetLastWriteTime(string name, DateTime dateTime) => File.SetLastWriteTime(GetFullPath(name), dateTime);

        /// <summary>
        /// The attribute flags are converted by numeric value.
        /// </summary>
        public void SetAttributes(string name, CourseEngine.Core.VFS.FileAttributes attributes) => File.SetAttributes(GetFullPath(name), (System.IO.FileAttributes)attributes);

        public void CreateDirectory(string directory) => Directory.CreateDirectory(GetFullPath(directory));

        public string GetTempFileName() => Path.GetTempFileName();

        public void CopyFile(string fromFileName, string toFileName, bool overwrite) => File.Copy(GetFullPath(fromFileName), GetFullPath(toFileName), overwrite);

        public void MoveFile(string fromFileName, string toFileName) => File.Move(GetFullPath(fromFileName), GetFullPath(toFileName));

        public void DeleteFile(string fileName) => File.Delete(GetFullPath(fileName));

        /// <summary>
        /// FileMode.Create truncates an existing file to zero length.
        /// </summary>
        public VfsStream CreateFile(string filename) => Open(filename, FileMode.Create, FileAccess.ReadWrite);

        public VfsStream OpenReadFile(string filename, bool isAsset = false)
        {
            // Assets are read from the bundle path without normalising; other names are read from
            // the data folder, and no folders are created here.
            var path = isAsset ? GetResourcePath(filename) : GetFullPath(filename);
            return new VfsProxyStream(File.OpenRead(path), filename);
        }

        /// <summary>
        /// OpenOrCreate does not truncate, so writing fewer bytes than the file holds leaves the
        /// old trailing bytes in place.
        /// </summary>
        public VfsStream OpenWriteFile(string filename) => Open(filename, FileMode.OpenOrCreate, FileAccess.Write);

        VfsStream Open(string filename, FileMode mode, FileAccess access)
        {
            var path = GetFullPath(filename);
            // Creates any missing parent folders before the stream is opened.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new VfsProxyStream(new FileStream(path, mode, access), filename);
        }

        public string GetResourcePath(string name) => Path.Combine(Foundation.NSBundle.MainBundle.BundlePath, name);

        /// <summary>
        /// With an applet name, the result is that applet's subfolder, for example Personal/app1.
        /// </summary>
        public string GetDataDirectory(string applet = null) => applet == null ? DataDirectory : Path.Combine(DataDirectory, applet);

        public string GetStaticDirectory() => Foundation.NSBundle.MainBundle.BundlePath;

        /// <summary>
        /// ZipFile.CreateFromDirectory throws if the zip file already exists.
        /// </summary>
        public void ZipDirectory(string startPath, string zipPath) => ZipFile.CreateFromDirectory(GetFullPath(startPath), GetFullPath(zipPath));

        /// <summary>
        /// The final argument overwrites files that already exist in the target folder.
        /// </summary>
        public void UnzipFile(string zipPath, string extractPath) => ZipFile.ExtractToDirectory(GetFullPath(zipPath), GetFullPath(extractPath), true);

        /// <summary>
        /// Returns true only when a copy was made. For name "x.json" and applet "a", the bundle's
        /// root x.json is copied to Personal/a/x.json. The result is false when the target already
        /// exists or the bundle lacks the file.
        /// </summary>
        public bool CheckCopyFile(string name, string applet = null)
        {
            var target = Path.Combine(GetDataDirectory(applet), name);
            if (File.Exists(target))
                return false;
            var source = GetResourcePath(name);
            if (!File.Exists(source))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target);
            return true;
        }

        /// <summary>
        /// A single wrapper serves both files and folders over a FileSystemInfo.
        /// </summary>
        class VfsInfo : IFileInfo, IDirectoryInfo
        {
            readonly FileSystemInfo _info;

            public VfsInfo(FileSystemInfo info) => _info = info;

            public string Name => _info.Name;
            public bool Exists => _info.Exists;
            public CourseEngine.Core.VFS.FileAttributes Attributes => (CourseEngine.Core.VFS.FileAttributes)_info.Attributes;
            public DateTime CreationTime => _info.CreationTime;
            public DateTime LastAccessTime => _info.LastAccessTime;
            public DateTime LastWriteTime => _info.LastWriteTime;
            /// <summary>
            /// Directories report a length of 0.
            /// </summary>
            public long Length => (_info as FileInfo)?.Length ?? 0;
        }
    }
}
