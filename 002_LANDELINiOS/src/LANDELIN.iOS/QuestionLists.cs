using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// The course as the question list and custom test screens call it (AppSettings.SelectedCourse): LearnModel's
    /// active course, its questions and its units by lesson.
    /// </summary>
    public class CourseV2
    {
        public ContentV2 Content { get; set; }

        /// <summary>The course's questions, lesson by lesson.</summary>
        public List<QuestionV2> Questions => Content.Blocks.SelectMany (b => b.AllQuestions).ToList ();

        /// <summary>The questions whose text holds every word searched for.</summary>
        public List<QuestionV2> Search (string term)
        {
            // Null separators split on any whitespace, so "heart  valve" gives ["heart", "valve"].
            // A blank term gives no words, and All over no words is true, so every question
            // matches.
            string[] words = term.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Case-insensitive substring match. A question with null text matches only when there
            // are no words.
            return Questions.Where (q => words.All (w => (q.Text ?? "").IndexOf (w, StringComparison.OrdinalIgnoreCase) >= 0)).ToList ();
        }

        public List<QuestionV2> Flagged => Questions.Where (q => q.Bookmarked).ToList ();

        /// <summary>
        /// Every unit LearnModel holds, read afresh on each call.
        /// </summary>
        public List<LearnBlockV2> GetAllUnassessedBlocks () => LearnModel.Current.Units.ToList ();

        /// <summary>
        /// One entry per top-level block, with its child blocks as the lessons.
        /// </summary>
        public List<CourseLesson> Units => Content.Blocks.Select (l => new CourseLesson { Name = l.Name, Lessons = l.Children }).ToList ();
    }

    public class CourseLesson
    {
        public string Name { get; set; }
        public List<LearnBlockV2> Lessons { get; set; }
    }

    public class ThemeHelper
    {
        public static void ApplyBackgroundColor (UIView view) => view.BackgroundColor = UIColor.White;
    }

    /// <summary>A screen listing questions that opens the flashcards on one of them.</summary>
    public interface IQuestionListScreen
    {
        void OpenFlashcards (string questionId);
    }

    /// <summary>The list screens' partial halves: their handlers and table rows.</summary>
    public partial class SearchQuestionsVC : IQuestionListScreen
    {
        public override void ViewDidAppear (bool animated)
        {
            base.ViewDidAppear (animated);
            Core.Navigation.Navigator.Screen = this;
        }

        void HandleBackTouched (object sender, EventArgs e) => NavigationController.PopViewController (true);

        void HandleSearchTextChanged (object sender, UISearchBarTextChangedEventArgs e) => Refresh ();

        public void OpenFlashcards (string questionId)
        {
            List<QuestionV2> results = Questions;
            int index = results.FindIndex (q => q.Id == questionId);
            // An id not in the list opens nothing.
            if (index >= 0)
            {
                // The index is a position in the same list FlashcardVC is given, so it points at
                // the tapped question.
                NavigationController.PushViewController (new FlashcardVC (results, this, index, false, false, true), true);
            }
        }

        private partial class SlideSearchTableSource
        {
            /// <summary>
            /// A null list shows zero rows.
            /// </summary>
            public override nint RowsInSection (UITableView tableview, nint section) => vc.Questions?.Count ?? 0;

            public override UITableViewCell GetCell (UITableView tableView, Foundation.NSIndexPath indexPath) => QuestionCell.Create (cellIdentifier, vc.Questions[indexPath.Row], null);
        }
    }

    public partial class FlaggedQuestionsVC : IQuestionListScreen
    {
        public override void ViewDidAppear (bool animated)
        {
            base.ViewDidAppear (animated);
            Core.Navigation.Navigator.Screen = this;
        }

        void HandleBackTouched (object sender, EventArgs e) => NavigationController.PopViewController (true);

        void HandleTestTouched (object sender, EventArgs e) => NavigationController.PushViewController (new TestQuestionsVC (CreateTest (), this), true);

        void HandleAudioTouched (object sender, EventArgs e) => NavigationController.PushViewController (new AudioFlashcardVC (Questions, this), true);

        /// <summary>A test session holding the flagged questions of the course, made as a lesson's test is (TestSessions),
        /// so its score and history are kept with the lesson of the first flagged question.</summary>
        public TestSession CreateTest ()
        {
            List<QuestionV2> flagged = Questions;
            // Needs at least one flagged question, and a block of the active resource that holds
            // the first one. Otherwise First or flagged[0] throws.
            LearnBlockV2 lesson = LearnModel.Current.ActiveResource.Blocks.First (l => l.AllQuestions.Contains (flagged[0]));
            // The count covers all flagged questions, even those from other lessons.
            TestSession session = TestSessions.Create (lesson, new TestOptions { Id = lesson.Id, QuestionCount = flagged.Count, Folders = new List<LearnBlockV2> { lesson } }, false);
            // Replaces whatever questions the session picked with the flagged list, in its order.
            session.Questions = flagged;
            return session;
        }

        public void OpenFlashcards (string questionId)
        {
            List<QuestionV2> flagged = Questions;
            int index = flagged.FindIndex (q => q.Id == questionId);
            if (index >= 0)
            {
                NavigationController.PushViewController (new FlashcardVC (flagged, this, index, true, false, false), true);
            }
        }

        private partial class SlideBookmarksTableSource
        {
            public override nint RowsInSection (UITableView tableview, nint section) => vc.Questions?.Count ?? 0;

            public override UITableViewCell GetCell (UITableView tableView, Foundation.NSIndexPath indexPath) => QuestionCell.Create (cellIdentifier, vc.Questions[indexPath.Row], null);
        }
    }

    public partial class QuestionNotesVC
    {
        /// <summary>The questions that have notes.</summary>
        public List<QuestionV2> Noted => Questions.Where (q => q.Status.HasNotes).ToList ();

        /// <summary>
        /// index is a row of Noted. Noted is rebuilt on each read, so it matches the table only
        /// while no note has changed in between.
        /// </summary>
        void OpenFlashcards (int index)
        {
            NavigationController.PushViewController (new FlashcardVC (Noted, this, index, false, true, false), true);
        }
    }

    static class QuestionCell
    {
        /// <summary>A row: the question's text, and its note or its unit.</summary>
        public static UITableViewCell Create (string identifier, QuestionV2 question, string detail)
        {
            var cell = new UITableViewCell (UITableViewCellStyle.Subtitle, identifier);
            cell.TextLabel.Text = question.Text;
            // With no detail, the row shows the question's unit.
            cell.DetailTextLabel.Text = detail ?? question.ParentName;
            return cell;
        }
    }
}

namespace LANDELIN.Core.Enums
{
    /// <summary>The orientations a screen allows</summary>
    public enum Orientation { portrait, landscape, all }
}

namespace LANDELIN.Core.Navigation
{
    /// <summary>Follows the app's links: app://jump?question=ID opens the shown list's flashcards at that question.</summary>
    public class Navigator
    {
        public static LANDELIN.iOS.IQuestionListScreen Screen { get; set; }

        public void HandleHyperlink (Uri uri)
        {
            // Links with any other scheme or host are ignored, as are all links while no list
            // screen has appeared.
            if (uri.Scheme != "app" || uri.Host != "jump" || Screen == null)
                return;
            // "?question=Q%2017" splits into ["question", "Q%2017"] and opens "Q 17". The key is
            // not checked. A query with a second '=' splits into more than two parts and is
            // ignored.
            string[] query = uri.Query.TrimStart ('?').Split ('=');
            if (query.Length == 2)
            {
                Screen.OpenFlashcards (Uri.UnescapeDataString (query[1]));
            }
        }
    }
}
