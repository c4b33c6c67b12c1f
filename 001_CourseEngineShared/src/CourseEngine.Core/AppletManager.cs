using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CourseEngine.Core.Models;

namespace CourseEngine.Core
{
    public class AppletManager
    {
        private List<AppletItem> _applets = new List<AppletItem>();

        private static AppletManager _current = null;
        public static AppletManager Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _current = _current ?? new AppletManager();
            }
        }

        public List<AppletItem> Applets { [MethodImpl(MethodImplOptions.NoInlining)] get => _applets;}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected AppletManager()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
#if __ANDROID__ || __IOS__ || BACKEND
            if (!AppGlobal.IsExternal)
                InitInternal();
#else
            InitInternal();
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitInternal()
        {
            _applets.Add(new AppletItem() { Title = "iRPG", Description = "Interactive Ranger Practice Guide", ImgSrc = "resource://irpg.png", NavTo = "resource.irpg" });
            _applets.Add(new AppletItem() { Title = "iLearn", Description = "iLearn Food Safety", ImgSrc = "resource://learnfs.png", NavTo = "resource.learnfs" });
        }
    }
}
