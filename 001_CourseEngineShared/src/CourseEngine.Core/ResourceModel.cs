using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace CourseEngine.Core
{
    public class ResourceModel
    {
        static ResourceModel _current;
        List<Content> _resources;
        Content _activeContent;
        List<Lesson> _lessons;
        Dictionary<string, List<Unit>> _units;
        IVirtualFileSystem _fileHelper;
        AppletItem _applet;
        static readonly object locker = new object();

        protected ResourceModel()
        {
        }

        // Singleton instance
        public static ResourceModel Current
        {
            get
            {
                if (_current == null)
                {
                    lock (locker)
                        _current = new ResourceModel();
                }
                return _current;
            }
        }
        public Content ActiveResource => _activeContent;
        public List<Content> Resources => _resources;
        public List<Lesson> Lessons => _lessons;
        public Dictionary<string, List<Unit>> Units => _units;
        public void StartModel(AppletItem applet)
        {
            _fileHelper = VirtualFileSystem.Current;

            _resources = new List<Content>();
            _lessons = new List<Lesson>();
            _units = new Dictionary<string, List<Unit>>();
        }

        public void StopModel()
        {
            _current = null;
            _fileHelper = null;
        }

        public void LoadContent(Content content)
        {
        }
        public void BookmarkSlide(Slide slide)
        {
        }

        public void ClearSlideBookmark(Slide slide)
        {
        }

        public void ClearAllBookmarks()
        {
        }
    }
}
