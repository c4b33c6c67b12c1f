using System.Linq;
using CourseEngine.Core.Interfaces;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    public partial class AppDelegate
    {
        /// <summary>
        /// Plays a block of the audio lists: a lesson opens its units (AudioLessonUnitsVC), a unit its narrated slides
        /// (AudioSlideVC). Pushed on the home screen's navigation controller, or, when auto-advance is on (push
        /// false), presented over the screen on top.
        /// </summary>
        public void PlayAudio (LearnBlockV2 block, bool push)
        {
            var nav = vcHome.NavigationController;
            var top = nav.TopViewController;
            // Climb to the last presented screen, since UIKit presents only from a controller that
            // is not already presenting; that screen also becomes the slides' caller when it
            // implements IRefresh.
            while (top.PresentedViewController != null)
                top = top.PresentedViewController;
            UIViewController vc;
            if (block.Children.Count > 0)
                vc = new AudioLessonUnitsVC (block, block.Children.ToList ());
            else
                vc = new AudioSlideVC (block.Slides.ToList (), top as IRefresh ?? AudioVC.Instance);
            if (push)
                nav.PushViewController (vc, true);
            else
                top.PresentViewController (vc, true, null);
        }
    }
}
