/*
 * Edits a CustomTest's settings on one screen. ViewWillAppear copies the object's unit count,
 * question count and shuffle and feedback flags into the label, text field and switches. The
 * keyboard's Done button parses the count text back into the object. Button and tap handlers wired
 * in ViewDidLoad carry the rest of the interaction. A foreground observer is added when the view
 * loads and removed only when the screen leaves its parent or is dismissed.
 */
using CourseEngine.Core.Helpers;
using CourseEngine.Core.Models;
using CoreGraphics;
using Foundation;
using System;
using UIKit;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{
    [Register("CustomTestVC")]
    public partial class CustomTestVC : UIViewController
    {
        /// <summary>
        /// The passed object is kept by reference, so edits made through this screen change the
        /// caller's instance.
        /// </summary>
        public CustomTestVC(CustomTest custom) : base()
        {
            _custom = custom;
        }

        public static int FooterHeight { get { return 50; } }
        /// <summary>
        /// Write-only; it lets another screen swap the edited object, whose values then show on the
        /// next ViewWillAppear.
        /// </summary>
        public CustomTest CustomTestObject { set { _custom = value; } }
        private static bool UserInterfaceIdiomIsPhone
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
        }

        // MARK: UIViewController

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // The returned token is kept so that ViewWillDisappear can remove this same observer.
            _foregroundObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, new Action<NSNotification>(HandleAppWillEnterForeground));
            btnCancel.UserInteractionEnabled = (true);
            btnCancel.TouchUpInside += new EventHandler(HandleCancelTouched);
            btnMc.UserInteractionEnabled = (true);
            btnMc.TouchUpInside += new EventHandler(HandleMcTouched);
            btnSelectSubjects.UserInteractionEnabled = (true);
            btnSelectSubjects.TouchUpInside += new EventHandler(HandleSelectSubjectsTouched);
            laySelectSubjects.UserInteractionEnabled = (true);
            // A tap anywhere in this area is routed to a handler as if it were a button press,
            // with the tapped view as sender and empty event args.
            laySelectSubjects.AddGestureRecognizer(new UITapGestureRecognizer(() => HandleSelectSubjectsAreaTouched(laySelectSubjects, EventArgs.Empty)));
            lblSubjects.UserInteractionEnabled = (true);
            lblSubjects.AddGestureRecognizer(new UITapGestureRecognizer(() => HandleSubjectsLabelTouched(lblSubjects, EventArgs.Empty)));
            layStatus.UserInteractionEnabled = (true);
            swFeedback.UserInteractionEnabled = (true);
            swShuffle.UserInteractionEnabled = (true);
            // The number pad has no return key, so the accessory toolbar built below supplies the
            // Done button that closes it.
            txtCount.KeyboardType = (UIKeyboardType.NumberPad);

            var customToolbar = new UIToolbar(new CGRect(0, 0, View.Frame.Width, FooterHeight));
            var _closeKeyboard = new UIBarButtonItem("Done", UIBarButtonItemStyle.Done, HideKeyboard);
            // The flexible space pushes Done to the right edge of the toolbar.
            var space = new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace, null);
            customToolbar.Items = new[] { space, _closeKeyboard };
            txtCount.InputAccessoryView = customToolbar;

            btnSelectSubjects.SetTitle(StringsHelper.Translate("PRETEST_BTN_UNITS", "Units"), UIControlState.Normal);
        }

      

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            // A unit count of 3 shows "3 Units Selected"; a count of 0 or less leaves the label
            // blank.
            lblSubjects.Text = _custom.UnitCount > 0 ? _custom.UnitCount + " Units Selected" : "";
            txtCount.Text = _custom.Count.ToString();
            swShuffle.On = _custom.Shuffle;
            swFeedback.On = _custom.Feedback;
        }

        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();

            AppSettings.CurrentOrientation = Core.Enums.Orientation.all;
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);

            // Covering this screen with another keeps the observer; only popping or dismissing the
            // screen removes it.
            if (IsMovingFromParentViewController || IsBeingDismissed)
                NSNotificationCenter.DefaultCenter.RemoveObserver(_foregroundObserver);
        }

        void HandleAppWillEnterForeground(NSNotification notification)
        {
        }

        public void HideKeyboard(object sender, EventArgs e)
        {
            HideKeyboard();
        }

        private void HideKeyboard()
        {
            View.EndEditing(true);
            // A failed parse leaves value at 0, so text such as "" or "12a" stores a count of 0
            // instead of keeping the old count.
            int.TryParse(txtCount.Text, out int value);

            _custom.Count = value;
        }

        // MARK: Properties
        private CustomTest _custom;
        private NSObject _foregroundObserver;

        // MARK: Outlets
        [Outlet]
        private UIButton btnCancel { get; set; }

        [Outlet]
        private UIButton btnMc { get; set; }

        [Outlet]
        private UIButton btnSelectSubjects { get; set; }

        [Outlet]
        private UIView laySelectSubjects { get; set; }

        [Outlet]
        private UIView layStatus { get; set; }

        [Outlet]
        private UILabel lblSubjects { get; set; }

        [Outlet]
        private UISwitch swFeedback { get; set; }

        [Outlet]
        private UISwitch swShuffle { get; set; }

        [Outlet]
        private UITextField txtCount { get; set; }
    }
}
