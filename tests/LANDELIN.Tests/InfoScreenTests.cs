/*
 * These tests check the info screens: the FAQ list and its answer popup, and the news list read
 * from notifications.json in the test home's Documents/Settings folder. They also cover the
 * first-start flow, which shows a disclaimer and then five read-me slides.
 */
using System.IO;
using LANDELIN.iOS;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class InfoScreenTests
    {
        /// <summary>
        /// The three news items differ in their Url: the first names a local page, the second has
        /// none, and the third is a web address.
        /// </summary>
        const string News = "[{\"Id\":\"1\",\"Title\":\"Welcome\",\"Url\":\"disclaimer.html\",\"CreateDate\":\"2026-01-02\"},{\"Id\":\"2\",\"Title\":\"New lesson\",\"CreateDate\":\"2026-02-03\"},{\"Id\":\"3\",\"Title\":\"Exams\",\"Url\":\"https://example.org/exams\",\"CreateDate\":\"2026-03-04\"}]";

        [Fact]
        public void TheFaqListShowsTheCourseFaqsAndARowShowsItsAnswer()
        {
            using var home = new TestHome();
            home.Launch();

            var list = StandIn.Run("tap btnFaq");
            // The bracketed index on each row matches the number passed to the "row" command, and
            // the answer view must stay hidden until a row is opened.
            Assert.Contains("[0.1] Can I keep notes on a slide?", list);
            Assert.DoesNotContain("txvAnswer", list);

            var popup = StandIn.Run("row 1");
            Assert.Contains("lblQuestion: Can I keep notes on a slide?", popup);
            Assert.Contains("Your notes are listed under Notes.", popup);

            Assert.DoesNotContain("txvAnswer", StandIn.Run("tap btnDismiss"));
        }

        [Fact]
        public void TheNewsListShowsTheItemsOfNotificationsJsonOldestFirstAndOpensAPageOrAWebAddress()
        {
            using var home = new TestHome();
            Directory.CreateDirectory(Path.Combine(home.Path, "Documents", "Settings"));
            // The file is written before Launch so the news list finds it when opened.
            File.WriteAllText(Path.Combine(home.Path, "Documents", "Settings", "notifications.json"), News);
            home.Launch();

            var list = StandIn.Run("tap btnNews");
            Assert.Contains("[0.0] Welcome", list);
            Assert.Contains("[0.1] New lesson", list);

            var page = StandIn.Run("row 0");
            Assert.Contains("lblTitle: Welcome", page);
            Assert.Contains("webView: Disclaimer", page);
            StandIn.Run("tap btnBack");
            Assert.IsType<NewsVC>(StandIn.Visible);
            // A web address is handed off ("OPEN:") while the list stays visible, whereas the
            // local page pushed its own screen.
            Assert.Contains("OPEN: https://example.org/exams", StandIn.Run("row 2"));
            Assert.IsType<NewsVC>(StandIn.Visible);
        }

        [Fact]
        public void TheFirstStartShowsTheDisclaimerThenTheReadMeAndALaterStartNeither()
        {
            using var home = new TestHome();
            // Reset before Launch makes this run behave as a first start.
            StandIn.Reset();

            Assert.Contains("Tap Accept to continue.", StandIn.Launch(typeof(AppDelegate)));
            Assert.Contains("lblSlide: 1 of 5", StandIn.Run("tap btnAccept"));
            // The read-me has five slides, stepped through with btnNext until its title turns to
            // Close.
            for (int i = 2; i <= 5; i++)
                Assert.Contains($"lblSlide: {i} of 5", StandIn.Run("tap btnNext"));
            Assert.Contains("btnNext: Close", StandIn.Screen());
            StandIn.Run("tap btnNext");
            Assert.IsType<RootVC>(StandIn.Visible);

            // A second launch in the same TestHome is expected to skip both screens and show
            // RootVC at once.
            StandIn.Reset();
            StandIn.Launch(typeof(AppDelegate));
            Assert.IsType<RootVC>(StandIn.Visible);
        }
    }
}
