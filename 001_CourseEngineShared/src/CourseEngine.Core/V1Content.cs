/*
 * Reads the V1 tables for one content item from an applet's content folder and marks which of its
 * slides are bookmarked. SaveBookmarks writes those marks back as a list of slide ids in the
 * profile store. Load filters each table by content id and orders it by sequence number, so
 * results follow the authored order.
 */
using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using System.Collections.Generic;
using System.Linq;

namespace CourseEngine.Core
{
    /// <summary>
    /// The V1 content of an applet (resources.json, lessons.json, units.json, slides.json in its content folder)
    /// and its slide bookmarks (bookmarks.json in its profile folder), shared by ResourceModel and IrpgModel.
    /// </summary>
    internal static class V1Content
    {
        public static List<Content> LoadResources(IVirtualFileSystem vfs, AppletItem applet)
        {
            return vfs.GetObject<List<Content>>(vfs.GetDatabaseConnection(), FolderType.Courses, "resources.json", applet.ContentFolder) ?? new List<Content>();
        }

        public static (List<Lesson> Lessons, Dictionary<string, List<Unit>> Units, List<Slide> Slides) Load(IVirtualFileSystem vfs, AppletItem applet, Content content)
        {
            var db = vfs.GetDatabaseConnection();
            var folder = applet.ContentFolder;
            // Any table file that is missing reads as an empty list, so none of Load's collections
            // is null.
            List<T> Read<T>(string name) => vfs.GetObject<List<T>>(db, FolderType.Courses, name, folder) ?? new List<T>();
            var lessons = Read<Lesson>("lessons.json").Where(l => l.ContentID == content.ID).OrderBy(l => l.SequenceNumber).ToList();
            var units = Read<Unit>("units.json").Where(u => u.ContentID == content.ID).OrderBy(u => u.SequenceNumber).ToList();
            var bookmarks = vfs.GetObject<List<string>>(db, FolderType.Profiles, "bookmarks.json", folder) ?? new List<string>();
            var slides = Read<Slide>("slides.json").Where(s => s.ContentID == content.ID).OrderBy(s => s.SequenceNumber).ToList();
            foreach (var slide in slides)
                slide.Bookmarked = bookmarks.Contains(slide.ID) ? "true" : null;
            // Each lesson id maps to its units in sequence order, and a lesson with no units gets
            // an empty list. A duplicate lesson id makes ToDictionary throw.
            return (lessons, lessons.ToDictionary(l => l.ID, l => units.Where(u => u.LessonID == l.ID).ToList()), slides);
        }

        public static void SaveBookmarks(IVirtualFileSystem vfs, AppletItem applet, List<Slide> slides)
        {
            var ids = slides.Where(s => s.Bookmarked != null).Select(s => s.ID).ToList();
            vfs.SaveObject(vfs.GetDatabaseConnection(), FolderType.Profiles, "bookmarks.json", applet.ContentFolder, ids);
        }
    }
}
