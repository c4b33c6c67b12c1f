using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using Newtonsoft.Json;

namespace CourseEngine.Core
{
    public class IrpgModel
    {
        private static IrpgModel _current = null;
        private Content _activeContent = null;
        private List<Lesson> _lessons;
        private Dictionary<string, List<Unit>> _units;
        private IVirtualFileSystem _fileHelper;
        private AppletItem _applet = null;
        private static object locker = new object();
        public static IrpgModel Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _current = _current ?? new IrpgModel();
            }
        }
        public Content ActiveResource { [MethodImpl(MethodImplOptions.NoInlining)] get => _activeContent; }
        public List<Lesson> Lessons { [MethodImpl(MethodImplOptions.NoInlining)] get => _lessons; }
        public Dictionary<string, List<Unit>> Units { [MethodImpl(MethodImplOptions.NoInlining)] get => _units; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IrpgModel()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartModel(AppletItem applet)
        {
            _fileHelper = VirtualFileSystem.Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopModel()
        {
            if (_fileHelper != null)
            {
                _fileHelper.Dispose();
                _fileHelper = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadContent(Content content)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BookmarkSlide(Slide slide)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearSlideBookmark(Slide slide)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAllBookmarks()
        {

        }

    }
}
