/*
 * Shows a graded test session's review. The score sits on top, and below it each question's text
 * with its HTML tags stripped, marked Correct or Incorrect by the question's last chosen answer.
 * TestReviewQnaVC lays its views out by hand with fixed frames in LoadView, then fills them in
 * ViewDidLoad from the session that a constructor stored. A nested table source reads the same
 * session. The two subclasses only hand a session to the protected constructor. The helpers
 * include a depth-first view search and a formatter that pours an estimation answer's digits into
 * an input mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using CoreGraphics;
using Foundation;
using UIKit;
using WebKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The graded test's review: its score and each question, right or wrong; close dismisses it
    /// </summary>
    public class TestReviewQnaVC : UIViewController
    {
        /// <summary>
        /// Set once by a constructor and read in ViewDidLoad; the table source gets the same
        /// session.
        /// </summary>
        readonly TestSession _session;

        UILabel lblScore;
        UITableView tv;
        UIButton btnClose;

        public TestReviewQnaVC(TestQuestionsVC caller) : this(caller.Session)
        {
        }

        /// <summary>
        /// Protected so the subclasses below can pass a session without a question screen.
        /// </summary>
        protected TestReviewQnaVC(TestSession session)
        {
            _session = session;
        }

        public override void LoadView()
        {
            // The frames are fixed points, not computed from the screen: the label is at y 50, the
            // table fills y 90 to 780, and the close button starts at 790.
            View = new UIView(UIScreen.MainScreen.Bounds);
            lblScore = new UILabel { Frame = new CGRect(20, 50, 350, 30) };
            btnClose = new UIButton { Frame = new CGRect(20, 790, 350, 44) };
            btnClose.SetTitle("Close", UIControlState.Normal);
            tv = new UITableView { Frame = new CGRect(0, 90, 390, 690) };
            View.AddSubview(lblScore);
            View.AddSubview(tv);
            View.AddSubview(btnClose);
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // UIKit calls LoadView before ViewDidLoad, so the label, table and button exist here.
            // An ExamScore of 80 reads "Score: 80%".
            lblScore.Text = String.Format("Score: {0}%", _session.ExamScore);
            tv.Source = new ReviewSource(_session);
            // Dismisses with animation and no completion handler.
            btnClose.TouchUpInside += (sender, e) => DismissViewController(true, null);
        }

        class ReviewSource : UITableViewSource
        {
            readonly TestSession _session;
            public ReviewSource(TestSession session) { _session = session; }

            /// <summary>
            /// One section with one row per question, in the session's order.
            /// </summary>
            public override nint RowsInSection(UITableView tableview, nint section) => _session.Questions.Count;

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                var q = _session.Questions[indexPath.Row];
                var cell = new UITableViewCell(UITableViewCellStyle.Subtitle, "Review");
                // The pattern removes every tag and keeps its inner text, and a null Html becomes
                // empty. For row 0, "<p>What is <b>2</b>?</p>" becomes "1. What is 2?".
                cell.TextLabel.Text = String.Format("{0}. {1}", indexPath.Row + 1, System.Text.RegularExpressions.Regex.Replace(q.Html ?? "", "<[^>]+>", ""));
                // The Subtitle style created above supplies this detail label. The verdict comes
                // from LearnModel.IsCorrectChoice on the question's last user choice.
                cell.DetailTextLabel.Text = LearnModel.IsCorrectChoice(q, q.Status.LastUserChoice) ? "Correct" : "Incorrect";
                return cell;
            }
        }
    }

    /// <summary>The results of a graded test (iPad): the review</summary>
    public class TestResultsVC : TestReviewQnaVC
    {
        public TestResultsVC(TestCourse course, StudySession session) : base(session.Session) { }
    }

    /// <summary>The session's review while it is taken (iPad)</summary>
    public class StudyReviewNav : TestReviewQnaVC
    {
        public StudyReviewNav(TestQuestionsVC caller, bool graded) : base(caller.Session) { }
    }

    public enum TransitionType { Fade }

    /// <summary>A fading modal presentation (iPad)</summary>
    public class GenericModalTransition : NSObject, IUIViewControllerTransitioningDelegate
    {
        public GenericModalTransition(TransitionType type) { Type = type; }
        public TransitionType Type { get; }
    }

    /// <summary>The renew button of the subscription screen; nothing is bought here</summary>
    public class ActivityIndicatorButton : UIButton
    {
        public void Purchase() { }
    }

    public class TestWebViewDelegate : WKNavigationDelegate
    {
        public string Link { get; set; }
        public List<string> Links { get; set; }
    }

    public class ResponseChart
    {
        public DateTimeOffset SessionDatetimeStart { get; set; }
    }

    /// <summary>A text view for estimation answers</summary>
    public class UIPlainTextView : UITextView
    {
        public Func<UITextView, bool> ShouldReturn { get; set; }
        public event EventHandler EditingEnded;
        public void DecorateText() { }
        /// <summary>
        /// Shows the text formatted through the mask, for example "1234" under "#.###" as "1.234".
        /// </summary>
        public void DecorateText(string mask, string text) => Text = Estimation.Estimation.parse(text, mask).ToString();
        public void UseAppInputDetails(bool use) { }
    }

    public static class TestViewExtensions
    {
        public static T FindViewInHierarchy<T>(this UIViewController vc, Func<UIView, bool> match) where T : class => vc.View.FindViewInHierarchy<T>(match);

        /// <summary>
        /// A pre-order depth-first search that returns the first view match accepts. If that view
        /// is not a T, the result is null: its subviews are not searched, and a parent call moves
        /// on to the next sibling.
        /// </summary>
        public static T FindViewInHierarchy<T>(this UIView view, Func<UIView, bool> match) where T : class
        {
            if (match(view))
                return view as T;
            foreach (var sub in view.Subviews)
            {
                var found = sub.FindViewInHierarchy<T>(match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>A plain image of the colour (images are placeholders here)</summary>
        public static UIImage ToImage(this CGColor color) => new UIImage();
    }
}

namespace Estimation
{
    /// <summary>An estimation answer, shown through its input mask ('#' a digit)</summary>
    public class Estimation
    {
        readonly string _text;
        Estimation(string text) { _text = text; }

        public static Estimation parse(string text, string mask)
        {
            // With no mask or no text, the text is kept exactly as given.
            if (string.IsNullOrEmpty(mask) || text == null)
                return new Estimation(text);
            // Only the digits are queued, so letters, spaces and punctuation in the text are
            // dropped.
            var digits = new Queue<char>(text.Where(char.IsDigit));
            var result = new System.Text.StringBuilder();
            // Each '#' takes the next digit and every other mask character is copied. Mask "##.#"
            // with text "a12 3" gives "12.3". The loop stops at the first '#' left without a
            // digit, so "#.##" with "7" gives "7.", and digits beyond the mask are ignored.
            foreach (var m in mask)
            {
                if (m == '#')
                {
                    if (digits.Count == 0) break;
                    result.Append(digits.Dequeue());
                }
                else
                    result.Append(m);
            }
            return new Estimation(result.ToString());
        }

        public override string ToString() => _text;
    }
}
