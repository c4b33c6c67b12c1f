using System.Collections.Generic;
using CourseEngine.Core.Models;

namespace LANDELIN.iOS
{
    /// <summary>
    /// FlaggedQuestionsVC's btnTest and btnAudio open the tests track's TestQuestionsVC and the audio track's
    /// AudioFlashcardVC. Compiled once those screens are in the build (add this file to LANDELIN.iOS.csproj).
    /// </summary>
    public partial class FlaggedQuestionsVC
    {
        partial void OpenTest (TestSession session) => NavigationController.PushViewController (new TestQuestionsVC (session, this), true);

        partial void OpenAudio (List<QuestionV2> questions) => NavigationController.PushViewController (new AudioFlashcardVC (questions, this), true);
    }
}
