using UIKit;

namespace LANDELIN.iOS {
    public partial class ReferenceVC {
        Repo Repo => Repo.Current;

        public override void LoadView () {
            base.LoadView ();
            // the notes panel's colour, as the nib gives it
            layNotes.BackgroundColor = UIColor.White;
        }

        /// <summary>
        /// Clears the text the user selected in the page
        /// </summary>
        void ClearHTMLSelection () {
            _javascriptProvider.CallJSFunction ("clearSelection");
        }
    }
}

namespace LANDELIN.iOS.Vw {
    /// <summary>
    /// The look of the notes panel's buttons
    /// </summary>
    public static class Appearance {
        /// <summary>
        /// A button of the notes panel in edit mode: shown and enabled
        /// </summary>
        public static void SetEditModeAppearance (UIButton button) {
            button.Hidden = false;
            button.Enabled = true;
        }
    }
}

namespace LANDELIN.iOS.Controls {
    public static class ViewControllerExtensions {
        /// <summary>
        /// Closes the screen: dismisses it when presented, else pops it from its navigation controller
        /// </summary>
        public static void Dismiss (this UIViewController vc, bool animated) {
            // A presented screen is dismissed even when it also sits in a navigation controller; a
            // screen that is neither is left open.
            if (vc.PresentingViewController != null)
                vc.DismissViewController (animated, null);
            else
                vc.NavigationController?.PopViewController (animated);
        }

        /// <summary>
        /// Sets the button's least height (-1: back to its own)
        /// </summary>
        public static void SetButtonMinHeight (this UIButton button, int height) {
            // A negative height leaves the frame unchanged.
            if (height < 0)
                return;
            // CGRect is a struct, so the edited copy has to be assigned back to Frame.
            var frame = button.Frame;
            // The frame only grows: with height 44, a 30-high button becomes 44 high, and a
            // 50-high button stays at 50.
            if (frame.Height < height) {
                frame.Height = height;
                button.Frame = frame;
            }
        }
    }
}

namespace HealthFitness.Note {
    public static class NoteView {
        /// <summary>
        /// The height of the notes panel's header buttons
        /// </summary>
        public const int NoteViewHeaderButtonHeight = 44;
    }
}
