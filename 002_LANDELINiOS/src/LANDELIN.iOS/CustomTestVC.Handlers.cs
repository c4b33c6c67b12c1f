/*
 * Links the custom test screen with its unit picker. `CustomTestVC` owns `_custom`. It passes a
 * copy of the chosen units to `SelectUnitsVC`, which toggles membership by unit `Id` and writes
 * the list back through `SelectedUnits` when Back is pressed. That setter stores the units and
 * their ids and saves through `LearnModel`. Starting the test saves the shuffle and feedback
 * switches first, then refuses with an alert when no units are chosen, and otherwise builds a
 * `TestSession` and pushes the question screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// CustomTestVC's handlers: choosing units (SelectUnitsVC), starting the test, cancelling
    /// </summary>
    public partial class CustomTestVC
    {
        /// <summary>The units chosen in SelectUnitsVC, written back to the custom test and saved</summary>
        public List<LearnBlockV2> SelectedUnits
        {
            // Null units read as a new empty list on each access, so adding to that list does not
            // change `_custom`.
            get => _custom.Units ?? new List<LearnBlockV2>();
            set
            {
                _custom.Units = value;
                // `FolderIdentifiers` is rebuilt from the units' ids on every assignment; `value`
                // must not be null.
                _custom.FolderIdentifiers = value.Select(u => u.Id).ToList();
                Save();
            }
        }

        /// <summary>The session the last start built</summary>
        public TestSession Session { get; private set; }

        void Save()
        {
            // `_custom` is registered with `LearnModel` only when it is not already the saved
            // test, then it is always saved.
            if (LearnModel.Current.SavedCustomTest != _custom)
                LearnModel.Current.SetCustomTest(_custom);
            LearnModel.Current.SaveCustomTest();
        }

        void HandleCancelTouched(object sender, EventArgs e)
        {
            NavigationController.PopViewController(true);
        }

        void HandleMcTouched(object sender, EventArgs e)
        {
            HideKeyboard();
            // The switches are saved before the empty check, so they persist even when the alert
            // blocks the start.
            _custom.Shuffle = swShuffle.On;
            _custom.Feedback = swFeedback.On;
            Save();
            if (SelectedUnits.Count == 0)
            {
                var alert = UIAlertController.Create("No Units Selected", "Select the units to test first.", UIAlertControllerStyle.Alert);
                alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, null));
                PresentViewController(alert, true, null);
                return;
            }
            // A null session leaves the user on this screen without a message.
            Session = TestSessions.Create(_custom);
            if (Session == null)
                return;
            NavigationController.PushViewController(new TestQuestionsVC(Session), true);
        }

        void HandleSelectSubjectsTouched(object sender, EventArgs e)
        {
            HideKeyboard();
            // Passes a copy, so toggling in the picker does not touch `_custom` until Back writes
            // it back.
            NavigationController.PushViewController(new SelectUnitsVC(this) { SelectedUnits = new List<LearnBlockV2>(SelectedUnits) }, true);
        }

        void HandleSelectSubjectsAreaTouched(object sender, EventArgs e) => HandleSelectSubjectsTouched(sender, e);

        void HandleSubjectsLabelTouched(object sender, EventArgs e) => HandleSelectSubjectsTouched(sender, e);
    }

    /// <summary>
    /// SelectUnitsVC's list of the course's units (checkmarks) and its Back and Clear
    /// </summary>
    public partial class SelectUnitsVC
    {
        void HandleBackTouched(object sender, EventArgs e)
        {
            // Back always writes the list back, which triggers a save even when nothing changed.
            _caller.SelectedUnits = _selectedUnits;
            NavigationController.PopViewController(true);
        }

        void HandleClearTouched(object sender, EventArgs e)
        {
            _selectedUnits.Clear();
            ShowSelection();
        }

        void Toggle(LearnBlockV2 unit)
        {
            // Units match by `Id`, not by reference. `RemoveAll` drops every entry with that id,
            // duplicates included.
            if (_selectedUnits.Any(u => u.Id == unit.Id))
                _selectedUnits.RemoveAll(u => u.Id == unit.Id);
            else
                _selectedUnits.Add(unit);
            ShowSelection();
        }

        void ShowSelection()
        {
            // The label shows the count, e.g. "3 Selected"; a table reload refreshes the
            // checkmarks.
            lblSubjects.Text = _selectedUnits.Count <= 0 ? "0 Selected" : _selectedUnits.Count + " Selected";
            tv.ReloadData();
        }

        private partial class UnitsTableSource
        {
            public override nint RowsInSection(UITableView tableview, nint section) => vc.Lessons.Count;

            public override UITableViewCell GetCell(UITableView tableView, Foundation.NSIndexPath indexPath)
            {
                var unit = vc.Lessons[indexPath.Row];
                // Reuses a queued cell when one exists; otherwise it creates one with the same
                // identifier.
                var cell = tableView.DequeueReusableCell(cellIdentifier) ?? new UITableViewCell(UITableViewCellStyle.Default, cellIdentifier);
                cell.TextLabel.Text = String.Format("{0}. {1}", unit.SequenceNumber, unit.Name);
                // The checkmark shows when any selected unit has this row's `Id`.
                cell.Accessory = vc._selectedUnits.Any(u => u.Id == unit.Id) ? UITableViewCellAccessory.Checkmark : UITableViewCellAccessory.None;
                return cell;
            }
        }
    }
}
