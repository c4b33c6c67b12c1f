/*
 * Launches the app in a fresh TestHome and checks what the home screen and settings folder hold
 * afterwards. It covers the root screen, version label, active course and session tracking file,
 * the unread-news badge and news order, the hex push token, badge refresh on a remote
 * notification, and the menu toggle. Files written under home.Path before Launch are what the app
 * reads on start.
 */
using System.IO;
using CourseEngine.Core;
using LANDELIN.iOS;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class AppStartTests
    {
        /// <summary>
        /// Only Id 1 has IsRead true, so two notifications are unread, giving the badge of 2. The
        /// tests expect the app to hold them reversed, as 3, 2, 1.
        /// </summary>
        const string News = "[{\"Id\":\"1\",\"Title\":\"Welcome\",\"CreateDate\":\"2026-01-02\",\"IsRead\":true},{\"Id\":\"2\",\"Title\":\"New lesson\",\"CreateDate\":\"2026-02-03\"},{\"Id\":\"3\",\"Title\":\"Quiz tips\",\"CreateDate\":\"2026-03-04\"}]";

        [Fact]
        public void TheAppStartsToItsHomeScreenWithTheCourseLoaded()
        {
            using var home = new TestHome();

            var screen = home.Launch();

            // Launch may return other output before the first screen, so the text is cut at the
            // first "== " heading to check that this screen is RootVC.
            Assert.StartsWith("== RootVC", screen.Substring(screen.IndexOf("== ")));
            Assert.Contains("lblVersion: Version 2.4", screen);
            Assert.Equal("Food Safety Basics", LearnModel.Current.ActiveResource.Name);
            Assert.True(File.Exists(Path.Combine(Controller.SettingsPath, "_v2", "session_tracking.json")));
        }

        [Fact]
        public void TheNewsBadgeCountsTheUnreadNotifications()
        {
            using var home = new TestHome();
            // The notifications file goes into Documents/Settings under the test home before
            // Launch, because the app reads it while starting.
            Directory.CreateDirectory(Path.Combine(home.Path, "Documents", "Settings"));
            File.WriteAllText(Path.Combine(home.Path, "Documents", "Settings", "notifications.json"), News);

            var screen = home.Launch();

            Assert.Contains("lblBadge: 2", screen);
            Assert.Equal(new[] { "3", "2", "1" }, RootVC.Instance.News.ConvertAll(n => n.Id));
        }

        [Fact]
        public void TheNewsAreKeptForTheNextStart()
        {
            using var home = new TestHome();
            Directory.CreateDirectory(Path.Combine(home.Path, "Documents", "Settings"));
            File.WriteAllText(Path.Combine(home.Path, "Documents", "Settings", "notifications.json"), News);
            home.Launch();

            // The second Launch must still show the badge and order from the first one, so the
            // news outlive a restart.
            Assert.Contains("lblBadge: 2", home.Launch());
            Assert.Equal(new[] { "3", "2", "1" }, RootVC.Instance.News.ConvertAll(n => n.Id));
        }

        [Fact]
        public void TheDeviceTokenIsKeptAsItsBytesInHex()
        {
            using var home = new TestHome();
            home.Launch();

            // Five bytes go in, and the token is each byte as two lowercase hex digits in order,
            // 0x0a giving "0a", ten characters in all.
            AppDelegate.Instance.RegisteredForRemoteNotifications(UIApplication.SharedApplication, Foundation.NSData.FromArray(new byte[] { 0x0a, 0x1b, 0x2c, 0x3d, 0x4e }));

            Assert.Equal("0a1b2c3d4e", CourseEngine.Implementations.Applications.Impl.PushToken);
        }

        [Fact]
        public void ARemoteNotificationMakesTheHomeScreenReadTheNewsAgain()
        {
            using var home = new TestHome();
            home.Launch();
            // With no notifications file at launch there is no badge label; the file is written
            // afterwards into the app's own settings path.
            Assert.DoesNotContain("lblBadge", StandIn.Screen());
            File.WriteAllText(Path.Combine(Controller.SettingsPath, "notifications.json"), News);

            // The push command alone must make the home screen read the file again and show the
            // badge.
            Assert.Contains("lblBadge: 2", StandIn.Run("push bell-4"));
        }

        [Fact]
        public void AnAppletControllerWithoutScreensOfItsOwnIsShownWithoutAnError()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap iLearn");
            StandIn.Run("tap btnHome");

            // This passes as long as ShowApplet("menu") does not throw after iLearn was visited
            // and left.
            RootVC.Instance.ShowApplet("menu");
        }

        [Fact]
        public void TheMenuButtonOpensAndClosesTheMenu()
        {
            using var home = new TestHome();
            home.Launch();

            // btnPopup toggles: the first tap shows the btnBgView backdrop, and the second removes
            // it.
            Assert.Contains("btnBgView", StandIn.Run("tap btnPopup"));
            Assert.DoesNotContain("btnBgView", StandIn.Run("tap btnPopup"));
        }
    }
}
