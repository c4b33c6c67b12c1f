using System.Linq;
using CourseEngine.Core.Models;

namespace LANDELIN.iOS
{
    public partial class AppDelegate
    {
        /// <summary>
        /// Plays a block of the audio list: a lesson opens its units (AudioLessonUnitsVC), a unit opens the narrated
        /// slides (AudioSlideVC) over its slides; pushed on the tab bar's navigation controller, or shown in place
        /// of the top screen when auto-advance is on (push false).
        /// </summary>
        public void PlayAudio (LearnBlockV2 block, bool push)
        {
            var nav = vcHome.NavigationController;
            var caller = nav.TopViewController as CourseEngine.Core.Interfaces.IRefresh ?? AudioVC.Instance;
            UIKit.UIViewController vc;
            if (block.Children.Count > 0)
                vc = new AudioLessonUnitsVC (block, block.Children.ToList ());
            else
                vc = new AudioSlideVC (block.Blocks.ToList (), caller);
            if (push)
                nav.PushViewController (vc, true);
            else
                nav.ViewControllers = nav.ViewControllers.Take (nav.ViewControllers.Length - 1).Append (vc).ToArray ();
        }
    }
}
