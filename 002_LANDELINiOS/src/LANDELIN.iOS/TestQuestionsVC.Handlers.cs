/*
 * Links the test screen to a lazily created question service over its TestSession, declares the
 * answer-feedback outlets, and wires its buttons. Answer taps go through Answer, which ignores
 * graded tests and out-of-range choices before recording the choice and redrawing with ShowSlide.
 * ClearChoiceButtons and ShowChoiceButtons reset the answer area and then fill it for the current
 * question. Scoring runs only after ConfirmGrade's alert.
 */
using System;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// What TestQuestionsVC uses beyond its own file: the session service over its TestSession, the outlets it
    /// binds, and its buttons' handlers
    /// </summary>
    public partial class TestQuestionsVC
    {
        TestQuestionService _srvc;
        /// <summary>
        /// The service is created on first use; its constructor resets every question's pending
        /// choice and numbers the questions, so _session must be set before srvc is first read.
        /// </summary>
        TestQuestionService srvc => _srvc ??= new TestQuestionService(_session);
        readonly TestApiService apisrvc = new TestApiService();
        readonly TestAlertService alertsrvc = new TestAlertService();
        UINavigationController _navController => NavigationController;

        [Outlet]
        UIView laySlideFadeInUI { get; set; }

        [Outlet]
        UILabel lblCorrectExplanation { get; set; }

        [Outlet]
        UILabel lblIncorrectExplanation { get; set; }

        [Outlet]
        UILabel lblTrueExplanation { get; set; }

        [Outlet]
        UILabel lblFalseExplanation { get; set; }

        [Outlet]
        UILabel lblFlashCardResponse { get; set; }

        public TestSession Session => _session;

        /// <summary>The web view's script results need nothing done here</summary>
        public System.Threading.Tasks.Task<int> ReceivedScriptResult(bool success, string message) => System.Threading.Tasks.Task.FromResult(0);

        void WireButtons()
        {
            _javascriptProvider = new Providers.SlideJavascriptProvider();
            var choices = new[] { btnA, btnB, btnC, btnD };
            for (int i = 0; i < choices.Length; i++)
            {
                // The index is copied so each button's handler keeps its own choice (A = 0 … D =
                // 3) rather than the shared loop variable.
                int choice = i;
                choices[i].TouchUpInside += (sender, e) => Answer(choice);
            }
            // True and False answer as choices 0 and 1.
            btnTrue.TouchUpInside += (sender, e) => Answer(0);
            btnFalse.TouchUpInside += (sender, e) => Answer(1);
            btnNext.TouchUpInside += (sender, e) => NextSlide();
            btnPrior.TouchUpInside += (sender, e) => PriorSlide();
            btnGotoStart.TouchUpInside += (sender, e) => GoToSlide(0);
            // The last question is at index Count − 1 of the session's list.
            btnGotoEnd.TouchUpInside += (sender, e) => GoToSlide(srvc.CurrentSession.Questions.Count - 1);
            btnGrade.TouchUpInside += (sender, e) => ConfirmGrade();
            btnFavorite.TouchUpInside += (sender, e) =>
            {
                if (srvc.CurrentQuestion.Bookmarked)
                    LearnModel.Current.ClearQuestionBookmark(srvc.CurrentQuestion);
                else
                    LearnModel.Current.BookmarkQuestion(srvc.CurrentQuestion);
                // The slide is redrawn so the bookmark change shows.
                ShowSlide();
            };
            btnNotes.TouchUpInside += (sender, e) => ShowNotes();
            btnHideNotes.TouchUpInside += (sender, e) => HideNotes();
            btnSaveNotes.TouchUpInside += (sender, e) =>
            {
                LearnModel.Current.SetQuestionNotes(srvc.CurrentQuestion, txvNotes.Text);
                HideNotes();
            };
            btnDeleteNotes.TouchUpInside += (sender, e) =>
            {
                LearnModel.Current.SetQuestionNotes(srvc.CurrentQuestion, null);
                txvNotes.Text = string.Empty;
                HideNotes();
            };
            btnHints.TouchUpInside += (sender, e) =>
            {
                // Tags are stripped from the hints, and missing hints become empty text; each tap
                // shows or hides the hints panel.
                lblHints.Text = System.Text.RegularExpressions.Regex.Replace(srvc.CurrentQuestion.Hints ?? "", "<[^>]+>", "");
                layHints.Hidden = !layHints.Hidden;
            };
            btnClose.TouchUpInside += (sender, e) => NavigationController.PopViewController(true);
        }

        /// <summary>Records choice i of the current question; with feedback on, shows whether it was right</summary>
        void Answer(int choice)
        {
            // Taps are ignored once the test is graded, or when the button has no option: pressing
            // D (choice 3) on a three-option question returns here because 3 >= 3.
            if (srvc.CurrentSession.IsGraded == true || choice >= srvc.CurrentQuestion.ResponseOptions.Count)
                return;
            SetAnswerChoice(choice);
            ShowSlide();
        }

        /// <summary>The answer buttons made for, and the feedback shown on, the question shown before go</summary>
        void ClearChoiceButtons()
        {
            // Every feedback label and the true/false layout are hidden, then each UIButton inside
            // laySlideFadeInUI is removed.
            lblCorrectExplanation.Hidden = lblIncorrectExplanation.Hidden = lblTrueExplanation.Hidden = lblFalseExplanation.Hidden = layTrueFalse.Hidden = true;
            foreach (var view in laySlideFadeInUI.Subviews.OfType<UIButton>().ToList())
                view.RemoveFromSuperview();
        }

        /// <summary>The fixed answer buttons A.. show the current question's options</summary>
        void ShowChoiceButtons()
        {
            var options = srvc.CurrentQuestion.ResponseOptions;
            var choices = new[] { btnA, btnB, btnC, btnD };
            for (int i = 0; i < choices.Length; i++)
            {
                // Buttons past the option count are hidden, so with two options C and D disappear.
                choices[i].Hidden = i >= options.Count;
                if (i < options.Count)
                {
                    // The label is letter plus text: 65 is 'A', so i = 2 gives "C. ".
                    choices[i].SetTitle(String.Format("{0}. {1}", (char)(i + 65), options[i].ResponseText), UIControlState.Normal);
                    choices[i].Selected = options[i].UserSelected;
                }
            }
        }

        void ConfirmGrade()
        {
            var alert = UIAlertController.Create("Score Your Test?", "Would you like to score your test now?", UIAlertControllerStyle.Alert);
            // Only "Score Test" grades; "Review Test" has no handler and simply closes the alert,
            // leaving the test open.
            alert.AddAction(UIAlertAction.Create("Score Test", UIAlertActionStyle.Destructive, (action) => GradeTest()));
            alert.AddAction(UIAlertAction.Create("Review Test", UIAlertActionStyle.Default, null));
            PresentViewController(alert, true, null);
        }
    }
}
