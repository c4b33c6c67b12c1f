/*
 * Builds a list of matrix items for an applet or course id from the matrix.json object in that
 * id's course folder, and links each item to the course folder it belongs to. It is a lazily
 * created singleton. StartModel opens the file system and a database connection, then builds the
 * list; Matrix stays null until one StartModel overload has run.
 */
using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;

namespace CourseEngine.Core
{
    public class MatrixModel
    {
        static MatrixModel _current;
        List<MatrixItem> _matrix;
        IVirtualFileSystem _fileHelper;
        SQLiteConnection _db;
        int _version;
        string _appletId;
        static readonly object locker = new object();

        protected MatrixModel()
        {
        }

        // Singleton instance
        public static MatrixModel Current
        {
            get
            {
                if (_current == null)
                {
                    lock (locker)
                        if (_current == null)
                            _current = new MatrixModel();
                }
                return _current;
            }
        }
        public List<MatrixItem> Matrix => _matrix;

        public void StartModel(AppletItem applet)
        {
            _fileHelper = VirtualFileSystem.Current;
            _db = _fileHelper.GetDatabaseConnection();

            // Only this overload sets _version; the id overload leaves it unchanged.
            _version = applet.Version;
            _appletId = applet.Id;
            BuildMatrix();
        }
        public void StartModel(string id)
        {
            _fileHelper = VirtualFileSystem.Current;
            _db = _fileHelper.GetDatabaseConnection();

            _appletId = id;
            BuildMatrix();
        }

        public void StopModel()
        {
            _current = null;
            _fileHelper = null;
        }

        private void BuildMatrix()
        {
            var parent = _fileHelper.GetFolder(_db, FolderType.Courses, _appletId);
            var matrix = _fileHelper.GetObject<ResourceV1>(_db, FolderType.Courses, "matrix.json", parent.RemoteId);
            _matrix = new List<MatrixItem>(matrix.Matrix);
            foreach (var item in _matrix)
            {
                // For a path with slashes, the folder is the second-to-last segment: "a/b/c.json"
                // has two slashes and splits into three parts, so parts[1], "b", is looked up as a
                // course folder. A null path or one without a slash uses the id's own folder.
                if (item.RawPath != null && item.RawPath.Contains('/'))
                {
                    var count = item.RawPath.Count(c => c == '/');
                    var parts = item.RawPath.Split('/');
                    var folder = parts[count - 1];
                    item.Parent = _fileHelper.GetFolder(_db, FolderType.Courses, folder);
                }
                else
                    item.Parent = parent;
            }
        }
    }
}
