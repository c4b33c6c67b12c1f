/*
 * Holds one applet's older-format content as a lazily created singleton. StartModel reads its
 * resources through V1Content and, when there are any, makes the first one active, which fills the
 * lessons, the units keyed by string and the slides. Bookmarks live on the slides themselves, and
 * each bookmark change writes the whole slide list back through V1Content.SaveBookmarks. StopModel
 * drops the singleton so the next Current call starts empty.
 */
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
                        if (_current == null)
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

            _resources = V1Content.LoadResources(_fileHelper, applet);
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
            // The three collections come back together from V1Content.Load and replace the old
            // ones, so lists taken from Lessons, Units or Slides before the switch still hold the
            // previous content.
            _activeContent = content;
            (_lessons, _units, _slides) = V1Content.Load(_fileHelper, _applet, content);
        }
        public void BookmarkSlide(Slide slide)
        {
            // Bookmarked is a string: "true" when set and null when cleared.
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
            V1Content.SaveBookmarks(_fileHelper, _applet, _slides);
        }
    }
}
