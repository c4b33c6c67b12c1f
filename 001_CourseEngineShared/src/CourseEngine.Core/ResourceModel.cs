using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System.Collections.Generic;
using System.Linq;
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
        List<Slide> _slides = new List<Slide>();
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
        public List<Slide> Slides => _slides;
        public void StartModel(AppletItem applet)
        {
            _fileHelper = VirtualFileSystem.Current;

            _resources = new List<Content>();
            _lessons = new List<Lesson>();
            _units = new Dictionary<string, List<Unit>>();
            _applet = applet;

            var db = _fileHelper.GetDatabaseConnection();
            _resources = _fileHelper.GetObject<List<Content>>(db, FolderType.Courses, "resources.json", applet.ContentFolder) ?? new List<Content>();
            if (_resources.Count > 0)
                LoadContent(_resources[0]);
        }

        public void StopModel()
        {
            _current = null;
            _fileHelper = null;
        }

        public void LoadContent(Content content)
        {
            var db = _fileHelper.GetDatabaseConnection();
            var folder = _applet.ContentFolder;
            _activeContent = content;
            _lessons = (_fileHelper.GetObject<List<Lesson>>(db, FolderType.Courses, "lessons.json", folder) ?? new List<Lesson>())
                .Where(l => l.ContentID == content.ID).OrderBy(l => l.SequenceNumber).ToList();
            var units = (_fileHelper.GetObject<List<Unit>>(db, FolderType.Courses, "units.json", folder) ?? new List<Unit>())
                .Where(u => u.ContentID == content.ID).OrderBy(u => u.SequenceNumber).ToList();
            _units = _lessons.ToDictionary(l => l.ID, l => units.Where(u => u.LessonID == l.ID).ToList());
            var bookmarks = _fileHelper.GetObject<List<string>>(db, FolderType.Profiles, "bookmarks.json", folder) ?? new List<string>();
            _slides = (_fileHelper.GetObject<List<Slide>>(db, FolderType.Courses, "slides.json", folder) ?? new List<Slide>())
                .Where(s => s.ContentID == content.ID).OrderBy(s => s.SequenceNumber).ToList();
            foreach (var slide in _slides)
                slide.Bookmarked = bookmarks.Contains(slide.ID) ? "true" : null;
        }
        public void BookmarkSlide(Slide slide)
        {
            slide.Bookmarked = "true";
            SaveBookmarks();
        }

        public void ClearSlideBookmark(Slide slide)
        {
            slide.Bookmarked = null;
            SaveBookmarks();
        }

        public void ClearAllBookmarks()
        {
            foreach (var slide in _slides)
                slide.Bookmarked = null;
            SaveBookmarks();
        }

        // The bookmarked slides' IDs, kept in the applet's profile folder
        void SaveBookmarks()
        {
            var ids = _slides.Where(s => s.Bookmarked != null).Select(s => s.ID).ToList();
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, "bookmarks.json", _applet.ContentFolder, ids);
        }
    }
}
