/*
 * Stores the virtual file system's objects as JSON rows in one SQLite database per data folder,
 * keyed by folder type, parent id and name; course files on disk are the read fallback.
 * GetDatabaseConnection opens and caches the connection. GetObject, GetObjects and SaveObject read
 * and write rows under a lock on that connection, and Dispose closes and forgets it so the next
 * call reopens it. SaveObject writes only rows, never files, and a saved row takes precedence over
 * a file with the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CourseEngine.Core.Models;
using Newtonsoft.Json;
using SQLite;

namespace CourseEngine.Core.VFS
{
    /// <summary>
    /// The folders of the virtual file system: courses are files under the data folder's Content folder,
    /// profiles (saved progress) and settings are objects in its database.
    /// </summary>
    public enum FolderType
    {
        Courses,
        Profiles,
        Settings
    }

    /// <summary>
    /// A folder of the virtual file system; RemoteId is its path below the folder type's root.
    /// </summary>
    public class VfsFolder
    {
        public string Name { get; set; }
        public string RemoteId { get; set; }
        public string FullPath { get; set; }

        /// <summary>
        /// Converts a folder to its RemoteId, and a null folder to null, so a folder can be passed
        /// straight in as a parentId.
        /// </summary>
        public static implicit operator string(VfsFolder folder) => folder?.RemoteId;
    }

    /// <summary>
    /// An object saved in the virtual file system's database, as JSON.
    /// </summary>
    [Table("VfsObjects")]
    public class VfsObject
    {
        [PrimaryKey]
        public string Key { get; set; }
        [Indexed]
        public FolderType Folder { get; set; }
        [Indexed]
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Json { get; set; }
        public DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// A V1 resource file (e.g. matrix.json)
    /// </summary>
    public class ResourceV1
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<MatrixItem> Matrix { get; set; } = new List<MatrixItem>();
    }

    public static class VirtualFileSystemExtensions
    {
        const string DatabaseName = "learn.db";
        /// <summary>
        /// Keyed by the database file's full path, so every caller using the same data folder
        /// shares one connection.
        /// </summary>
        static readonly Dictionary<string, SQLiteConnection> _connections = new Dictionary<string, SQLiteConnection>();
        /// <summary>
        /// Replace makes JSON lists overwrite property initialisers, such as ResourceV1.Matrix,
        /// instead of being appended to them.
        /// </summary>
        static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static SQLiteConnection GetDatabaseConnection(this IVirtualFileSystem vfs)
        {
            var path = System.IO.Path.Combine(vfs.GetDataDirectory(), DatabaseName);
            lock (_connections)
            {
                if (!_connections.TryGetValue(path, out var db))
                {
                    Directory.CreateDirectory(vfs.GetDataDirectory());
                    // FullMutex lets the connection be shared across threads; CreateTable makes
                    // the VfsObjects table if it is absent.
                    db = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
                    db.CreateTable<VfsObject>();
                    _connections[path] = db;
                }
                return db;
            }
        }

        public static string GetFolderPath(this IVirtualFileSystem vfs, FolderType type)
        {
            // For a data folder D, Courses maps to D/Content, Profiles to D/Profiles and Settings
            // to D/Settings.
            return System.IO.Path.Combine(vfs.GetDataDirectory(), type == FolderType.Courses ? "Content" : type.ToString());
        }

        public static VfsFolder GetFolder(this IVirtualFileSystem vfs, SQLiteConnection db, FolderType type, string name)
        {
            // A null name gives the folder type's root; the result is null when the directory does
            // not exist.
            var path = System.IO.Path.Combine(vfs.GetFolderPath(type), name ?? "");
            if (!Directory.Exists(path))
                return null;
            // The trailing slash is trimmed so a name such as "a/b/" still yields "b" as the
            // folder name.
            return new VfsFolder { Name = System.IO.Path.GetFileName(path.TrimEnd('/')), RemoteId = name, FullPath = path };
        }

        /// <summary>
        /// For example, (Profiles, "app1", "bookmarks.json") gives "Profiles/app1/bookmarks.json";
        /// a null parent id gives "Profiles//bookmarks.json".
        /// </summary>
        static string Key(FolderType type, string parentId, string name) => $"{type}/{parentId}/{name}";

        public static T GetObject<T>(this IVirtualFileSystem vfs, SQLiteConnection db, FolderType type, string name, string parentId)
        {
            string json;
            lock (db)
                json = db.Find<VfsObject>(Key(type, parentId, name))?.Json;
            // The file under the folder root, the parent id and the name is read only when no row
            // exists. With neither a row nor a file, T's default is returned, which is null for
            // lists.
            if (json == null)
            {
                var path = System.IO.Path.Combine(vfs.GetFolderPath(type), parentId ?? "", name);
                if (!File.Exists(path))
                    return default;
                json = File.ReadAllText(path);
            }
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        public static List<T> GetObjects<T>(this IVirtualFileSystem vfs, SQLiteConnection db, FolderType type, string extension, string parentId)
        {
            // Reads rows only, never files; the query filters by folder and parent, and the name's
            // extension is then tested in memory.
            lock (db)
                return db.Table<VfsObject>().Where(o => o.Folder == type && o.ParentId == parentId).ToList()
                    .Where(o => o.Name.EndsWith(extension)).Select(o => JsonConvert.DeserializeObject<T>(o.Json, _settings)).ToList();
        }

        public static void SaveObject(this IVirtualFileSystem vfs, SQLiteConnection db, FolderType type, string name, string parentId, object obj)
        {
            // InsertOrReplace overwrites any row with the same key, so a save replaces the whole
            // object; the timestamp is local time.
            var row = new VfsObject { Key = Key(type, parentId, name), Folder = type, ParentId = parentId, Name = name, Json = JsonConvert.SerializeObject(obj), Timestamp = DateTime.Now };
            lock (db)
                db.InsertOrReplace(row);
        }

        /// <summary>
        /// Closes the file system's database; the next GetDatabaseConnection opens it again.
        /// </summary>
        public static void Dispose(this IVirtualFileSystem vfs)
        {
            var path = System.IO.Path.Combine(vfs.GetDataDirectory(), DatabaseName);
            lock (_connections)
            {
                // Other code still holding the old connection is left with a closed one.
                if (_connections.Remove(path, out var db))
                    db.Close();
            }
        }
    }
}
