/*
 * Shows a list of reference slides one at a time in a web view, with swipe and button navigation,
 * a notes panel, a favorite toggle and, on larger layouts, a strip of up to ten thumbnails. The
 * constructors store the slide list, the starting index, the mode flags and the caller to refresh.
 * ViewDidLoad loads a bundled HTML page, registers the script bridge and gestures, then calls
 * ShowSlide. ViewDidLayoutSubviews builds the thumbnail strip once. NextSlide and PriorSlide save
 * any edited note, move _index, then call ShowSlide and GoToSlide. Leaving the screen refreshes
 * the caller and deletes cached .jpg files.
 */
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using CourseEngine.Core.Utilities;
using Foundation;
using LANDELIN.iOS.Providers;
using System;
using System.Collections.Generic;
using UIKit;
using WebKit;
using LANDELIN.iOS.Controls;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using CoreGraphics;

namespace LANDELIN.iOS
{
    public partial class ReferenceSlideVC : UIViewController, IJavascriptListener
    {
        /// <summary>
        /// Every method reads the current slide as _slides[_index], so _index must stay inside this
        /// list's range.
        /// </summary>
        List<ReferenceV2> _slides;
        /// <summary>
        /// Position of the current slide. NextSlide and PriorSlide keep it within 0..Count-1 with
        /// modulo arithmetic.
        /// </summary>
        int _index;
        SlideJavascriptProvider _javascriptProvider;
        /// <summary>
        /// Local thumbnail image paths, one per thumbnail button that was built, in strip order.
        /// The build loop stops adding at ten.
        /// </summary>
        List<string> _links = new List<string>();
        public List<string> Links => _links;
        public static int FooterHeight { get; } = 80;
        /// <summary>
        /// Mode flags set by the constructors. If any is set, ViewDidLoad calls UpdateVisibleSlides
        /// instead of marking access. _search also makes NextSlide wrap from the last slide to the
        /// first instead of closing.
        /// </summary>
        bool _favorites, _notes, _search, _missed;
        /// <summary>
        /// NextSlide and PriorSlide write the note back only when the current slide's ReferenceID
        /// matches this slide's.
        /// </summary>
        ReferenceV2 _updateSlide;
        /// <summary>
        /// Refreshed each time this controller disappears.
        /// </summary>
        IRefresh _caller;
        /// <summary>
        /// Thumbnail size, gap and corner radius in points: 100/10/5 on phone and 200/20/10
        /// otherwise. They are fixed when the controller is constructed.
        /// </summary>
        int THUMBNAIL_WIDTH = UserInterfaceIdiomIsPhone ? 100 : 200;
        int THUMBNAIL_SPACING = UserInterfaceIdiomIsPhone ? 10 : 20;
        int THUMBNAIL_CORNER_RADIUS = UserInterfaceIdiomIsPhone ? 5 : 10;
        static bool UserInterfaceIdiomIsPhone => UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone;
        /// <summary>
        /// Set once the thumbnail strip is built. ShowSlide and GoToSlide skip all strip work while
        /// it is false, which stays the case for lists of fewer than ten slides.
        /// </summary>
        bool _scrollerReady = false;
        /// <summary>
        /// Makes sure the landscape safe-area constraints are added only once per controller.
        /// </summary>
        bool _safeAreaConstraints;
        /// <summary>
        /// Token returned by the notification center, kept so the same observer can be removed when
        /// leaving.
        /// </summary>
        NSObject _foregroundObserver;

        public ReferenceSlideVC(List<ReferenceV2> slides, IRefresh caller, int index = 0)
        {
            _slides = slides;
            _index = index;
            _caller = caller;
        }

        //missed only screen
        public ReferenceSlideVC(List<ReferenceV2> slides, IRefresh caller, bool missed)
        {
            _slides = slides;
            _missed = missed;
            _caller = caller;
        }

        //within one of the permission screens favorites, notes, or search
        public ReferenceSlideVC(List<ReferenceV2> slides, IRefresh caller, int index, bool favorites, bool notes, bool search)
        {
            _slides = slides;
            _index = index;
            _favorites = favorites;
            _notes = notes;
            _search = search;
            _caller = caller;
        }

        /// <summary>
        /// The base call runs first. The toast is then awaited inside an async void override, so
        /// the system does not wait for it.
        /// </summary>
        async public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
            await DialogService.ToastAlert("Memory Warning", "Low memory");
        }

