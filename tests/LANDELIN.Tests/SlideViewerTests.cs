/*
 * Drives the slide and reference viewers with scripted StandIn.Run commands, then checks either
 * the screen text each command returns or the course model in LearnModel.Current. Each test owns a
 * TestHome, which gives it a private data folder, and launches the app; many then call
 * OpenFirstUnit to reach the first unit's first slide. Saved state is checked after home.Restart,
 * which stops and restarts the model, so the values read come from what the model stored rather
 * than from objects still held by the viewer. The thumbnail test installs PostedWork as the
 * synchronization context so that work the viewer posts runs on the test thread before the
 * assertion.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CourseEngine.Core;
using CourseEngine.Core.Interfaces;
using Foundation;
using LANDELIN.iOS;
using LANDELIN.iOS.Controls;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class SlideViewerTests
    {
        /// <summary>
        /// Launches the app, opens the study list, then picks the first lesson and its first unit;
        /// the returned text is the screen after the last row tap, which the first test expects to
        /// show slide L1U1S1.
        /// </summary>
        static string OpenFirstUnit(TestHome home)
        {
            home.Launch();
            StandIn.Run("tap btnStudy");
            StandIn.Run("row 0");
            return StandIn.Run("row 0");
        }

        [Fact]
        public void PagingThroughAUnitsSlidesMarksThemSeenAndRaisesItsProgress()
        {
            // Disposing the TestHome at the end of the test restores HOME and deletes the
            // temporary data folder.
            using var home = new TestHome();
            var first = OpenFirstUnit(home);
            Assert.Contains("lblSlide: L1U1S1", first);
            Assert.Contains("Why wash hands", first);

            // Two Next taps move from S1 through S2 to S3, so every slide of the unit has been
            // shown before Close; only the second tap's screen is checked.
            StandIn.Run("tap btnNext");
            Assert.Contains("lblSlide: L1U1S3", StandIn.Run("tap btnNext"));
            var units = StandIn.Run("tap btnClose");

            Assert.Contains("== LessonUnitsVC", units);
            // The unit row reads 100% after all its slides were seen, while the lesson row one
            // level back reads 60%, lower than the unit's.
            Assert.Contains("100% | 1. Handwashing", units);
            Assert.Contains("60% | Safe Food Handling", StandIn.Run("back"));
        }

        [Fact]
        public void AFavouriteAndANoteSetInTheViewerSurviveARestart()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);
            // After one Next the viewer is on the second slide, L1U1S2, which is the slide the
            // restart check looks up.
            StandIn.Run("tap btnNext");
            StandIn.Run("tap btnFavorite");
            StandIn.Run("tap btnNotes");
            StandIn.Run("text txvNotes Scrub for twenty seconds");
            StandIn.Run("tap btnSaveNotes");

            // Restart reloads the model, so the bookmark and note pass only if they were saved,
            // not just held by the open viewer.
            var slide = home.Restart().Units.First(u => u.Id == "L1U1").Slides.First(s => s.Id == "L1U1S2");

            Assert.True(slide.Bookmarked);
            Assert.Equal("Scrub for twenty seconds", slide.Note);
        }

        [Fact]
        public void TheFavouriteButtonClearsTheBookmarkAgainAndDeleteClearsTheNote()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);
            // Sets a bookmark and a note on the first slide first, so the later taps have
            // something to clear.
            StandIn.Run("tap btnFavorite");
            StandIn.Run("tap btnNotes");
            StandIn.Run("text txvNotes temporary");
            StandIn.Run("tap btnSaveNotes");

            // A second tap on the favourite button turns the bookmark off, so the button no longer
            // shows as selected.
            Assert.DoesNotContain("(selected)", StandIn.Run("tap btnFavorite"));
            Assert.Contains("txvNotes: \"\"", StandIn.Run("tap btnDeleteNotes"));
            // Read from the live model without a restart, so the viewer must have changed the
            // slide's own state.
            var slide = LearnModel.Current.Units.First(u => u.Id == "L1U1").Slides[0];
            Assert.False(slide.Bookmarked);
            Assert.True(string.IsNullOrEmpty(slide.Note));
        }

        [Fact]
        public void TheLinksListOpensTheLinkedSlide()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);
            StandIn.Run("tap btnNext");

            // From the second slide, btnGoTo lists the linked slides, and the first one listed is
            // L1U1S1.
            Assert.Contains("[0.0] L1U1S1", StandIn.Run("tap btnGoTo"));
            Assert.Contains("lblSlide: L1U1S1", StandIn.Run("row 0"));
        }

        [Fact]
        public void ASayLinkSpeaksItsText()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);

            // A say: link sends the text after the colon to speech, which the screen shows as a
            // SPEAK line.
            Assert.Contains("SPEAK: hello there", StandIn.Run("js fromScript say:hello there"));
        }

        [Fact]
        public void TheReferenceButtonShowsTheSlidesReference()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);

            // btnRef opens a ReferenceVC for the current slide, and Close must return to the slide
            // viewer, StudySlideVC.
            var screen = StandIn.Run("tap btnRef");

            Assert.Contains("== ReferenceVC", screen);
            Assert.Contains("Reference for handwashing", screen);
            Assert.Contains("== StudySlideVC", StandIn.Run("tap btnClose"));
        }

        [Fact]
        public void AReferencesNoteAndFavouriteAreKeptOnItsStatus()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);
            StandIn.Run("tap btnRef");
            StandIn.Run("tap btnFavorite");
            StandIn.Run("tap btnNotes");
            StandIn.Run("text txvNotes see chapter two");
            StandIn.Run("tap btnSaveNotes");

            // After Restart the bookmark and note are read from the reference in the first
            // lesson's ChildReferences, so they must have been stored on the reference's own
            // record.
            var reference = home.Restart().ActiveResource.Blocks[0].ChildReferences.First(r => r.Id == "L1U1R1");

            Assert.True(reference.Bookmarked);
            Assert.Equal("see chapter two", reference.Note);
        }

        [Fact]
        public void TheReferenceModePagesThroughTheLessonsReferencesAndMarksThemSeen()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");
            // Segment 2 switches the study list to reference mode; row 0 then opens the first
            // lesson's references, paged as "1 of 2".
            StandIn.Run("segment segment 2");

            Assert.Contains("lblSlide: 1 of 2", StandIn.Run("row 0"));
            Assert.Contains("Reference for temperature control", StandIn.Run("tap btnNext"));
            Assert.Contains("== StudyVC", StandIn.Run("tap btnClose"));
            // Both references were shown, the first on open and the second after Next, so the
            // lesson's ReferenceSlidesPct reaches 100.
            Assert.Equal(100, LearnModel.Current.ActiveResource.Blocks.First(l => l.Id == "L1").ReferenceSlidesPct);
        }

        [Fact]
        public void TheReferenceModesFavouriteBookmarksTheReference()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");
            StandIn.Run("segment segment 2");
            StandIn.Run("row 0");

            // Once favourited, the button title changes to Remove Favorite, and the restart checks
            // that the bookmark on the first reference was saved.
            Assert.Contains("btnFavorite: Remove Favorite", StandIn.Run("tap btnFavorite"));
            Assert.True(home.Restart().ActiveResource.Blocks[0].ChildReferences.First().Bookmarked);
        }

        [Fact]
        public void TheNewsButtonShowsTheAnnouncementsPage()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");

            // btnNews opens GenAnnouncementVC with its web view showing Announcements; Close
            // returns to StudyVC.
            var screen = StandIn.Run("tap btnNews");

            Assert.Contains("== GenAnnouncementVC", screen);
            Assert.Contains("webView: Announcements", screen);
            Assert.Contains("== StudyVC", StandIn.Run("tap btnClose"));
        }

        [Fact]
        public void ALinkAmongTheFavouritesOpensTheLinkedFavouriteAndIgnoresOneThatIsNotListed()
        {
            using var home = new TestHome();
            home.Launch();
            // Bookmarks three slides through the model before the favourites list opens, so the
            // favourites viewer has a known set of slides to move between.
            foreach (var id in new[] { "L1U1S2", "L1U2S1", "L1U2S2" })
                LearnModel.Current.BookmarkSlide(LearnModel.Current.Units.SelectMany(u => u.Slides).First(s => s.Id == id));
            StandIn.Run("tap btnStudy");
            StandIn.Run("tap btnFavorites");
            // Row 2 opens the favourites viewer on a slide whose first link is L1U2S1, which is
            // also bookmarked, so choosing that link moves the viewer to it.
            StandIn.Run("row 2");
            StandIn.Run("tap btnGoTo");

            Assert.Contains("lblSlide: L1U2S1", StandIn.Run("row 0"));
            // btnGotoStart returns to the first favourite, L1U1S2, whose first link L1U1S1 is not
            // bookmarked; choosing it must leave the viewer on L1U1S2 and show no error.
            StandIn.Run("tap btnGotoStart");
            StandIn.Run("tap btnGoTo");
            var screen = StandIn.Run("row 0");
            Assert.DoesNotContain("ERROR", screen);
            Assert.Contains("lblSlide: L1U1S2", screen);
        }

        [Fact]
        public void TheAnnouncementsPageKeepsThePhoneLayoutAndLeavesNoObserverWhenClosed()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnStudy");
            // The count is taken on the study screen before the announcements page opens, so any
            // observer the page adds must be gone again after Close.
            var observers = Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");
            StandIn.Run("tap btnNews");

            // The page's single WKWebView must span the full width of the main screen.
            Assert.Equal(UIScreen.MainScreen.Bounds.Width, StandIn.Visible.View.Subviews.OfType<WebKit.WKWebView>().Single().Frame.Width);
            StandIn.Run("tap btnClose");
            Assert.Equal(observers, Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));
        }

        [Fact]
        public void ClosingTheReferenceLeavesNoObserverBehind()
        {
            using var home = new TestHome();
            OpenFirstUnit(home);
            // Counted before btnRef, so only registrations made by the reference screen can change
            // the count after Close.
            var observers = Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("HandleAppWillEnterForeground");
            StandIn.Run("tap btnRef");

            StandIn.Run("tap btnClose");
            Assert.Equal(observers, Foundation.NSNotificationCenter.DefaultCenter.ObserverCount("HandleAppWillEnterForeground"));
        }

        [Fact]
        public void ClosingTheReferenceViewerLeavesNoForegroundObserverBehind()
        {
            using var home = new TestHome();
            home.Launch();
            var count = NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");

            // Pushes a ReferenceSlideVC directly, given the first lesson's references and a Caller
            // whose Refresh does nothing, without going through the study list.
            StandIn.Visible.NavigationController.PushViewController(new ReferenceSlideVC(LearnModel.Current.ActiveResource.Blocks[0].ChildReferences.ToList(), new Caller()), false);
            Assert.Contains("lblSlide: 1 of 2", StandIn.Screen());
            StandIn.Run("tap btnClose");

            Assert.Equal(count, NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));
        }

        [Fact]
        public void TheReferenceViewersThumbnailsAreBuiltOnceWhenTheLayoutComesAgainDuringTheBuild()
        {
            using var home = new TestHome();
            home.Launch();
            var reference = LearnModel.Current.ActiveResource.Blocks[0].ChildReferences.First();
            // Gives the reference an image file that exists in the resource's content folder; a
            // single byte is enough for the file to exist.
            reference.ImageUrl = "thumb.png";
            File.WriteAllBytes(Path.Combine(Controller.ContentPath, LearnModel.Current.ActiveResource.Id, "thumb.png"), new byte[1]);
            // Ten copies of the same reference give the viewer ten thumbnails to build.
            var viewer = new ReferenceSlideVC(Enumerable.Repeat(reference, 10).ToList(), new Caller());
            var previous = SynchronizationContext.Current;
            var loop = new PostedWork();
            // With PostedWork installed, continuations the viewer posts are queued and run only
            // inside loop.Run.
            SynchronizationContext.SetSynchronizationContext(loop);
            try
            {
                StandIn.Visible.NavigationController.PushViewController(viewer, false);
                // A second layout pass arrives while the first thumbnail build is still pending,
                // which is the case under test.
                viewer.ViewDidLayoutSubviews();
                loop.Run();
            }
            finally
            {
                // Restoring the previous context in finally keeps PostedWork from carrying over
                // into later tests even when an assertion or push throws.
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // Ten buttons means each reference got exactly one thumbnail; building again for the
            // extra layout pass would add more.
            Assert.Equal(10, TestHome.Tree(viewer.View).OfType<FilledButton>().Count());
        }

        /// <summary>
        /// Fills the IRefresh argument the viewer constructor takes; its Refresh does nothing.
        /// </summary>
        sealed class Caller : IRefresh
        {
            public void Refresh() { }
        }

        /// <summary>Runs posted continuations one at a time on the test's thread, as the main thread does.</summary>
        sealed class PostedWork : SynchronizationContext
        {
            /// <summary>
            /// Holds posted work in order; BlockingCollection lets Run wait with a timeout for the
            /// next item.
            /// </summary>
            readonly BlockingCollection<(SendOrPostCallback work, object state)> _posted = new BlockingCollection<(SendOrPostCallback, object)>();

            /// <summary>
            /// Post only enqueues the callback, so nothing runs until Run takes it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _posted.Add((d, state));

            /// <summary>Waits for the first continuation, then runs the ones that follow it closely.</summary>
            public void Run()
            {
                // The first item may take up to 5 seconds to arrive; after each item the wait
                // drops to 200 ms, so the loop ends once 200 ms pass with nothing new posted, and
                // work posted by running items is picked up in the same loop.
                for (var wait = TimeSpan.FromSeconds(5); _posted.TryTake(out var posted, wait); wait = TimeSpan.FromMilliseconds(200))
                    posted.work(posted.state);
            }
        }
    }
}
