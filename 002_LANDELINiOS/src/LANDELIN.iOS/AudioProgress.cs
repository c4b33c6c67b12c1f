using System;
using System.Linq;
using CourseEngine.Core.Models;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// A unit's listening progress as the audio unit cells show it: "n. name", % of its slides heard, progress,
    /// last listened, "x of y heard" and, for an MKTS unit, its category.
    /// </summary>
    public static class AudioProgress
    {
        public static void Show (LearnBlockV2 unit, UILabel title, UILabel percent, UILabel accessDate, UILabel seen, UILabel mkts, UIProgressView progress)
        {
            var slides = unit.Slides.Concat (unit.ChildSlides).ToList ();
            var heard = slides.Count (s => s.IsComplete);
            // Integer percent rounded down: 2 of 3 heard gives 66. A unit without slides shows 0
            // instead of dividing by zero.
            var pct = slides.Count == 0 ? 0 : heard * 100 / slides.Count;
            var date = unit.StudyStatus?.AudioStudyDate ?? default (DateTime);
            title.Text = $"{unit.SequenceNumber}. {unit.Name}";
            percent.Text = $"{pct}%";
            progress.Progress = pct / 100f;
            // The default DateTime means no listening date has been recorded.
            accessDate.Text = date == default (DateTime) ? "Not listened" : date.ToString ("d");
            seen.Text = $"{heard} of {slides.Count} heard";
            // A unit counts as MKTS when its parent is a top-level block whose Id starts with
            // "mkts".
            var isMktsUnit = unit.Parent != null && unit.Parent.Parent == null && unit.Parent.Id.StartsWith ("mkts");
            mkts.Hidden = !isMktsUnit;
            mkts.Text = isMktsUnit ? unit.Parent.Name : "";
        }
    }
}