        #region View lifecycle

        public override void ViewDidLoad()
        {
            try
            {
                base.ViewDidLoad();
                // Perform any additional setup after loading the view, typically from a nib.
                NavigationController.NavigationBarHidden = false;
                // Records a view of the starting slide, with course ID 0 when not authenticated.
                // An empty list makes this indexing throw, and the catch below logs it.
                ReferenceV2Service.AddSlideView(App.Authenticated ? CourseService.CurrentCourse.CourseID : 0, _slides[_index].RefID, _slides[_index].Location);

                //index.html file is in a subdirectory of the app bundle.
                NSUrl url = NSBundle.MainBundle.GetUrlForResource("index", "html", "Web/Slide");
                // This second URL is passed to LoadFileUrl as the read-access scope, which limits
                // the local files the loaded page may read.
                NSUrl readAccessUrl = NSBundle.MainBundle.GetUrlForResource("", "", "Web/Slide");
                // The provider is registered under the "callback" name before the page loads, so
                // messages the page posts during load have a handler.
                _javascriptProvider = new SlideJavascriptProvider(src: webView, jsListener: this);
                webView.Configuration.UserContentController.AddScriptMessageHandler(_javascriptProvider, "callback");
                webView.LoadFileUrl(url, readAccessUrl);
                // Detect background/foreground load to refresh the web view html
                _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(
                    new NSString("UIApplicationWillEnterForegroundNotification"),
                    HandleAppWillEnterForeground);

                // Add swipe left/right gesture recognition functionality
                var rightSwipeGestureRecognizer = new UISwipeGestureRecognizer { Direction = UISwipeGestureRecognizerDirection.Right };
                // Both recognizers sit on laySwipe. A right swipe goes back a slide and a left
                // swipe goes forward.
                var leftSwipeGestureRecognizer = new UISwipeGestureRecognizer { Direction = UISwipeGestureRecognizerDirection.Left };
                laySwipe.AddGestureRecognizer(rightSwipeGestureRecognizer);
                laySwipe.AddGestureRecognizer(leftSwipeGestureRecognizer);
                rightSwipeGestureRecognizer.AddTarget(SwipeRight);
                leftSwipeGestureRecognizer.AddTarget(SwipeLeft);

                btnClose.TouchUpInside += (sender, e) =>
                {
                    NavigationController.PopViewController(true);
                };
                WireButtons();

                // Filtered modes adjust the visible slides. The plain mode instead records that
                // this slide position and this view were accessed.
                if (_favorites || _notes || _search || _missed)
                {
                    UpdateVisibleSlides();
                }
                else
                {
                    STDService.MarkSlideAccessed(_index, _slides.Count);
                    STDService.MarkViewAccessed();
                }
                // Phones hide the thumbnail strip and show the unit label. Other devices open the
                // notes panel from the start.
                if (UserInterfaceIdiomIsPhone)
                {
                    layScroll.Hidden = true;
                    lblUnit.Hidden = false;
                }
                else
                {
                    InitPadUI();
                }
                // _scrollerReady is still false here, so ShowSlide only loads content and updates
                // labels; the strip is handled later by ViewDidLayoutSubviews.
                ShowSlide();
                // Reached only if nothing above threw. On an exception the loading indicator stays
                // visible.
                indLoading.Hidden = true;
            }
            catch(Exception ex)
            {
                // Failures are reported to App Center analytics and crash tracking and not
                // rethrown, so the screen stays open in whatever state setup reached.
                Analytics.TrackEvent("VC.Reference DidLoad Error: " + ex.Message);
                Crashes.TrackError(ex);
            }
}

