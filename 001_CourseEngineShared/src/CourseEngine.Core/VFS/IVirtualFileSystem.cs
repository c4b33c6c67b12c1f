using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

using CourseEngine.Core.VFS;

namespace CourseEngine.Core.VFS
{
    /// <summary>
    /// The values are ordinals 0 to 3, so reordering or inserting changes any stored or compared
    /// value.
    /// </summary>
    public enum NativeOsTypes
    {
        iOS,
        Droid,
        PC,
        Mac
    }

    /// <summary>
    /// Platform file access for shared code. Build paths with DirectorySeparatorChar and resolve
    /// them with GetFullPath, since the separator and roots differ by OsType.
    /// </summary>
    public interface IVirtualFileSystem
    {
        /// <summary>
        /// Shared code can branch on the platform at run time through this.
        /// </summary>
        NativeOsTypes OsType { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Gets a list of all files within the specified directory.
        /// Can use "./" to get paths relative to the main Dateien folder.
        /// </summary>
        /// <param name="directory">The directory to search</param>
        /// <returns>An IEnumerble with all results</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<string> GetFiles(string directory);

        /// <summary>
        /// Gets a list of all directories within the specified directory.
        /// Can use "./" to get paths relative to the main Dateien folder.
        /// </summary>
        /// <param name="directory">The directory to search</param>
        /// <returns>An IEnumerble with all results</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<string> GetDirectories(string directory);

        /// <summary>
        /// Gets the path of the specified folder.
        /// e.g. this function can get the path of an XML file located in the root/Dateien/data/languages/ folder.
        /// 
        /// You should pass the parameter as following:
        /// "./data/languages/language.xml"
        /// 
        /// or under MS Windows
        /// ".\\data\\languages\\language.xml"
        /// </summary>
        /// <param name="path">The path to evaluate</param>
        /// <returns>The platform specific fully qualified name of the file</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        string GetFullPath(string path);

        /// <summary>
        /// Gets a directory information instance for a directory by name.
        /// </summary>
        /// <param name="directoryName">The name of the directory.</param>
        /// <returns>An IDirectoryInfo object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        IDirectoryInfo GetDirectoryInfo(string directoryName);

        /// <summary>
        /// Gets a directory information instance for a file by name.
        /// </summary>
        /// <param name="filename">The name of the file.</param>
        /// <returns>An IFileInfo object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IFileInfo GetFileInfo(string filename);

        /// <summary>
        /// Sets the last write time.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dateTime">The date time.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        void SetLastWriteTime(string name, System.DateTime dateTime);

        /// <summary>
        /// Sets the file/directory attributes.
        /// </summary>
        /// <param name="name">Name of the file/directory.</param>
        /// <param name="attributes">The attributes.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        void SetAttributes(string name, FileAttributes attributes);

        /// <summary>
        /// Creates a directory
        /// </summary>
        /// <param name="directory">Name of the directory to create.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        void CreateDirectory(string directory);

        /// <summary>
        /// Returns a temporary file name that is guaranteed to be
        /// in an existing location.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTempFileName();

        /// <summary>
        /// Copies a file
        /// </summary>
        /// <param name="fromFileName">Source location</param>
        /// <param name="toFileName">Destination</param>
        /// <param name="overwrite">Overwrite if destination already exists</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        void CopyFile(string fromFileName, string toFileName, bool overwrite);

        /// <summary>
        /// Moves (renames) a file
        /// </summary>
        /// <param name="fromFileName">Orginal name</param>
        /// <param name="toFileName">New name</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        void MoveFile(string fromFileName, string toFileName);
		
        /// <summary>
        /// Deletes a file
        /// </summary>
        /// <param name="fileName">File name</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteFile(string fileName);

        /// <summary>
        /// Open a stream to write a file
        /// </summary>
        /// <param name="filename">The name of the file</param>
        /// <returns>The filestream</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        VfsStream CreateFile(string filename);

        /// <summary>
        /// Open a stream to read a file
        /// </summary>
        /// <param name="filename">The name of the file</param>
        /// <returns>The filestream</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        VfsStream OpenReadFile(string filename, bool isAsset = false);

        /// <summary>
        /// Open a stream to write a file
        /// </summary>
        /// <param name="filename">The name of the file</param>
        /// <returns>The filestream</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        VfsStream OpenWriteFile(string filename);

        /// <summary>
        /// Gets the current working directory
        /// </summary>
        string CurrentDirectory { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Gets the directory separator char used.
        /// Replaces Path.DirectorySeparatorChar
        /// </summary>
		char DirectorySeparatorChar { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Gets the ResourcePath
        /// </summary>
        /// <returns>The assets path.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetResourcePath(string name);

        /// <summary>
        /// Gets the DataPath
        /// </summary>
        /// <returns>The assets path.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDataDirectory(string applet=null);

        /// <summary>
        /// Gets the data folder (GetDataDirectory)
        /// </summary>
        string Path { [MethodImpl(MethodImplOptions.NoInlining)] get; }

       /// <summary>
       /// Gets the StaticPath
       /// </summary>
       /// <returns>The assets path.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetStaticDirectory();
        
        /// <summary>
        /// Packs the directory at startPath into the archive written at zipPath. UnzipFile is its
        /// reverse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ZipDirectory(string startPath, string zipPath);

        /// <summary>
        /// Extracts the archive at zipPath into the directory extractPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UnzipFile(string zipPath, string extractPath);

        /// <summary>
        /// applet is optional and defaults to null, as in GetDataDirectory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CheckCopyFile(string name, string applet = null);

    }
}
