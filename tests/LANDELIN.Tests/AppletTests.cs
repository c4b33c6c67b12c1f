/*
 * Checks the applet layer over the sample course: the home list of applets and the controllers
 * registered for them, the lessons and units loaded for one resource, and slide bookmarks that
 * last until cleared. The model tests call StartCourse instead of Launch. They start each model
 * with an AppletItem whose NavTo names the resource, and stop it at the end.
 */
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class AppletTests
    {
        [Fact]
        public void TheHomeScreenListsBothAppletsAndOpensOneOnItsContent()
        {
            using var home = new TestHome();
            home.Launch();

            Assert.Equal(new[] { "iRPG", "iLearn" }, AppletManager.Current.Applets.Select(a => a.Title));
            // The controllers are matched by App name: one per applet resource, plus menu.
            Assert.Equal(new[] { "menu", "resource.irpg", "resource.learnfs" }, Controller.Controllers.Select(c => c.App));

            var screen = StandIn.Run("tap iLearn");
            Assert.Contains("lblTitle: iLearn Food Safety", screen);
            Assert.Contains("-- Storage", screen);
            Assert.Contains("[1.1] Dry Storage", screen);

            StandIn.Run("tap btnHome");
            // btnHome must bring RootVC back before the second applet is tapped.
            Assert.IsType<LANDELIN.iOS.RootVC>(StandIn.Visible);
            Assert.Contains("[0.1] On the Trail", StandIn.Run("tap iRPG"));
        }

        [Fact]
        public void LoadContentFillsTheLessonsAndUnitsOfThatContent()
        {
            using var home = new TestHome();
            home.StartCourse();
            var model = IrpgModel.Current;
            model.StartModel(new AppletItem { NavTo = "resource.irpg" });

            // Units are keyed by lesson Id; the irpg sample gives two lessons, with two units in
            // irpg1-L1 and one in irpg1-L2.
            model.LoadContent(model.ActiveResource);

            Assert.Equal(new[] { "Patrol Basics", "Visitor Safety" }, model.Lessons.Select(l => l.Name));
            Assert.Equal(new[] { "Planning a Patrol", "On the Trail" }, model.Units["irpg1-L1"].Select(u => u.Name));
            Assert.Single(model.Units["irpg1-L2"]);
            model.StopModel();
        }

        [Fact]
        public void ASlideBookmarkIsSavedAndClearedByClearAllBookmarks()
        {
            using var home = new TestHome();
            home.StartCourse();
            var applet = new AppletItem { NavTo = "resource.learnfs" };
            ResourceModel.Current.StartModel(applet);
            ResourceModel.Current.BookmarkSlide(ResourceModel.Current.Slides[1]);

            // Restarting the model reloads the slides, so a bookmark still set afterwards was
            // saved. Bookmarked is the string "true" on the second slide and null elsewhere.
            ResourceModel.Current.StopModel();
            ResourceModel.Current.StartModel(applet);
            Assert.Equal(new[] { null, "true", null }, ResourceModel.Current.Slides.Select(s => s.Bookmarked));

            // Only a fresh StartModel is checked, so the clearing must be saved too.
            ResourceModel.Current.ClearAllBookmarks();
            ResourceModel.Current.StopModel();
            ResourceModel.Current.StartModel(applet);
            Assert.All(ResourceModel.Current.Slides, s => Assert.Null(s.Bookmarked));
            ResourceModel.Current.StopModel();
        }
    }
}
