/*
 * Sets up the Study screen's table and view-mode switch once, and rebuilds its data on demand.
 * Init registers the platform helper, listens to the segment control and registers the lesson
 * cell. ViewDataReset reads the course model, sorts its lessons, groups their units and gives the
 * table a fresh source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using TinyIoC;
using UIKit;

namespace LANDELIN.iOS {
    public partial class StudyVC {
        /// <summary>
        /// Fills the Study screen from the course model: the lessons (in the chosen sort), their units and the
        /// MKTS categories' units, and joins the table to them.
        /// </summary>
        static class ViewModel {
            public static void Init (StudyVC vc) {
                // The helper is only registered when none resolves yet, so an earlier registration
                // is kept.
                if (!TinyIoCContainer.Current.CanResolve<IUI_IosUtils> ())
                    TinyIoCContainer.Current.Register<IUI_IosUtils, UI_IosUtils> ();
                // Each segment title must match a StudyViewModeTypes name exactly, or Enum.Parse
                // throws.
                vc.segment.ValueChanged += (sender, e) => vc._viewMode = Enum.Parse<StudyViewModeTypes> (vc.segment.TitleAt (vc.segment.SelectedSegment));
                vc.tv.RegisterNibForCellReuse (LessonCellView.Nib, "LessonCellView");
            }

            public static void ViewDataReset () {
                var vc = Instance;
                var model = LearnModel.Current;
                // With no active resource the list is empty and the table shows no lessons.
                IEnumerable<LearnBlockV2> lessons = model.ActiveResource?.Blocks ?? new List<LearnBlockV2> ();
                switch (vc._sortMode) {
                    case StudySortModeTypes.Readiness:
                        // Lowest readiness comes first, and ties are broken by sequence: A(50%,
                        // seq 1), B(20%, seq 3), C(20%, seq 2) sorts as C, B, A.
                        lessons = lessons.OrderBy (l => l.StudySlidesPct).ThenBy (l => l.SequenceNumber);
                        break;
                    default:
                        lessons = lessons.OrderBy (l => l.SequenceNumber);
                        break;
                }
                vc._lessons = lessons.ToList ();
                // Each lesson's units are sorted by sequence and keyed by lesson Id; ToDictionary
                // throws if two lessons share an Id.
                vc._units = vc._lessons.ToDictionary (l => l.Id, l => l.Children.OrderBy (u => u.SequenceNumber).ToList ());
                vc._mkts1Units = model.Mkts1Units;
                vc._mkts2Units = model.Mkts2Units;
                vc._mkts3Units = model.Mkts3Units;
                // A new source is built from the fields just set, then ReloadData redraws the
                // table with them.
                vc.tv.Source = new StudyTableSource (vc);
                vc.tv.ReloadData ();
            }
        }
    }
}
