/*
 * Shares one IVirtualFileSystem through a static field: SetCurrent stores it, and Current returns
 * it.
 */
using CourseEngine.Core.VFS;

namespace CourseEngine.Core
{
    public static class VirtualFileSystem
    {
        private static IVirtualFileSystem _Current;
        public static void SetCurrent(IVirtualFileSystem vfs)
        {
            _Current = vfs;
        }

        public static IVirtualFileSystem Current
        {
            get
            {
                // Null until SetCurrent runs; the latest value set wins.
                return _Current;
            }
        }
    }
}
