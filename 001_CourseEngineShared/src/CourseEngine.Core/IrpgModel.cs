/*
 * Keeps one shared model of loaded content: lessons, units grouped under string keys, and slides,
 * which carry bookmark markers. StartModel must run first. It takes the virtual file system and
 * the applet, resets lessons and units, asks V1Content for the applet's resources and loads the
 * first one if there is any. LoadContent switches to another content and replaces all three
 * collections at once. The bookmark methods change slide markers and write the slide list back
 * through V1Content, and StopModel disposes the file system.
 */
using System.Collections.Generic;
using System.Linq;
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
        private List<Slide> _slides = new List<Slide>();
        private static object locker = new object();
        public static IrpgModel Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created on the first read; every later read returns that same instance.
                return _current = _current ?? new IrpgModel();
            }
        }
        public Content ActiveResource { [MethodImpl(MethodImplOptions.NoInlining)] get => _activeContent; }
        public List<Lesson> Lessons { [MethodImpl(MethodImplOptions.NoInlining)] get => _lessons; }
        public Dictionary<string, List<Unit>> Units { [MethodImpl(MethodImplOptions.NoInlining)] get => _units; }
        public List<Slide> Slides => _slides;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IrpgModel()
        {

        }

        /// <summary>
        /// Sets up the _fileHelper and _applet that LoadContent and the bookmark methods depend on,
        /// so it has to run before them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartModel(AppletItem applet)
        {
            _fileHelper = VirtualFileSystem.Current;
            _applet = applet;
            _lessons = new List<Lesson>();
            _units = new Dictionary<string, List<Unit>>();

            var resources = V1Content.LoadResources(_fileHelper, applet);
            // With zero resources nothing is loaded, so ActiveResource keeps its earlier value,
            // and Lessons and Units stay the empty collections just created.
            if (resources.Count > 0)
                LoadContent(resources[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopModel()
        {
            // The null check and reset mean that a second StopModel call, or one made before
            // StartModel, does nothing.
            if (_fileHelper != null)
            {
                _fileHelper.Dispose();
                _fileHelper = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadContent(Content content)
        {
            // The content is recorded first. The tuple from V1Content.Load then replaces lessons,
            // units and slides together, so all three come from the same content.
            _activeContent = content;
            (_lessons, _units, _slides) = V1Content.Load(_fileHelper, _applet, content);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BookmarkSlide(Slide slide)
        {
            // Bookmarked is a string marker, "true" when set and null when cleared, not a bool.
            slide.Bookmarked = "true";
            SaveBookmarks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearSlideBookmark(Slide slide)
        {
            slide.Bookmarked = null;
            SaveBookmarks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAllBookmarks()
        {
            // Clears the marker on every slide, then saves once for the whole list instead of once
            // per slide.
            foreach (var slide in _slides)
                slide.Bookmarked = null;
            SaveBookmarks();
        }

        // The bookmarked slides' IDs, kept in the applet's profile folder
        private void SaveBookmarks()
        {
            // Passes the whole slide list, not just the slide that changed.
            V1Content.SaveBookmarks(_fileHelper, _applet, _slides);
        }

    }
}
