/*
 * Process entry point that hands control to UIKit's application run loop.
 */
using UIKit;

namespace LANDELIN.iOS
{
    public class Application
    {
        static void Main (string[] args)
        {
            UIApplication.Main (args);
        }
    }
}
