/*
 * These tests check the study screen's slide lists: search, favourites and notes. Each list prints
 * rows as "[0.n]" and opens a row in the slide viewer. Changes made in the viewer, such as a
 * bookmark or a saved note, must appear in the matching list once the viewer closes. The last test
 * sets a SlideCellView's Slide and Reference directly to check its unit label.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CourseEngine.Core;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class SlideSearchTests
    {
        static void OpenStudy(TestHome home)
        {
            // Launches the app and opens the study screen, which the tests below start from.
            home.Launch();
            StandIn.Run("tap btnStudy");
        }

        [Fact]
        public void ASearchListsTheSlidesHoldingEveryWordAndARowOpensThem()
        {
            using var home = new TestHome();
            OpenStudy(home);
            StandIn.Run("tap btnSearch");

            var screen = StandIn.Run("text barSearch WASH hands");

            // The expected count comes straight from the model: slides whose lowercased text
            // contains both words, so the search must ignore case and require every word.
            var expected = LearnModel.Current.ActiveResource.Blocks.SelectMany(l => l.ChildSlides)
                .Count(s => s.Text.ToLower().Contains("wash") && s.Text.ToLower().Contains("hands"));
            // Each result row starts with "[0.n]", so the number of such markers is the number of
            // rows.
            Assert.Equal(expected, Regex.Matches(screen, @"\[0\.\d+\]").Count);
            // A row reads lesson name, numbered slide title, then unit name, separated by " | ".
            Assert.Contains("[0.0] Safe Food Handling | 1. Why wash hands | Handwashing", screen);
            // The slide titled "When to wash" is expected not to be listed for this search.
            Assert.DoesNotContain("When to wash", screen);
            var viewer = StandIn.Run("row 1");
            Assert.Contains("lblSlide: L1U1S2", viewer);
            Assert.Contains("How to wash", viewer);
        }

        [Fact]
        public void ASlideBookmarkedInTheViewerIsAFavouriteUntilCleared()
        {
            using var home = new TestHome();
            OpenStudy(home);
            StandIn.Run("row 0");
            // The two "row 0" steps open the first entry of two nested lists. btnNext then moves
            // to the slide later shown as L1U1S2, which is bookmarked.
            StandIn.Run("row 0");
            StandIn.Run("tap btnNext");
            StandIn.Run("tap btnFavorite");
            StandIn.Run("tap btnClose");
            StandIn.Run("back");

            Assert.Contains("[0.0] Safe Food Handling | 2. How to wash", StandIn.Run("tap btnFavorites"));
            Assert.Contains("lblSlide: L1U1S2", StandIn.Run("row 0"));
            StandIn.Run("tap btnFavorite");
            // Clearing the bookmark in the viewer must empty the favourites list once the viewer
            // closes.
            Assert.DoesNotContain("[0.0]", StandIn.Run("tap btnClose"));
        }

        [Fact]
        public void ASlideWithANoteIsListedWithItsNote()
        {
            using var home = new TestHome();
            OpenStudy(home);
            StandIn.Run("row 1");
            StandIn.Run("row 0");
            StandIn.Run("tap btnNotes");
            StandIn.Run("text txvNotes Use food-safe sanitizer");
            StandIn.Run("tap btnSaveNotes");
            StandIn.Run("tap btnClose");
            StandIn.Run("back");

            var notes = StandIn.Run("tap btnNotes");

            Assert.Contains("== SlideNotesVC", notes);
            // The slide's note follows " | " on its row, and only that one slide is listed.
            Assert.Matches(@"\[0\.0\] .* \| Use food-safe sanitizer", notes);
            Assert.DoesNotContain("[0.1]", notes);
            Assert.Contains("== StudySlideVC", StandIn.Run("row 0"));
        }

        [Fact]
        public void TheNotesAndFlaggedSlidesListsLeaveNoObserverBehindWhenClosed()
        {
            using var home = new TestHome();
            OpenStudy(home);
            // The two lists are checked against different notification names, and each count must
            // be the same after opening and closing its list.
            var notesObservers = Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("HandleAppWillEnterForeground");
            var flaggedObservers = Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");

            StandIn.Run("tap btnNotes");
            StandIn.Run("tap btnBack");
            StandIn.Run("tap btnFavorites");
            StandIn.Run("tap btnBack");
            Assert.Equal(notesObservers, Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("HandleAppWillEnterForeground"));
            Assert.Equal(flaggedObservers, Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));
        }

        [Fact]
        public void ASlideRowClearsTheUnitOfAnUntitledSlideAndTakesNoSlideOrReference()
        {
            using var home = new TestHome();
            home.StartCourse();
            var cell = (LANDELIN.iOS.SlideCellView)LANDELIN.iOS.SlideCellView.Nib.Instantiate(null, null)[0];
            // The second UILabel among the cell's content subviews is the unit label.
            var unit = cell.ContentView.Subviews.OfType<UILabel>().ToArray()[1];

            cell.Slide = LearnModel.Current.Units[0].Slides[0];
            Assert.Equal("Handwashing", unit.Text);
            cell.Slide = new CourseEngine.Core.Models.SlideV2 { slideReferenceId = "L1U1S1", displayedText = "Storage" };
            // A slide built from only a reference id and text must clear the label to "" rather
            // than keep the previous "Handwashing".
            Assert.Equal("", unit.Text);
            // Setting Slide and Reference to null must not throw, and the test passes only if both
            // assignments complete.
            cell.Slide = null;
            cell.Reference = null;
        }
    }
}
