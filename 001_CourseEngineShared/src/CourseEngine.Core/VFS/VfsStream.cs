/*
 * Extends Stream with a required Name that each concrete subclass supplies.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace CourseEngine.Core.VFS
{
    public abstract class VfsStream : Stream
    {
        public abstract string Name { get; }
    }
}