        public override void ViewWillAppear(bool animated)
        {
            try
            {
                base.ViewWillAppear(animated);
                Analytics.TrackEvent("VC.Reference Opened");
                NavigationController.NavigationBarHidden = false;
                Title = Resources.Reference;
                // Safe-area layout guides exist from iOS 11 on. Turning off autoresizing-mask
                // translation lets the anchor constraints below govern these views.
                if (App.MAJOR_VERSION >= 11)
                {
                    // improve the tap locations of the buttons
                    layPrior.TranslatesAutoresizingMaskIntoConstraints = false;
                    layNext.TranslatesAutoresizingMaskIntoConstraints = false;
                    laySwipe.TranslatesAutoresizingMaskIntoConstraints = false;
                    // Runs only when this appearance happens in landscape. If the screen first
                    // appears in portrait, the constraints are added on a later landscape
                    // appearance. Once active, they stay active through rotations.
                    if (!_safeAreaConstraints && (NavigationController.InterfaceOrientation == UIInterfaceOrientation.LandscapeLeft || NavigationController.InterfaceOrientation == UIInterfaceOrientation.LandscapeRight))
                    {
                        _safeAreaConstraints = true;
                        // The inequalities keep the tap areas inside the safe area, away from side
                        // insets, without pinning them to it.
                        layPrior.LeadingAnchor.ConstraintGreaterThanOrEqualTo(View.SafeAreaLayoutGuide.LeadingAnchor).Active = true;
                        layNext.TrailingAnchor.ConstraintLessThanOrEqualTo(View.SafeAreaLayoutGuide.TrailingAnchor).Active = true;
                        laySwipe.LeadingAnchor.ConstraintGreaterThanOrEqualTo(View.SafeAreaLayoutGuide.LeadingAnchor).Active = true;
                        laySwipe.TrailingAnchor.ConstraintLessThanOrEqualTo(View.SafeAreaLayoutGuide.TrailingAnchor).Active = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Analytics.TrackEvent("VC.Reference WillAppear Error: " + ex.Message);
                Crashes.TrackError(ex);
            }
}

        /// <summary>
        /// Layout passes happen many times. The guard makes the strip get built at most once, and
        /// only for lists of ten or more slides.
        /// </summary>
        public override async void ViewDidLayoutSubviews()
        {
            try
            {
                base.ViewDidLayoutSubviews();
                if (_scrollerReady || _slides.Count < 10)
                    return;
                // Set before the first await, so layout passes that run during the awaits return
                // early instead of building a second strip.
                _scrollerReady = true;
                // forces the constraints set in the storyboard to be applied on iOS 11 early enough so the width and scroll functionality works correctly
                await Task.Delay(1);
                var idx = 0;
                Links.Clear();
                foreach (var reference in _slides)
                {
                    // A slide with no local thumbnail is skipped without using up a position, so
                    // no gap is left for it.
                    var link = ReferenceV2Service.GetLocalImageWithSize(reference.Link, THUMBNAIL_WIDTH);
                    if (string.IsNullOrEmpty(link))
                        continue;
                    UIButton button;
                    // Each thumbnail sits one width-plus-gap further right, inset by half the
                    // corner radius (integer division) and shrunk by the radius. Example on phone
                    // with idx 2: x = 2*110 + 2 = 222 and size 95x95. On pad: x = 2*220 + 5 = 445
                    // and size 190x190.
                    var frame = new CGRect(idx * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING) + (THUMBNAIL_CORNER_RADIUS / 2), 0, THUMBNAIL_WIDTH - THUMBNAIL_CORNER_RADIUS, THUMBNAIL_WIDTH - THUMBNAIL_CORNER_RADIUS);
                    // iPhone - empty/no image, a filled circle, or small unfilled square
                    if (UserInterfaceIdiomIsPhone)
                    {
                        if (string.IsNullOrEmpty(reference.Link))
                        {
                            button = new CirclesButton(frame);
                        }
                        else if (reference.ReferenceID == _slides[_index].ReferenceID)
                        {
                            button = new FilledButton(frame);
                        }
                        else if (reference.FavoriteCourseID > 0m || reference.NotesCourseID > 0m && !App.Authenticated || reference.NotesCourseID > 0m && App.Authenticated && reference.NotesCourseID == CourseService.CurrentCourse.CourseID)
                        {
                            // Because && binds tighter than ||, this runs for a favorite, for a
                            // note when not authenticated, or for a note from the current course
                            // when authenticated. The else branch uses up the position without a
                            // button, which leaves a blank slot.
                            button = new SquareButton(frame);
                        }
                        else
                        {
                            idx++;
                            continue;
                        }
                    }
                    // iPad - empty/no image, a filled corners, or unfilled corners
                    else
                    {
                        if (string.IsNullOrEmpty(reference.Link))
                        {
                            button = new CornersButton(frame);
                        }
                        else if (reference.ReferenceID == _slides[_index].ReferenceID)
                        {
                            button = new FilledCornersButton(frame);
                        }
                        else
                        {
                            button = new UIButton(frame);
                        }
                    }
                    // The path is recorded before the image load is awaited. Each await returns to
                    // the UI thread, so layout passes can run between thumbnails.
                    Links.Add(link);
                    var image = (UIImage)await NativeImagingService.SetImageTask(link);
                    button.SetImage(image, UIControlState.Normal);
                    button.ImageView.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                    button.ImageEdgeInsets = new UIEdgeInsets(0, 0, 0, 0);
                    // Copies idx so each tap handler keeps its own position instead of the
                    // changing loop variable. A tap only scrolls the strip through GoToSlide; it
                    // does not change _index.
                    var tmp = idx;
                    button.TouchUpInside += (sender, e) => { GoToSlide(tmp, true); };
                    layScrollContainer.AddSubview(button);
                    lblSlide.Hidden = false;
                    // Stops after the tenth thumbnail. The break skips the idx increment.
                    if (Links.Count >= 10)
                        break;
                    idx++;
                }
                // re-center partially loaded thumbnails in scroller
                var width = THUMBNAIL_SPACING * (Links.Count + 1) + THUMBNAIL_WIDTH * Links.Count;
                var left = (long)((layScroll.Frame.Width - width) / 2);
                left = Math.Max(left, 0L);
                foreach (var c in layScrollContainer.Subviews)
                {
                    var newframe = c.Frame;
                    newframe.X += left;
                    c.Frame = newframe;
                }
                // Turns off translated autoresizing constraints so the anchor constraints below
                // position the container.
                layScrollContainer.TranslatesAutoresizingMaskIntoConstraints = false;
                // prevent scrolling away from current image
                width = THUMBNAIL_SPACING + (THUMBNAIL_WIDTH + THUMBNAIL_SPACING) * Links.Count;
                // Roughly half the thumbnails that fit across the scroller, plus one. Example:
                // 375/110 = 3.41, /2 = 1.70, +1 = 2.70, truncated to 2. With ten links lside is 8.
                var vside = (long)(layScroll.Frame.Width / (THUMBNAIL_WIDTH + THUMBNAIL_SPACING) / 2 + 1);
                var lside = Links.Count - vside;
                // When the current index is at or past lside, a very large constant is used.
                // Otherwise the value is negative or small and is clamped to zero. Example with
                // vside 2, 10 links and index 0: (2-9)*110 = -770, which clamps to 0, so the
                // leading constraint stays inactive.
                var leftconst = Math.Max(lside <= _index ? 9999999L : (long)((vside - (Links.Count - _index - 1)) * (THUMBNAIL_SPACING + THUMBNAIL_WIDTH)), 0);
                // Example with vside 2, index 0 and a 375 width: (2-1-0)*110 + 375%110 = 110 + 45
                // = 155, so the container is pinned 155 points in from the trailing edge. From
                // index 2 upward the very large constant applies.
                var rightconst = Math.Max(vside <= _index ? 9999999L : (long)((vside - 1 - _index) * (THUMBNAIL_SPACING + THUMBNAIL_WIDTH) + (layScroll.Frame.Width % (THUMBNAIL_SPACING + THUMBNAIL_WIDTH))), 0);
                // The constraints are always created but activated only for a positive constant.
                layScrollContainer.LeadingAnchor.ConstraintEqualTo(layScroll.LeadingAnchor, leftconst).Active = leftconst > 0;
                layScrollContainer.TrailingAnchor.ConstraintEqualTo(layScroll.TrailingAnchor, -rightconst).Active = rightconst > 0;
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("VC.Reference DidLayout Error: " + ex.Message);
                Crashes.TrackError(ex);
            }
        }

        public override void ViewWillDisappear(bool animated)
        {
            try
            {
                base.ViewWillDisappear(animated);
                // The observer is removed only when this controller is popped or dismissed. Being
                // covered by a pushed controller keeps it registered.
                if (IsMovingFromParentViewController || IsBeingDismissed)
                    NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
                // Runs on every disappearance, including when another controller is pushed on top.
                _caller.Refresh();
                // Clear local cache of images
                NSError error;
                // Deletes entries in the user Caches directory whose names contain ".jpg" in any
                // letter case; other entries stay. The error out-parameters are not checked, so a
                // failed removal just moves on to the next file.
                var dir = NSSearchPath.GetDirectories(NSSearchPathDirectory.CachesDirectory, NSSearchPathDomain.User);
                var filenames = NSFileManager.DefaultManager.DirectoryContent(dir[0], out error);
                for (int i = 0; i < filenames.Length; i++)
                {
                    // Remove files but keep directories
                    if (filenames[i].ToString().ToLower().Contains(".jpg"))
                    {
                        NSFileManager.DefaultManager.Remove(dir[0].ToString() + "/" + filenames[i], out error);
                    }
                }
            }
            catch(Exception ex)
            {
                Analytics.TrackEvent("VC.Reference WillDisappear Error: " + ex.Message);
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Reloads the current slide's content when the app returns to the foreground.
        /// </summary>
        void HandleAppWillEnterForeground(NSNotification notification)
        {
            ShowSlide();
        }

        #endregion

        void SwipeRight()
        {
            PriorSlide(true);
        }

        void SwipeLeft()
        {
            NextSlide(true);
        }

        /// <summary>
        /// The swipe parameter does not change the behavior.
        /// </summary>
        void NextSlide(bool swipe = false)
        {
            try
            {
                // update note before moving to next slide
                if (_slides[_index].ReferenceID == _updateSlide?.ReferenceID)
                {
                    // Treats null and empty as equal. Example: an empty text box on a slide whose
                    // Note is null writes nothing.
                    if (txvNotes.Text != _slides[_index].Note && !(string.IsNullOrEmpty(txvNotes.Text) && string.IsNullOrEmpty(_slides[_index].Note)))
                    {
                        ReferenceV2Service.UpdateNote(_slides[_index], txvNotes.Text, PropertyService.CloudSync);
                    }
                }
                // At the last slide this closes the screen, except in search mode, where
                // (Count-1+1) % Count wraps to 0. Example: index 4 of 5 goes to 0.
                if (_index == _slides.Count - 1 && !_search)
                {
                    NavigationController.PopViewController(true);
                }
                else
                {
                    _index = (_index + 1) % _slides.Count;
                    ShowSlide();
                    GoToSlide(_index);
                    Analytics.TrackEvent("VC.Reference Forward");
                }
            }
            catch (Exception ex)
            {
                // Failures while saving the note and while navigating are logged under this same
                // event name.
                Analytics.TrackEvent("VC.Reference Store Note Error: " + ex.Message);
                Crashes.TrackError(ex);
            }
        }

        void PriorSlide(bool swipe = false)
        {
            try
            {
                // update note before moving to prior slide
                if (_slides[_index].ReferenceID == _updateSlide?.ReferenceID)
                {
                    if (txvNotes.Text != _slides[_index].Note && !(string.IsNullOrEmpty(txvNotes.Text) && string.IsNullOrEmpty(_slides[_index].Note)))
                    {
                        ReferenceV2Service.UpdateNote(_slides[_index], txvNotes.Text, PropertyService.CloudSync);
                    }
                }
                // The first slide always closes the screen, in every mode, so backward navigation
                // never wraps.
                if (_index == 0)
                {
                    NavigationController.PopViewController(true);
                }
                else
                {
                    // Equals _index-1 here, because _index is at least 1. Adding Count keeps the
                    // operand from going negative. Example: (3+5-1)%5 = 2.
                    _index = (_index + _slides.Count - 1) % _slides.Count;
                    ShowSlide();
                    GoToSlide(_index);
                    Analytics.TrackEvent("VC.Reference Backward");
                }
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("VC.Reference Store Note Error: " + ex.Message);
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// MarkShown runs first. Completed-course slides with CompleteIndex 0 load through the
        /// custom URL scheme built from Link and hide the favorite button. Other slides call
        /// GetLocalFiles, then load by their Local path and show a favorite button titled from
        /// FavoriteCourseID.
        /// </summary>
        void ShowSlide()
        {
            MarkShown();
            if (CompleteValidator.IsComplete() && _slides[_index].CompleteIndex == 0)
            {
                var json = $"{{\"args\": \"landelin://load/{_slides[_index].Link}\", \"cmd\": \"load\"}}";
                _javascriptProvider.LoadSlideContent(json);
                btnFavorite.Hidden = true;
                foreach (var c in layScrollContainer.Subviews)
                {
                    FilledButton filled = c as FilledButton;
                    if (filled != null)
                    {
                        // Re-applies the image, radius and insets of the first FilledButton in the
                        // strip, then stops.
                        filled.SetImage(filled.Button.CurrentImage, UIControlState.Normal);
                        filled.ImageView.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                        filled.ImageEdgeInsets = new UIEdgeInsets(0, 0, 0, 0);
                        break;
                    }
                }
                lblSlide.Hidden = false;
            }
            else
            {
                GetLocalFiles();
                //PdfPanel load from local file path
                var json = $"{{\"args\": \"{_slides[_index].Local}\", \"cmd\": \"load\"}}";
                _javascriptProvider.LoadSlideContent(json);

                if (_slides[_index].FavoriteCourseID > 0m)
                    btnFavorite.SetTitle(Resources.RemoveFavorite, UIControlState.Normal);
                else
                    btnFavorite.SetTitle(Resources.SaveFavorite, UIControlState.Normal);
                btnFavorite.Hidden = false;
            }
            // Example: _index 0 in a list of 12 shows "1 of 12".
            lblSlide.Text = $"{_index + 1} of {_slides.Count}";
            // allow a maximum of ten buttons (based on complete or missed/search/favorites with extra left-and-right columns)
            if (_scrollerReady)
            {
                // Every thumbnail is first made visible, and then the ones outside the current
                // window are hidden below.
                foreach (var c in layScrollContainer.Subviews)
                {
                    if (c is UIButton)
                    {
                        var button = c as UIButton;
                        button.Hidden = false;
                    }
                }
                var ctr = 0;
                var beforeCtr = 0;
                var afterCtr = 0;
                bool before = true;
                // Counts the slides before and after the current one, matched by RefID. In a
                // completed course, slides with a nonzero CompleteIndex are left out. Slides that
                // share the current RefID fall into neither count.
                foreach (ReferenceV2 s in _slides)
                {
                    if (CompleteValidator.IsComplete() && s.CompleteIndex != 0)
                    {
                        continue;
                    }
                    if (s.RefID == _slides[_index].RefID)
                        before = false;
                    else if (before)
                        beforeCtr++;
                    else
                        afterCtr++;
                }
                // ctr is how many leading thumbnails to hide. It only differs from beforeCtr when
                // more than ten links exist.
                ctr = beforeCtr;
                if (Links.Count > 10)
                {
                    if (beforeCtr >= 5 && afterCtr >= 5)
                        ctr = beforeCtr;
                    else if (afterCtr < beforeCtr)
                        ctr = beforeCtr + 4 - afterCtr;
                    else
                        ctr = beforeCtr - 5 + Math.Min(Links.Count - afterCtr, 9);
                }
                var buttonNumber = 1;
                foreach (var c in layScrollContainer.Subviews)
                {
                    if (c is UIButton)
                    {
                        var button = c as UIButton;
                        // Hides the first ctr buttons, plus the trailing ones where fewer than
                        // 10-ctr-1 remain after them. Example with ten links and ctr 3: buttons
                        // 1-3 fail the first test and buttons 5-10 fail the second, which leaves
                        // button 4 visible.
                        if (buttonNumber <= ctr || (Links.Count - buttonNumber) < (10 - ctr - 1))
                            button.Hidden = true;
                        buttonNumber++;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until the strip is built. Nothing is highlighted by _index itself; idx
        /// alone picks the scroll position and the resized button.
        /// </summary>
        void GoToSlide(int idx, bool animated = false)
        {
            if (_scrollerReady)
            {
                var width = (THUMBNAIL_SPACING + THUMBNAIL_WIDTH) * Links.Count;
                // The first half of the positions scroll to 0. Later ones scroll so the thumbnail
                // at idx sits at the end, limited to the content width minus the scroller width.
                // Example on pad with 10 links and a 768 width: total 2200, idx 7 gives min(1432,
                // 1560) = 1432, while idx 3 gives 0.
                var offset = idx < Links.Count / 2 ? 0 : Math.Min(width - layScroll.Frame.Width, width - (Links.Count - idx) * (THUMBNAIL_SPACING + THUMBNAIL_WIDTH) + THUMBNAIL_SPACING);
                layScroll.SetContentOffset(new CGPoint(offset, 0), animated);

                foreach(var c in layScrollContainer.Subviews)
                {
                    if(c is FilledButton)
                    {
                        var button = c as FilledButton;
                        button.SetImage(button.Button.CurrentImage, UIControlState.Normal);
                        button.ImageView.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                        button.ImageEdgeInsets = new UIEdgeInsets(0, 0, 0, 0);
                        break;
                    }
                }
                if (UserInterfaceIdiomIsPhone)
                {
                    // buttonIdx counts only FilledButton subviews. So the resize below applies to
                    // the FilledButton at position idx among FilledButtons, if it has a current
                    // image.
                    var buttonIdx = 0;
                    foreach (var c in layScrollContainer.Subviews)
                    {
                        if (c is FilledButton)
                        {
                            var button = c as FilledButton;
                            if (button.Button.CurrentImage != null && idx == buttonIdx)
                            {
                                button.SetImage(button.Button.CurrentImage, UIControlState.Normal);
                                button.ImageView.Layer.CornerRadius = THUMBNAIL_CORNER_RADIUS;
                                // Example on phone with buttonIdx 1: x = 110 and size 90x90.
                                var frame = new CGRect(buttonIdx * (THUMBNAIL_WIDTH + THUMBNAIL_SPACING), 0, THUMBNAIL_WIDTH - THUMBNAIL_SPACING, THUMBNAIL_WIDTH - THUMBNAIL_SPACING);
                                button.Frame = frame;
                                button.ImageEdgeInsets = new UIEdgeInsets(0, 0, 0, 0);
                                break;
                            }
                            buttonIdx++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches to note editing: hides navigation, the strip, close, favorite and the notes
        /// button, and shows the notes panel with its buttons.
        /// </summary>
        void ShowNotes()
        {
            layScroll.Hidden = true;
            layPrior.Hidden = true;
            layNext.Hidden = true;
            layNotes.Hidden = false;
            btnDeleteNotes.Hidden = false;
            btnSaveNotes.Hidden = false;
            btnGotoStart.Hidden = false;
            btnGotoEnd.Hidden = false;
            btnHideNotes.Hidden = false;
            btnNotes.Hidden = true;
            btnClose.Hidden = true;
            btnFavorite.Hidden = true;
        }

        /// <summary>
        /// Reverses ShowNotes. Phones still keep the strip hidden and show the unit label instead.
        /// The favorite button comes back only for slides whose Source equals this literal.
        /// </summary>
        void HideNotes()
        {
            if (UserInterfaceIdiomIsPhone)
            {
                layScroll.Hidden = true;
                lblUnit.Hidden = false;
            }
            else
                layScroll.Hidden = false;
            layPrior.Hidden = false;
            layNext.Hidden = false;
            layNotes.Hidden = true;
            btnNotes.Hidden = false;
            btnClose.Hidden = false;
            if (_slides[_index].Source == "landelin_content")
                btnFavorite.Hidden = false;
        }

        /// <summary>
        /// Hides the strip, the unit label and both navigation tap areas, and leaves everything
        /// else as it is.
        /// </summary>
        void HideAll()
        {
            layScroll.Hidden = true;
            lblUnit.Hidden = true;
            layPrior.Hidden = true;
            layNext.Hidden = true;
        }

        /// <summary>
        /// Non-phone layouts start with the notes panel open. ShowSlide runs right after this in
        /// ViewDidLoad and sets btnFavorite's visibility again, so the hide here lasts only for
        /// slides that take its completed branch.
        /// </summary>
        void InitPadUI()
        {
            // Hide buttons
            btnClose.Hidden = true;
            btnFavorite.Hidden = true;
            // Make notes dialog visible
            layNotes.Hidden = false;
            btnDeleteNotes.Hidden = false;
            btnSaveNotes.Hidden = false;
            btnGotoStart.Hidden = false;
            btnGotoEnd.Hidden = false;
            btnHideNotes.Hidden = false;
            // Hide Notes Button
            btnNotes.Hidden = true;
        }

        #region IJavascriptListener

        public void CalledFromScript(string args)
        {
        }

        public void CalledFromScript(string cmd, string args)
        {
        }

        public void CalledFromScript(Dictionary<string, string> args)
        {
        }

        public void SetNotes(string notes)
        {
        }

        #endregion
    }
}
