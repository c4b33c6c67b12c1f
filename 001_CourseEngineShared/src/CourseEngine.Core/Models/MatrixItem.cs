/*
 * Maps a row of the Matrix table holding parent, name, raw path and file strings.
 */
using SQLite;

namespace CourseEngine.Core.Models
{
    [Table("Matrix")]
    public class MatrixItem
    {
        string _parent;
        public string Parent { get; set; }

        string _name;
        public string Name { get; set; }

        public string RawPath { get; set; }

        string _file;
        public string File { get; set; }
    }
}
