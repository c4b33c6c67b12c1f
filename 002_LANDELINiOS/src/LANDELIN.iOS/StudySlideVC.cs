/*
 * Shows a list of slides one at a time in a WKWebView, with prior/next buttons, two-finger swipes,
 * a table of links, a notes panel and a dropdown. The shared state is _index into _slides.
 * NextSlide, PriorSlide and GoToLink change it, and GoToSlide then centres the matching thumbnail,
 * resets the navigation overlays and calls ShowSlide. ShowSlide records the slide as last viewed,
 * loads its HTML and refreshes the header, links and favourite icon. Messages from the page's
 * script arrive through the CalledFromScript overloads on the main thread and are routed to link
 * navigation, speech, or a save to disk whose result goes back to the page. Layout is computed in
 * code by InitPadUI from the screen bounds, and it runs again on each slide change and whenever
 * notes open or close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using CoreGraphics;
using CourseEngine.Core;
using CourseEngine.Core.Helpers;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using Foundation;
using LANDELIN.Core;
using LANDELIN.iOS.Providers;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    // Renders a slide using the cross-platform SlideJavascriptProvider
    [Register("StudySlideVC")]
    public partial class StudySlideVC : UIViewController, IJavascriptListener
    {
        #region Fields

        /// <summary>
        /// Slides in display order; each constructor replaces this default with the caller's list,
        /// and most members index it with _index, so it must not be empty.
        /// </summary>
        private List<SlideV2> _slides = new List<SlideV2>();
        /// <summary>
        /// Position in _slides. NextSlide keeps it below Count, PriorSlide keeps it at zero or
        /// above, and GoToLink sets it from FindIndex; the constructor value is not range-checked.
        /// </summary>
        private int _index = 0;
        private SlideJavascriptProvider _javascriptProvider;
        /// <summary>
        /// Link strings of the current slide from SlideV2Helper.GetLinks. LinksTableSource reads
        /// them through Links, and RowsInSection treats null as zero rows before the first load.
        /// </summary>
        private List<string> _links;
        /// <summary>
        /// Mode flags set by the full constructor. _favorites and _search replace the unit name in
        /// the header, and _search also hides the notes, reference and favourite buttons. _notes
        /// hides the notes and reference buttons, shows btnHideNotes and skips the highlight wiring
        /// in InitPadUI.
        /// </summary>
        private bool _favorites = false;
        private bool _search = false;
        private bool _notes = false;
        /// <summary>
        /// The slide last passed to UpdateSlide or marked viewed. NextSlide compares its Id against
        /// the course slide order when the end of the list is reached.
        /// </summary>
        private SlideV2 _updateSlide;
        private IRefresh _caller;

        /// <summary>
        /// Subtracted from the container height to size laySlides in InitPadUI; for example, a
        /// 700-point container leaves a 630-point slide area.
        /// </summary>
        private int THUMBNAIL_WIDTH = 70;
        private int THUMBNAIL_SPACING = 5;
        private int THUMBNAIL_CORNER_RADIUS = 10;
        /// <summary>
        /// ViewDidLayoutSubviews can run many times, so this flag limits GeneratePreviews to the
        /// first layout pass.
        /// </summary>
        private bool _scrollerReady = false;
        /// <summary>
        /// Set at the end of the first InitPadUI call, so the highlight handlers there are added at
        /// most once even though InitPadUI runs on every slide change.
        /// </summary>
        private bool _highlightsWired = false;

        #endregion

        #region Outlets

        [Outlet]
        private UIButton btnClose { get; set; }

        [Outlet]
        private UIButton btnCloseDropdown { get; set; }

        [Outlet]
        private UIButton btnDeleteNotes { get; set; }

        [Outlet]
        private UIButton btnFavorite { get; set; }

        [Outlet]
        private UIButton btnGoTo { get; set; }

        [Outlet]
        private UIButton btnGotoEnd { get; set; }

        [Outlet]
        private UIButton btnGotoStart { get; set; }

        [Outlet]
        private UIButton btnHideNotes { get; set; }

        [Outlet]
        private UIButton btnNext { get; set; }

        [Outlet]
        private UIButton btnNotes { get; set; }

        [Outlet]
        private UIButton btnPrior { get; set; }

        [Outlet]
        private UIButton btnRef { get; set; }

        [Outlet]
        private UIButton btnSaveNotes { get; set; }

        [Outlet]
        private UIActivityIndicatorView indLoading { get; set; }

        [Outlet]
        private UIView layDropdown { get; set; }

        [Outlet]
        private UIView layGoTo { get; set; }

        [Outlet]
        private UIView layNext { get; set; }

        [Outlet]
        private UIView layNotes { get; set; }

        [Outlet]
        private UIView layNotesHolder { get; set; }

        [Outlet]
        private UIView layPrior { get; set; }

        /// <summary>
        /// Horizontal thumbnail strip; GoToSlide scrolls it so the current slide's thumbnail sits
        /// in the middle.
        /// </summary>
        [Outlet]
        private UIScrollView layScroll { get; set; }

        [Outlet]
        private UIView layScrollContainer { get; set; }

        [Outlet]
        private UIView laySlides { get; set; }

        [Outlet]
        private UIView laySwipe { get; set; }

        [Outlet]
        private UILabel lblNotesTitle { get; set; }

        [Outlet]
        private UILabel lblSlide { get; set; }

        [Outlet]
        private UILabel lblUnit { get; set; }

        [Outlet]
        private UITableView tvGoTo { get; set; }

        [Outlet]
        private UITextView txvNotes { get; set; }

        /// <summary>
        /// Renders each slide's HTML, gets passed to SlideJavascriptProvider, and carries both
        /// swipe recognizers.
        /// </summary>
        [Outlet]
        private WKWebView webView { get; set; }

        #endregion

        // constructor given a list of slides
        public StudySlideVC(List<SlideV2> slides, IRefresh caller, int index = 0)
        {
            _slides = slides;
            _index = index;
            _caller = caller;
        }

        // constructor given a list of slides
        public StudySlideVC(List<SlideV2> slides, IRefresh caller, int index, bool favorites, bool notes, bool search)
        {
            _slides = slides;
            _index = index;
            _favorites = favorites;
            _notes = notes;
            _search = search;
            _caller = caller;
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        /// <summary>
        /// Read-only view of the current slide's links for the nested LinksTableSource.
        /// </summary>
        public List<string> Links
        {
            get { return _links; }
        }

        private static bool UserInterfaceIdiomIsPhone
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        /// <summary>
        /// The script provider must exist before anything can arrive from the page. The layout is
        /// set and the panels hidden before the first ShowSlide, and the links table source is
        /// attached afterwards.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            Debug.WriteLine("StudySlideVC.ViewDidLoad");

            // this let's us listen to javascript executed in the js provider window
            _javascriptProvider = new SlideJavascriptProvider(webView, this);
            // Registers this controller for the provider's "fromScript" events, which reach the
            // CalledFromScript overloads.
            _javascriptProvider.Localhost.AddEventListener(this, "fromScript");

            // setup views
            InitPadUI();
            HideAll();
            WireButtons();

            // highlight large slide area
            btnNext.TouchDown += (object sender, EventArgs e) => { laySlides.BackgroundColor = CEColor.EdSlideBkgHighlight.ToUIColor(); };
            btnNext.TouchUpInside += (object sender, EventArgs e) => { laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor(); };
            btnNext.TouchUpOutside += (object sender, EventArgs e) => { laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor(); };
            btnPrior.TouchDown += (object sender, EventArgs e) => { laySlides.BackgroundColor = CEColor.EdSlideBkgHighlight.ToUIColor(); };
            btnPrior.TouchUpInside += (object sender, EventArgs e) => { laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor(); };
            btnPrior.TouchUpOutside += (object sender, EventArgs e) => { laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor(); };

            // view gesture to handle swipe gestures
            UISwipeGestureRecognizer swipeRightGestureRecognizer = new UISwipeGestureRecognizer(SwipeRight);
            swipeRightGestureRecognizer.Direction = UISwipeGestureRecognizerDirection.Right;
            swipeRightGestureRecognizer.NumberOfTouchesRequired = 2;
            swipeRightGestureRecognizer.CancelsTouchesInView = false;
            swipeRightGestureRecognizer.DelaysTouchesBegan = false;
            swipeRightGestureRecognizer.DelaysTouchesEnded = false;
            webView.AddGestureRecognizer(swipeRightGestureRecognizer);

            // view gesture to handle swipe gestures
            UISwipeGestureRecognizer swipeLeftGestureRecognizer = new UISwipeGestureRecognizer(SwipeLeft);
            swipeLeftGestureRecognizer.Direction = UISwipeGestureRecognizerDirection.Left;
            swipeLeftGestureRecognizer.NumberOfTouchesRequired = 2;
            swipeLeftGestureRecognizer.CancelsTouchesInView = false;
            swipeLeftGestureRecognizer.DelaysTouchesBegan = false;
            swipeLeftGestureRecognizer.DelaysTouchesEnded = false;
            webView.AddGestureRecognizer(swipeLeftGestureRecognizer);

            // Shows the slide at the starting index before any thumbnail scrolling is done.
            ShowSlide();

            this.tvGoTo.Source = new LinksTableSource(this);

            // BUGFIX: if user clicks on a slide to start the course from a link in the Unit
            // list, then when this slide exits the Unit displays said list -> the third slide
            // is shifted underneath the unit list. When that happens the scroll list is empty
            // because the scroll view contentsize isn't ready at this point.  I have tested
            // out some of the actions that occur after the view is loaded, waiting 500ms
            // seems to be sufficient to fix the issue (after 400 some of the time)
            Task.Run(async () =>
            {
                await Task.Delay(500);
                // Goes back to the main thread because GoToSlide changes UIKit views. Passing
                // false turns off the scroll animation for this first positioning.
                InvokeOnMainThread(() => this.GoToSlide(_index, false));
            });
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            Debug.WriteLine("StudySlideVC.ViewWillAppear");
        }

        /// <summary>
        /// Builds the previews once, at the first layout pass after frames have been set, starting
        /// from the current index; base is not called here.
        /// </summary>
        public override void ViewDidLayoutSubviews()
        {
            if (_scrollerReady == false)
            {
                GeneratePreviews(_index);
                _scrollerReady = true;
            }
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);

            Debug.WriteLine("StudySlideVC FirstLoaded");
        }

        private void HandleAppWillEnterForeground(NSNotification notification)
        {
        }

        #region UI Events

        // go to next slide swipe
        private void SwipeRight()
        {
            Core.Helpers.Log.Instance.Write("SwipeRight");
            NextSlide(true);
        }

        // go to prior slide on swipe
        private void SwipeLeft()
        {
            Core.Helpers.Log.Instance.Write("SwipeLeft");
            PriorSlide(true);
        }

        // go to next slide
        private void NextSlide(bool swipe = false)
        {
            if (_index < _slides.Count - 1)
            {
                Core.Helpers.Log.Instance.Write($"NextSlide ({_index} to {_index + 1})");
                // The first slide is logged without a name.
                if (_index == 0)
                    Core.Helpers.Log.Instance.Write($"Last slide viewed ");
                else
                    Core.Helpers.Log.Instance.Write($"Last slide viewed {_slides[_index].SlideName}");
                UpdateSlide();
                _index++;
                GoToSlide(_index);
            }
            else
            {
                if (App.Selected.SlideOrder.ToArray()[_slides.Count - 1] == _updateSlide.Id.ToString())
                {
                    Core.Helpers.Log.Instance.Write($"Last slide viewed {_slides[_index].SlideName}");
                    UpdateSlide();
                    DismissViewController(true, null);
                }
            }
        }

        // go to prior slide
        private void PriorSlide(bool swipe = false)
        {
            if (swipe)
            {
                if (App.Settings.SwipeOnlyForwards)
                {
                    return;
                }
            }
            if (_index > 0)
            {
                Core.Helpers.Log.Instance.Write($"PriorSlide ({this._index} to {this._index - 1})");
                if (_index != 0)
                    Core.Helpers.Log.Instance.Write($"Last slide viewed {_slides[_index].SlideName}");
                _index--;
                GoToSlide(_index);
            }
        }

        // show the slide
        private void ShowSlide()
        {
            Core.Helpers.Log.Instance.Write($"Showing slide {_slides[_index].SlideName} ");
            App.Selected.SetLastSlideViewed(App.Settings.LoggedInStudent.Id, _slides[_index].Id);

            if (_slides[_index].Demo != null && _slides[_index].Demo == "1")
            {
                // update slide position
                layScrollContainer.BackgroundColor = CEColor.DemoAllyBkg.ToUIColor();
                App.Settings.LastSlidePosition = new int[] { _slides[_index].CourseId, _slides[_index].UnitSort, _index };

                // update viewed
                _updateSlide = _slides[_index];
                _updateSlide.Viewed = true;
                App.Selected.SetSlideViewed(new List<SlideV2> { _updateSlide }, true, 0);
                return;
            }

            if (_favorites)
            {
                lblUnit.Text = "Favorites";
            }
            // Checked after favourites, so when both modes are set the header reads "Search".
            if (_search)
            {
                lblUnit.Text = "Search";
            }

            // start spinner
            indLoading.Hidden = false;
            indLoading.StartAnimating();

            // start the url load
            _links = SlideV2Helper.GetLinks(_slides[_index]);
            _updateSlide = _slides[_index];
            UpdateSlide();
            // The base URL is the app bundle path marked as a directory, so relative paths in the
            // slide HTML resolve against files in the bundle.
            webView.LoadHtmlString(_slides[_index].Html, new NSUrl(NSBundle.MainBundle.BundlePath, true));

            RefreshLinks();

            // Update the rest of the header fields
            foreach (var unit in App.Selected.Units)
            {
                if (unit.Id == _slides[_index].UnitId && !_favorites && !_search)
                {
                    lblUnit.Text = unit.Name;
                }
            }
            lblSlide.Text = _slides[_index].SlideName;

            // load favorite image
            btnFavorite.SetImage(UIImage.FromFile(_slides[_index].IsFavorite == true ? "Images/Study/Favorite-Red18.png" : "Images/Study/Favorite-White18.png"), UIControlState.Normal);
            btnFavorite.Selected = _slides[_index].IsFavorite;

            // Preconfigure the notes area clearing out differences in each preview
            btnHideNotes.Hidden = _notes == true ? false : true;
        }

        /// <summary>
        /// Scrolls the thumbnail strip to idx, resets the overlays, re-lays out the view and shows
        /// the slide. Index 0 skips the scroll: tag 0 is the default tag of every view, so
        /// ViewWithTag(0) would not single out a thumbnail.
        /// </summary>
        private void GoToSlide(int idx, bool animated = false)
        {
            if (idx > 0)
            {
                RectangleF frame = new RectangleF(
                    (float)indLoading.Frame.X,
                    (float)indLoading.Frame.Y,
                    (float)indLoading.Frame.Size.Width,
                    (float)indLoading.Frame.Size.Height);

                // Thumbnails are found by a view tag equal to their slide index; if none is found,
                // the scroll is skipped.
                UIView thumb = this.View.ViewWithTag(idx);
                if (thumb != null)
                {
                    layScrollContainer.BackgroundColor = CEColor.EdSlideBkg.ToUIColor();

                    // scroll to the thumbnail
                    float totalWidth = (float)this.layScroll.ContentSize.Width;
                    float visibleWidth = (float)this.layScroll.Frame.Width;
                    // The visible rectangle is centred on the thumbnail. For example, with a
                    // thumbnail at X 500 and width 70 in a 400-wide view, the centre 535 minus 200
                    // gives 335.
                    RectangleF bounds = new RectangleF(
                        Convert.ToSingle((thumb.Frame.X + (thumb.Frame.Width / 2)) - (visibleWidth / 2)),
                        0.0f,
                        visibleWidth,
                        Convert.ToSingle(thumb.Frame.Height)
                    );

                    // Clamps to the strip. With content 1000 and visible 400, a computed 735
                    // becomes 600, and a computed -115 becomes 0.
                    if (bounds.X > totalWidth - visibleWidth)
                        bounds.X = totalWidth - visibleWidth;
                    else if (bounds.X < 0)
                        bounds.X = 0;

                    // Animates only on iPad or when there are more slides than
                    // SlideV2Helper.VISIBLE_THUMBS, and only if the caller asked for animation.
                    bool scrollingNeeded = SystemHelper.IsPad || _slides.Count > SlideV2Helper.VISIBLE_THUMBS;
                    layScroll.ScrollRectToVisible(bounds, (scrollingNeeded && animated));
                }

                Debug.WriteLine(frame);
            }

            // no links at first
            layNext.Hidden = true;
            layNext.BackgroundColor = CEColor.Clear.ToUIColor();
            layPrior.Hidden = true;
            layPrior.BackgroundColor = CEColor.Clear.ToUIColor();

            InitPadUI();

            // ShowSlide runs only while the web view is idle; during a load, this call only
            // scrolls and resets the layout.
            if (webView.Loading == false)
            {
                ShowSlide();
            }
        }

        /// <summary>
        /// Re-reads the current slide's links. The go-to view is hidden when there are none;
        /// otherwise the table is reloaded, and it reads the new list through Links.
        /// </summary>
        private void RefreshLinks()
        {
            _links = SlideV2Helper.GetLinks(_slides[_index]);
            if (_links.Count == 0)
            {
                layGoTo.Hidden = true;
            }
            else
            {
                layGoTo.Hidden = false;
                this.tvGoTo.ReloadData();
            }
        }

        /// <summary>
        /// Handles link text from the table or the page. Anything starting with "http" in any
        /// letter case opens outside the app. The text up to and including the first colon is a
        /// command: "say:Hello" speaks "Hello", and "show:" opens a help page. Text with no colon
        /// keeps its full value as the slide name, because IndexOf returns -1 and Substring(0, 0)
        /// is empty.
        /// </summary>
        private void GoToLink(string name)
        {
            string slideName = "";

            if (name.ToLower().StartsWith("http"))
            {
                var webpage = new NSUrl(name);
                UIApplication.SharedApplication.OpenUrl(webpage);
                return;
            }
            else
            {
                string commandtype = name.Substring(0, name.IndexOf(":") + 1);
                slideName = commandtype.Length > 0 ? name.Replace(commandtype, "") : name;

                switch (commandtype)
                {
                    case "say:":
                        TextToSpeechHelper.SpeakNow(slideName);
                        return;

                    case "show:":
                        // The help URL is HomeUrl + "/help/" + the converted locale path + the
                        // text after "show:".
                        string url = CourseHelper.HomeUrl + "/help/" + CourseHelper.ReplaceHTTPContentFolder(CourseHelper.LocalePath) + slideName;
                        UIApplication.SharedApplication.OpenUrl(new NSUrl(url));
                        return;
                }
            }

            // Any other command, or plain text, is matched case-insensitively against SlideName,
            // and the first match wins. With no match nothing happens; the current slide is not
            // saved before the jump.
            var index = _slides.FindIndex(slide => string.Equals(slide.SlideName, slideName, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return;
            _index = index;

            GoToSlide(_index);
        }

        /// <summary>
        /// Hides the go-to view, then on the main thread shows the notes holder in place of the
        /// slides, swaps the notepad icons, and loads the slide's Note into the text view. Focusing
        /// the text view brings up the keyboard.
        /// </summary>
        private void ShowNotes()
        {
            layGoTo.Hidden = true;

            InvokeOnMainThread(async () =>
            {
                // fix size
                layNotesHolder.Hidden = false;
                laySlides.Hidden = true;

                // This frame is replaced by InitPadUI just below, which centres the 720x300 panel
                // in the holder; for a 1024-point width it lands at x 152.
                layNotes.Frame = new RectangleF(0.0f, 0.0f, 720, 300);
                this.layNotes.Layer.BorderWidth = (SystemHelper.IsPad ? 4.0f : 2.0f);
                this.layNotes.Layer.BorderColor = UIColor.White.CGColor;
                this.layNotes.Layer.CornerRadius = 5.0f;

                btnNotes.SetImage(UIImage.FromFile("Images/Study/Notepad-Gray18.png"), UIControlState.Normal);
                btnNotes.Hidden = false;
                btnHideNotes.Hidden = false;
                btnHideNotes.SetImage(UIImage.FromFile("Images/Study/Notepad-Red18.png"), UIControlState.Normal);

                InitPadUI();

                // Built after InitPadUI, so the white 1-point rule spans the final 720-point panel
                // width at y 24, under the title.
                UIView lineView = new UIView(new CGRect(0.0f, 24.0f, this.layNotes.Frame.Size.Width, 1.0f));
                lineView.BackgroundColor = UIColor.White;
                this.layNotes.AddSubview(lineView);

                txvNotes.Text = _slides[_index].Note;

                // bring up keyboard
                txvNotes.BecomeFirstResponder();
                await Task.Delay(100);

                return;
            });
        }

        /// <summary>
        /// Reverses ShowNotes on the main thread. RefreshLinks brings back the go-to view that
        /// ShowNotes hid, but only if the slide has links.
        /// </summary>
        private void HideNotes()
        {
            InvokeOnMainThread(async () =>
            {
                layNotesHolder.Hidden = true;
                laySlides.Hidden = false;

                btnNotes.SetImage(UIImage.FromFile("Images/Study/Notepad-Red18.png"), UIControlState.Normal);
                btnHideNotes.Hidden = true;
                btnHideNotes.SetImage(UIImage.FromFile("Images/Study/Notepad-Gray18.png"), UIControlState.Normal);

                RefreshLinks();
                InitPadUI();

                await Task.Delay(100);
            });
        }

        /// <summary>
        /// btnClose's Selected state and its red or gray grid icon follow the dropdown's
        /// visibility; HideDropdown undoes each step.
        /// </summary>
        private void ShowDropdown()
        {
            InvokeOnMainThread(() =>
            {
                btnClose.Selected = true;
                btnClose.SetImage(UIImage.FromFile("Images/Study/Grid-Red18.png"), UIControlState.Normal);
                layDropdown.Hidden = false;
            });
        }

        private void HideDropdown()
        {
            InvokeOnMainThread(() =>
            {
                btnClose.Selected = false;
                btnClose.SetImage(UIImage.FromFile("Images/Study/Grid-Gray18.png"), UIControlState.Normal);
                layDropdown.Hidden = true;
            });
        }

        /// <summary>
        /// Resets the notes icon and closes both the dropdown and the notes panel; each inner call
        /// is dispatched to the main thread again.
        /// </summary>
        private void HideAll()
        {
            InvokeOnMainThread(() =>
            {
                // reset nav explore button
                btnNotes.SetImage(UIImage.FromFile("Images/Study/Notepad-Gray18.png"), UIControlState.Normal);
                HideDropdown();
                HideNotes();
            });
        }

        /// <summary>
        /// Positions every control from the screen size. On iPad the longer side is the width, so
        /// 768x1024 gives 1024 by 768; on a phone the shorter side is the width, so 375x812 gives
        /// 375 by 812. density is only logged.
        /// </summary>
        private void InitPadUI()
        {
            float x = 30;
            float margin = 30;
            float density = (float)UIScreen.MainScreen.Scale;

            UIScreen mainScreen = UIScreen.MainScreen;
            float deviceWidth = SystemHelper.IsPad ? Math.Max((float)mainScreen.Bounds.Size.Width, (float)mainScreen.Bounds.Size.Height) : Math.Min((float)mainScreen.Bounds.Size.Width, (float)mainScreen.Bounds.Size.Height);
            float deviceHeight = SystemHelper.IsPad ? Math.Min((float)mainScreen.Bounds.Size.Width, (float)mainScreen.Bounds.Size.Height) : Math.Max((float)mainScreen.Bounds.Size.Width, (float)mainScreen.Bounds.Size.Height);

            Debug.WriteLine("StudySlides.AndroidInitPadUI - width: " + deviceWidth.ToString() + " height: " + deviceHeight.ToString() + " density: " + density.ToString());

            UIView mainView = layScrollContainer;

            float iconSize = SystemHelper.IsPad ? 30 : 24;
            float iconRadius = iconSize / 2;
            float marginBetweenIcons = 10;
            float marginBetweenSwipes = 30;

            laySlides.Frame = new RectangleF(
                Convert.ToSingle(laySlides.Frame.X),
                Convert.ToSingle(laySlides.Frame.Y),
                Convert.ToSingle(laySlides.Frame.Width),
                Convert.ToSingle(mainView.Frame.Height - THUMBNAIL_WIDTH)
            );

            // With iPad values (iconSize 30, width 1024, height 768), x is 1024-30-120-30-10-30-30
            // = 774, y is 768-30-120 = 618, and the size is 160 by 120.
            layNext.Frame = new CGRect(
                deviceWidth - x - (iconSize * 4) - margin - marginBetweenIcons - marginBetweenSwipes - margin,
                deviceHeight - margin - (iconSize * 4),
                iconSize * 4 + marginBetweenIcons + marginBetweenSwipes,
                iconSize * 4);
            x = Convert.ToSingle(layNext.Frame.X);
            // has to be the button within - or UIButton bug!!
            btnNext.Frame = new CGRect(0, 0, iconSize * 2 + 5, iconSize * 4);
            // Has to be on top of UIButton bug so that the touch input isn't blocked!!!
            btnGotoEnd.Frame = new CGRect(iconSize * 2 + 20, iconSize * ((float)4 / 3) / 2, iconSize, iconSize);
            // These handlers are added only on the first call and only outside notes mode;
            // ViewDidLoad has already added its own handlers.
            if (_notes == false && !_highlightsWired)
            {
                btnNext.TouchDown += (_, __) => laySlides.BackgroundColor = CEColor.EdSlideBkgHighlight.ToUIColor();
                btnNext.TouchUpInside += (_, __) => laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor();
                btnNext.TouchUpOutside += (_, __) => laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor();
            }

            // With iPad values, the width is 30*4.8+30 = 174, so x is 1024-30-144-30 = 820.
            layPrior.Frame = new CGRect(
                deviceWidth - margin - (iconSize * 4.8f) - marginBetweenSwipes,
                deviceHeight - margin - (iconSize * 4),
                iconSize * 4.8f + marginBetweenSwipes,
                iconSize * 4);
            // The go-to circle starts 20 points right of layPrior's left edge, and the notes icon
            // follows one icon width plus 10 points later.
            x = Convert.ToSingle(layPrior.Frame.X + 20);

            // has to be the button within - or UIButton bug!! 
            btnPrior.Frame = new CGRect(0, 0, iconSize * 2 + 5, iconSize * 4);
            // Has to be on top of UIButton bug so that the touch input isn't blocked!!!
            btnGotoStart.Frame = new CGRect(4, iconSize * ((float)4 / 3) / 2, iconSize, iconSize);
            if (_notes == false && !_highlightsWired)
            {
                btnPrior.TouchDown += (_, __) => laySlides.BackgroundColor = CEColor.EdSlideBkgHighlight.ToUIColor();
                btnPrior.TouchUpInside += (_, __) => laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor();
                btnPrior.TouchUpOutside += (_, __) => laySlides.BackgroundColor = CEColor.EdSlideBkg.ToUIColor();
            }
            _highlightsWired = true;

            // round some buttons
            layGoTo.Frame = new CGRect(x, deviceHeight - iconSize - margin, iconSize, iconSize);
            layGoTo.Layer.CornerRadius = iconRadius;


            btnGoTo.Frame = new CGRect(0, 0, iconSize, iconSize);
            btnGoTo.Layer.CornerRadius = iconRadius;

            x = Convert.ToSingle(layGoTo.Frame.X + iconSize + marginBetweenIcons);
            layNotes.Frame = new CGRect(x, deviceHeight - iconSize - margin, iconSize, iconSize);
            layNotes.Layer.CornerRadius = iconRadius;
            this.layNotes.Layer.ShadowOffset = new CGSize(1, 1);
            this.layNotes.Layer.ShadowOpacity = 0.75f;

            btnNotes.SetBackgroundImage(UIImage.FromFile("Images/Study/Notepad-MediumGray.png"), UIControlState.Normal);
            btnNotes.Frame = new CGRect(0, 0, iconSize, iconSize);
            btnNotes.Layer.CornerRadius = iconRadius;

            // The notes and reference buttons are hidden in search or notes mode, and the
            // favourite button only in search mode.
            if (_search || _notes)
            {
                btnNotes.Hidden = true;
            }
            else
            {
                btnNotes.Hidden = false;
            }

            btnRef.SetBackgroundImage(UIImage.FromFile("Images/Study/Reference-MediumGray.png"), UIControlState.Normal);
            btnRef.Frame = new CGRect(0, 0, iconSize, iconSize);
            btnRef.Layer.CornerRadius = iconRadius;

            if (_search || _notes)
            {
                btnRef.Hidden = true;
            }
            else
            {
                btnRef.Hidden = false;
            }

            btnFavorite.Frame = new CGRect(0, 0, iconSize, iconSize);
            btnFavorite.Layer.CornerRadius = iconRadius;

            btnFavorite.Hidden = _search;

            // notes area
            layNotesHolder.Frame = new CGRect(0, deviceHeight - margin - 300, deviceWidth, 300);

            // This final frame replaces the icon-sized frame set above, so after every call
            // layNotes is the centred 720x300 panel.
            layNotes.Frame = new CGRect((deviceWidth - 720) / 2, 10, 720, 300);
            this.layNotes.Layer.BorderWidth = (SystemHelper.IsPad ? 4.0f : 2.0f);
            this.layNotes.Layer.BorderColor = UIColor.White.CGColor;
            this.layNotes.Layer.CornerRadius = 5.0f;

            lblNotesTitle.Frame = new RectangleF(5, 5, Convert.ToSingle(layNotes.Frame.Width - 10), 25);
            lblNotesTitle.TextAlignment = UITextAlignment.Center;
            lblNotesTitle.Text = "NOTES";

            btnHideNotes.Frame = new CGRect(5, 5, 18, 18);

            // Delete and save are 30-point circles at the panel's bottom right, 35 points apart:
            // for 720x300 they sit at (650, 265) and (685, 265).
            btnDeleteNotes.Frame = new CGRect(layNotes.Frame.Width - 70, layNotes.Frame.Height - 35, 30, 30);
            btnDeleteNotes.SetImage(UIImage.FromFile("Images/Delete-Red18.png"), UIControlState.Normal);
            btnDeleteNotes.Layer.CornerRadius = 15.0F;

            btnSaveNotes.Frame = new CGRect(layNotes.Frame.Width - 35, layNotes.Frame.Height - 35, 30, 30);
            btnSaveNotes.SetImage(UIImage.FromFile("Images/Save-Red18.png"), UIControlState.Normal);
            btnSaveNotes.Layer.CornerRadius = 15.0F;

            // The text view fills the panel below the 25-point title band.
            txvNotes.Frame = new CGRect(0, 25, layNotes.Frame.Width, layNotes.Frame.Height - 25);
        }

        /// <summary>
        /// Runs on the main thread and ignores null. Text starting with "http" (case-sensitive
        /// here) opens outside the app; anything else goes to GoToLink, and the phone and iPad
        /// branches do the same thing.
        /// </summary>
        public void CalledFromScript(string args)
        {
            BeginInvokeOnMainThread(async () =>
            {
                if (args != null)
                {
                    Debug.WriteLine("iOS StudySlideVC.CalledFromScript: " + args);
                    if (args.StartsWith("http"))
                    {
                        UIApplication.SharedApplication.OpenUrl(new NSUrl(args));
                    }
                    else
                    {
                        if (!SystemHelper.IsPad)
                        {
                            // go to slide
                            GoToLink(args);
                            return;
                        }
                        else
                        {
                            // go to slide
                            GoToLink(args);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// "say" speaks args. For any other command the cmd value is dropped and only args is
        /// passed to the single-argument overload.
        /// </summary>
        public void CalledFromScript(string cmd, string args)
        {
            BeginInvokeOnMainThread(async () =>
            {
                if (cmd == "say")
                {
                    TextToSpeechHelper.SpeakNow(args);
                }
                else
                {
                    CalledFromScript(args);
                }
            });
        }

        /// <summary>
        /// The event type is the dictionary's first key in enumeration order, so an empty
        /// dictionary makes ToArray()[0] throw. "restore", an empty serialization value and
        /// "incorrect" do nothing.
        /// </summary>
        public void CalledFromScript(Dictionary<string, string> args)
        {
            BeginInvokeOnMainThread(async () =>
            {
                string eventType = args.Keys.ToArray()[0];
                switch (eventType)
                {
                    case "serialization":
                        {
                            // The reply always goes to the most recently added "children" client,
                            // which is looked up before the work begins.
                            var childClient = _javascriptProvider.Clients["children"].Last();
                            switch (args["serialization"])
                            {
                                // NOTES from installed courses can no longer be updated where those
                                // installed courses reside in the documents directory.  iOS never
                                // writes to there so it generates exceptions and returns _result false.
                                case "save":
                                    // Runs off the main thread. It reads the page's "data" value
                                    // from the last "current" client and writes it to user.txt
                                    // under slides/<UnitId>/, creating the file first if needed.
                                    string _result = await Task.Run(async () =>
                                    {
                                        await Task.Delay(0);
                                        string loc = CourseHelper.BasePath + "/" + CourseHelper.ReplaceHTTPContentFolder(CourseHelper.Folder) + "/slides/" + _slides[_index].UnitId + "/";
                                        string serialized = (string)_javascriptProvider.Localhost.Eval(_javascriptProvider.Clients["current"].Last(), "data");

                                        try
                                        {
                                            if (!System.IO.File.Exists(loc + "user.txt"))
                                            {
                                                TextFileWriter.CreateNewTextFile(loc + "user.txt");
                                            }
                                            TextFileWriter writer = new TextFileWriter();
                                            writer.Copy(TextFileWriter.TEMP, loc + "user.txt", serialized);

                                            return serialized;

                                        }
                                        catch (Exception e)
                                        {
                                            System.IO.File.AppendAllText(CourseHelper.LogFile, DateTime.Now + " " + GetType().Name + " " + e.StackTrace + ": " + e.Message + "\n");
                                            // On any exception, a timestamp, the type name, the
                                            // stack trace and the message are added to
                                            // CourseHelper.LogFile, and this marker is sent back
                                            // instead of the data.
                                            return "NOTHING_HAS_CHANGED";
                                        }
                                    });

                                    // Sends the page either the saved text or the marker, under
                                    // the "serialization" event.
                                    childClient.Send("serialization", _result);
                                    break;

                                case "restore":
                                    break;

                                case "":
                                    break;
                            }
                        }
                        break;

                    case "incorrect":
                        break;
                }
            });
        }

        /// <summary>
        /// Pushes note text to the last "children" client as a "notes" event, on the main thread.
        /// </summary>
        public void SetNotes(string notes)
        {
            BeginInvokeOnMainThread(async () =>
            {
                _javascriptProvider.Clients["children"].Last().Send("notes", notes);
            });
        }
        #endregion UI Events

        /// <summary>
        /// Disposes each outlet that is not null and sets it to null, so a second call skips what
        /// was already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (btnClose != null)
            {
                btnClose.Dispose();
                btnClose = null;
            }

            if (btnCloseDropdown != null)
            {
                btnCloseDropdown.Dispose();
                btnCloseDropdown = null;
            }

            if (btnDeleteNotes != null)
            {
                btnDeleteNotes.Dispose();
                btnDeleteNotes = null;
            }

            if (btnFavorite != null)
            {
                btnFavorite.Dispose();
                btnFavorite = null;
            }

            if (btnGoTo != null)
            {
                btnGoTo.Dispose();
                btnGoTo = null;
            }

            if (btnGotoEnd != null)
            {
                btnGotoEnd.Dispose();
                btnGotoEnd = null;
            }

            if (btnGotoStart != null)
            {
                btnGotoStart.Dispose();
                btnGotoStart = null;
            }

            if (btnHideNotes != null)
            {
                btnHideNotes.Dispose();
                btnHideNotes = null;
            }

            if (btnNext != null)
            {
                btnNext.Dispose();
                btnNext = null;
            }

            if (btnNotes != null)
            {
                btnNotes.Dispose();
                btnNotes = null;
            }

            if (btnPrior != null)
            {
                btnPrior.Dispose();
                btnPrior = null;
            }

            if (btnRef != null)
            {
                btnRef.Dispose();
                btnRef = null;
            }

            if (btnSaveNotes != null)
            {
                btnSaveNotes.Dispose();
                btnSaveNotes = null;
            }

            if (indLoading != null)
            {
                indLoading.Dispose();
                indLoading = null;
            }

            if (layDropdown != null)
            {
                layDropdown.Dispose();
                layDropdown = null;
            }

            if (layGoTo != null)
            {
                layGoTo.Dispose();
                layGoTo = null;
            }

            if (layNext != null)
            {
                layNext.Dispose();
                layNext = null;
            }

            if (layNotes != null)
            {
                layNotes.Dispose();
                layNotes = null;
            }

            if (layNotesHolder != null)
            {
                layNotesHolder.Dispose();
                layNotesHolder = null;
            }

            if (layPrior != null)
            {
                layPrior.Dispose();
                layPrior = null;
            }

            if (layScroll != null)
            {
                layScroll.Dispose();
                layScroll = null;
            }

            if (layScrollContainer != null)
            {
                layScrollContainer.Dispose();
                layScrollContainer = null;
            }

            if (laySlides != null)
            {
                laySlides.Dispose();
                laySlides = null;
            }

            if (laySwipe != null)
            {
                laySwipe.Dispose();
                laySwipe = null;
            }

            if (lblNotesTitle != null)
            {
                lblNotesTitle.Dispose();
                lblNotesTitle = null;
            }

            if (lblSlide != null)
            {
                lblSlide.Dispose();
                lblSlide = null;
            }

            if (lblUnit != null)
            {
                lblUnit.Dispose();
                lblUnit = null;
            }

            if (tvGoTo != null)
            {
                tvGoTo.Dispose();
                tvGoTo = null;
            }

            if (txvNotes != null)
            {
                txvNotes.Dispose();
                txvNotes = null;
            }

            if (webView != null)
            {
                webView.Dispose();
                webView = null;
            }
        }

        #region LinksTableSource
        /// <summary>
        /// Reads vc.Links on every call instead of copying it, so after RefreshLinks assigns a new
        /// list, ReloadData shows it without a new source.
        /// </summary>
        private class LinksTableSource : UITableViewSource
        {

            protected string cellIdentifier;
            protected StudySlideVC vc;

            public LinksTableSource(StudySlideVC c)
            {
                vc = c;
            }

            public override nint RowsInSection(UITableView tableview, nint section)
            {
                // Null links give zero rows.
                return vc.Links?.Count ?? 0;
            }

            public override UITableViewCell GetCell(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                // A new cell is made for every row rather than reused from the table.
                var cell = new UITableViewCell(UITableViewCellStyle.Default, cellIdentifier);
                cell.TextLabel.Text = vc.Links[indexPath.Row];
                return cell;
            }

            public override void WillDisplay(UITableView tableView, UITableViewCell cell, Foundation.NSIndexPath indexPath)
            {
                cell.BackgroundColor = CEColor.EdSlideBkg.ToUIColor();
            }

            public override void RowSelected(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                // Clears the highlight, then passes the row's text to GoToLink, so "say:", "show:"
                // and http rows act as commands and other rows as slide names.
                tableView.CellAt(indexPath).Selected = false;
                vc.GoToLink(vc.Links[indexPath.Row]);
            }
        }
        #endregion
    }
}
