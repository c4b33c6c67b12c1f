/*
 * Drives the audio area through StandIn commands, such as taps, table rows, segment picks, script
 * messages, alerts and back, and reads the screen text each returns. Segment 0 is the narrated
 * slides, 1 the flashcards and 2 the references. Playing shows the spoken text as SPEAK lines and
 * removes the item from the unit's unseen ids. Other tests cover the flashcard deck's end alert,
 * image zoom, the script reveal, rotate and zoom steps, presentation under AutoAdvance, foreground
 * observer cleanup, the coach popup and the preview popup setting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CourseEngine.Core;
using Foundation;
using LANDELIN.iOS;
using LANDELIN.iOS.Providers;
using UIKit;
using Xunit;

namespace LANDELIN.Tests
{
    public class AudioTests
    {
        [Fact]
        public void PlayingAUnitsFirstSlideSpeaksItAndCountsItHeard()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("row 0");
            // The first row opens lesson 0's unit list, and the second opens unit 0 at its first
            // slide.
            Assert.Contains("lblSlide: 1 of 3", StandIn.Run("row 0"));

            var screen = StandIn.Run("tap btnPlay");

            Assert.Contains("SPEAK: Why wash hands Hands carry germs", screen);
            var unit = LearnModel.Current.Units.First(u => u.Id == "L1U1");
            // Hearing a slide removes its id from the unit's UnseenAudioSlideIds.
            Assert.DoesNotContain("L1U1S1", unit.StudyStatus.UnseenAudioSlideIds);
            Assert.Contains("lblSlide: 2 of 3", StandIn.Run("tap btnNext"));
            // With one of three slides heard, the unit row shows one third as 33%.
            Assert.Contains("[0.0] 33% | 1. Handwashing", StandIn.Run("tap btnClose"));
        }

        [Fact]
        public void TheAudioListsLessonRowOpensThatLessonsUnits()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");

            var screen = StandIn.Run("row 1");

            Assert.Contains("lblTitle: Kitchen Hygiene", screen);
            Assert.Contains("1. Cleaning and Sanitizing", screen);
            Assert.Contains("2. Pest Control", screen);
        }

        [Fact]
        public void ASlidesScriptRevealStepsTheNarratedSlidesThroughToItsEnd()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("row 0");
            StandIn.Run("row 0");

            ((AudioSlideVC)StandIn.Visible).CalledFromScript(new Dictionary<string, string> { { "comprehension", "reveal" }, { "value1", "0" }, { "value2", "2" } });

            // The reveal steps from value1 0 to value2 2 asynchronously, so the test polls up to
            // five seconds for slide 3 of 3 to show.
            Assert.True(SpinWait.SpinUntil(() => StandIn.Screen().Contains("lblSlide: 3 of 3"), 5000));
        }

        [Fact]
        public void ARotateAndAZoomStepFromTheirStartValueToTheirEndValue()
        {
            var shown = new List<double>();
            // showSlide is replaced so that every slide index the provider asks for is recorded,
            // with no screen involved.
            var provider = new SlideJavascriptProvider(new List<string>(), CancellationToken.None) { showSlide = n => shown.Add(n) };

            provider.Rotating(new SlideJavascriptProvider.SlideAction(new Dictionary<string, string> { { "spatial", "rotate" }, { "value1", "0" }, { "value2", "2" } })).Wait();
            provider.Zooming(new SlideJavascriptProvider.SlideAction(new Dictionary<string, string> { { "procedural", "zoom" }, { "value1", "3" }, { "value2", "1" } })).Wait();

            // Rotate steps up 0, 1, 2 and zoom steps down 3, 2, 1, both ends included: value1 is
            // the start and value2 the end.
            Assert.Equal(new double[] { 0, 1, 2, 3, 2, 1 }, shown);
        }

        [Fact]
        public void WithAutoAdvanceOnAUnitsSlidesArePresentedNotPushed()
        {
            using var home = new TestHome();
            home.Launch();
            // AutoAdvance is set before a unit is opened; the non-null PresentingViewController
            // below shows that the slide view was presented.
            AppGlobal.AutoAdvance = true;
            StandIn.Run("tap btnAudio");
            StandIn.Run("row 0");

            StandIn.Run("row 1");

            Assert.IsType<AudioSlideVC>(StandIn.Visible);
            Assert.NotNull(StandIn.Visible.PresentingViewController);
        }

        [Fact]
        public void TheFlashcardModeReadsTheQuestionThenTheAnswerAndCountsTheCard()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 1");
            StandIn.Run("row 0");

            var screen = StandIn.Run("tap btnPlay");

            // Question then answer are spoken on consecutive lines, and carriage returns are
            // stripped so either line ending matches.
            Assert.Contains("SPEAK: How long should you scrub your hands with soap?\nSPEAK: Twenty seconds removes most germs.", screen.Replace("\r", ""));
            Assert.DoesNotContain("L1U1Q1", LearnModel.Current.Units.First(u => u.Id == "L1U1").StudyStatus.UnseenAudioFlashcardIds);
        }

        [Fact]
        public void TheFlashcardDecksEndAsksToTryAgainAndYesStartsItOver()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 1");
            StandIn.Run("row 0");
            // btnGotoEnd jumps to the last card, so the next tap passes the end and raises the
            // completion alert.
            StandIn.Run("tap btnGotoEnd");

            Assert.Contains("ALERT: Flashcard Completed!", StandIn.Run("tap btnNext"));
            var screen = StandIn.Run("alert Yes");

            // Yes restarts the deck at card 1 of 4 with its first question.
            Assert.Contains("lblChapter: 1 of 4", screen);
            Assert.Contains("How long should you scrub your hands", screen);
        }

        [Fact]
        public void AFlashcardsImageZoomsInWebViewVCAndBackReturnsToTheCard()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 1");
            StandIn.Run("row 0");

            // A zoomImage script message carrying an image and the title Zoomed opens WebViewVC
            // with that title.
            var screen = StandIn.Run("js zoomImage - - image pic.png:- - data Zoomed");

            Assert.Contains("== WebViewVC\nlblTitle: Zoomed", screen.Replace("\r", ""));
            // Going back returns to the same card, 1 of 4.
            Assert.Contains("lblChapter: 1 of 4", StandIn.Run("back"));
        }

        [Fact]
        public void AZoomWithoutAnImageSaysSorryAndOKDismissesIt()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 1");
            StandIn.Run("row 0");

            // Without an image, the message raises a Sorry alert instead of opening WebViewVC, and
            // OK must leave no alert.
            Assert.Contains("ALERT: Sorry / Image zoom not available", StandIn.Run("js zoomImage broken"));
            Assert.DoesNotContain("ALERT", StandIn.Run("alert OK"));
        }

        [Fact]
        public void NoAtTheFlashcardDecksEndClosesIt()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 1");
            StandIn.Run("row 0");
            StandIn.Run("tap btnGotoEnd");
            StandIn.Run("tap btnNext");

            // No closes the flashcard view and returns to AudioVC.
            StandIn.Run("alert No");

            Assert.IsType<AudioVC>(StandIn.Visible);
        }

        [Fact]
        public void TheReferenceModeReadsAReferenceAndCountsItHeard()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 2");
            StandIn.Run("row 0");

            var screen = StandIn.Run("tap btnPlay");

            Assert.Contains("SPEAK: Handwashing Reference for handwashing", screen);
            // References record hearing in ReferenceStatus, apart from StudyStatus.
            Assert.DoesNotContain("L1U1R1", LearnModel.Current.Units.First(u => u.Id == "L1U1").ReferenceStatus.UnseenAudioSlideIds);
            Assert.Contains("lblSection: 2", StandIn.Run("tap btnNext"));
        }

        [Fact]
        public void TheGotItCoachPopupShowsOnceAndIsRemembered()
        {
            using var home = new TestHome();
            home.Launch();
            // The coach popup shows on the first visit, and after Got it a new Launch in the same
            // home must not show it again.
            Assert.Contains("btnGotIt: Got it", StandIn.Run("tap btnAudio"));

            Assert.DoesNotContain("btnGotIt", StandIn.Run("tap btnGotIt"));

            home.Launch();
            Assert.DoesNotContain("btnGotIt", StandIn.Run("tap btnAudio"));
        }

        [Fact]
        public void AFlashcardThumbnailOpensItsOwnCardAndNextStepsOneCardAfterAZoom()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 1");
            StandIn.Run("row 0");
            StandIn.Run("js zoomImage - - image pic.png:- - data Zoomed");
            StandIn.Run("back");

            // After a zoom and back, Next must step exactly one card, from 1 to 2.
            Assert.Contains("lblChapter: 2 of 4", StandIn.Run("tap btnNext"));
            // Firing the tap recognizer on the view tagged 0 must open card 1.
            TestHome.Tree(StandIn.Visible.View).SelectMany(v => v.GestureRecognizers).OfType<UITapGestureRecognizer>().First(g => g.View.Tag == 0).Fire();
            Assert.Contains("lblChapter: 1 of 4", StandIn.Screen());
        }

        [Fact]
        public void ClosingTheNarratedSlidesFlashcardsAndReferencesLeavesNoForegroundObserverBehind()
        {
            using var home = new TestHome();
            home.Launch();
            StandIn.Run("tap btnAudio");
            StandIn.Run("row 0");
            // The count is taken on the unit list; opening and closing a slide view must leave it
            // unchanged, so closing removes the foreground observer it added.
            var count = NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");

            StandIn.Run("row 0");
            StandIn.Run("tap btnClose");
            Assert.Equal(count, NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));

            StandIn.Run("back");
            // The count is taken again on the lesson list, and modes 1 and 2 are each opened and
            // closed against it.
            count = NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification");
            foreach (var mode in new[] { "1", "2" })
            {
                StandIn.Run("segment segment " + mode);
                StandIn.Run("row 0");
                StandIn.Run("tap btnClose");
                Assert.Equal(count, NSNotificationCenter.DefaultCenter.ObserverCount("UIApplicationWillEnterForegroundNotification"));
            }
        }

        [Fact]
        public void TheReferenceModeShowsAccentedTextKeepsItsStripInPlaceAndSwipesOnceAfterComingBack()
        {
            using var home = new TestHome();
            home.Launch();
            // The degree sign checks that non-ASCII text reaches the web view intact.
            LearnModel.Current.ActiveResource.Blocks[0].ChildReferences.First().Html = "<p>Cook to 74 °C</p>";
            StandIn.Run("tap btnAudio");
            StandIn.Run("segment segment 2");

            Assert.Contains("webView: Cook to 74 °C", StandIn.Run("row 0"));
            var strip = TestHome.Tree(StandIn.Visible.View).OfType<UIScrollView>().Last();
            var start = strip.ContentOffset;
            // Going to the start must leave the strip's scroll offset where it was.
            StandIn.Run("tap btnGotoStart");
            Assert.Equal(start, strip.ContentOffset);

            StandIn.Visible.NavigationController.PushViewController(new UIViewController(), false);
            StandIn.Run("back");
            // Pushing and popping a plain controller makes the reference screen appear again, and
            // exactly two swipe recognizers must remain, so coming back adds none.
            Assert.Equal(2, TestHome.Tree(StandIn.Visible.View).Sum(v => v.GestureRecognizers.OfType<UISwipeGestureRecognizer>().Count()));
        }

        [Fact]
        public void WithThePreviewPopupATapOpensOnlyTheLastSelectedUnit()
        {
            using var home = new TestHome();
            home.Launch();
            // The setting is global, so finally puts it back to Off for the other tests.
            AppSettings.Instance.FlashcardSelectionMode = "Popup";
            try
            {
                StandIn.Run("tap btnAudio");
                StandIn.Run("segment segment 1");
                StandIn.Run("row 0");
                StandIn.Run("row 1");

                // btnPopup is non-public, so it is read by reflection and pressed directly.
                var popup = (UIButton)typeof(AudioVC).GetProperty("btnPopup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AudioVC.Instance);
                popup.SendActionForControlEvents(UIControlEvent.TouchUpInside);

                // With two units selected, only one flashcard view, for the last selection, may be
                // pushed.
                Assert.Single(StandIn.Visible.NavigationController.ViewControllers.OfType<AudioFlashcardVC>());
            }
            finally
            {
                AppSettings.Instance.FlashcardSelectionMode = "Off";
            }
        }
    }
}
