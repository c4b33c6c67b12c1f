using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The FAQ screen's course (the active course of LearnModel) and the status bar's height.
    /// </summary>
    public partial class FaqVC
    {
        /// <summary>
        /// Read on each use. ViewDidLoad and the table source take it at that moment.
        /// </summary>
        ContentV2 Course => LearnModel.Current.ActiveResource;

        /// <summary>
        /// Read on each use, so it reflects the current status bar.
        /// </summary>
        static nfloat StatusBarHeight => UIApplication.SharedApplication.StatusBarFrame.Height;
    }
}
