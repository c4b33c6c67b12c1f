/*
 * Holds the learning state for the active profile as a lazily created singleton. It keeps a flat
 * list of learn blocks (_folders), the content resources, per-block study, reference and test
 * statuses, and three showcase category blocks keyed by the MKTS ids. StartModel creates the
 * lists, loads courses, adds any missing showcase blocks and then rolls slide counts up into
 * lesson and category percentages. The public update methods change a slide, question or test
 * session, publish progress messages through MessagingCenter keyed by block ids, and write the
 * changed object to a file in the profile folder through the virtual file system. Most methods
 * read _folders, _studyStatuses or _activeContent directly, so StartModel must have run first, and
 * StopModel drops the singleton so the next Current call builds a fresh one.
 */
using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CourseEngine.Core
{
    public partial class LearnModel
    {
        /// <summary>
        /// Shared instance behind Current; StopModel sets it back to null.
        /// </summary>
        static LearnModel _current;
        List<ContentV2> _resources;
        /// <summary>
        /// Content whose Blocks every ClearAll method walks, so it must be set before any of them
        /// runs.
        /// </summary>
        ContentV2 _activeContent;
        string _activeProfile;
        /// <summary>
        /// Every learn block in one flat list; the tree is carried by each block's Parent, ParentId
        /// and Children, and blocks with no Parent act as the root categories or courses.
        /// </summary>
        List<LearnBlockV2> _folders;
        List<string> _addressBook;
        /// <summary>
        /// Per-block sets of unseen ids; the seen-count methods remove ids from these and then save
        /// the matching status.
        /// </summary>
        List<BlockStudyStatusV2> _studyStatuses;
        List<BlockReferenceStatusV2> _refStatuses;
        List<BlockTestStatusV2> _testStatuses;
        /// <summary>
        /// The three showcase category blocks, found or created by ApplyPatchV1, with the last exam
        /// score UpdateTestSession recorded for each.
        /// </summary>
        LearnBlockV2 _mkts1Lesson;
        LearnBlockV2 _mkts2Lesson;
        LearnBlockV2 _mkts3Lesson;
        bool _migrated;
        int _mkts1TestScore;
        int _mkts2TestScore;
        int _mkts3TestScore;
        CustomTest _customTest;
        IVirtualFileSystem _fileHelper;
        AppletItem _applet;
        /// <summary>
        /// Guards the first creation of _current.
        /// </summary>
        static readonly object locker = new object();

        /// <summary>
        /// Protected, so instances come only through Current; the four get-only unit lists are
        /// created once here and last as long as the instance.
        /// </summary>
        protected LearnModel()
        {
            Units = new List<LearnBlockV2>();
            Mkts1Units = new List<LearnBlockV2>();
            Mkts2Units = new List<LearnBlockV2>();
            Mkts3Units = new List<LearnBlockV2>();
        }

        // Singleton instance
        public static LearnModel Current
        {
            // Double-checked creation: the unlocked null test skips the lock on every later read,
            // and the second test inside the lock keeps two threads from both building an
            // instance.
            get
            {
                if (_current == null)
                {
                    lock (locker)
                        if (_current == null)
                            _current = new LearnModel();
                }
                return _current;
            }
        }
        public ContentV2 ActiveResource => _activeContent;
        public string ActiveProfile => _activeProfile;
        public List<ContentV2> Resources => _resources;
        /// <summary>
        /// Returns the same list as _folders, which holds every block and not only lessons.
        /// </summary>
        public List<LearnBlockV2> Lessons => _folders;
        public List<LearnBlockV2> Units { get; }
        public CustomTest SavedCustomTest => _customTest;
        public LearnBlockV2 Mkts1Lesson => _mkts1Lesson;
        public LearnBlockV2 Mkts2Lesson => _mkts2Lesson;
        public LearnBlockV2 Mkts3Lesson => _mkts3Lesson;
        public List<LearnBlockV2> Mkts1Units { get; }
        public List<LearnBlockV2> Mkts2Units { get; }
        public List<LearnBlockV2> Mkts3Units { get; }

        /// <summary>
        /// Order matters here: the file helper must be set before any save, both lists are new and
        /// empty when LoadCourses runs, ApplyPatchV1 adds the showcase blocks before
        /// RollupCourseStats so the rollup includes them, and the rollup runs last because it reads
        /// _studyStatuses and _folders.
        /// </summary>
        public void StartModel()
        {
            _fileHelper = VirtualFileSystem.Current;

            _folders = new List<LearnBlockV2>();
            _resources = new List<ContentV2>();
            LoadCourses();

            // Both resets hand the same root blocks that have an audience to UpdateLearnBlocks on
            // a background task, so StartModel continues without waiting for them.
            ResetStudyProgress();
            ResetTestProgress();
            ApplyPatchV1();
            RollupCourseStats();
        }

        /// <summary>
        /// After this, the next Current call builds a new instance; a caller still holding this one
        /// keeps its lists but has a null file helper for its saves.
        /// </summary>
        public void StopModel()
        {
            _current = null;
            _fileHelper = null;
        }

        private void RollupCourseStats()
        {
            //  Calculate unit completion and add to lesson
            foreach (var stat in _studyStatuses.Where(s => s.CourseId != null))
            {
                // Picks the first block holding a slide whose Entry.BlockId matches the status's
                // block and copies that block's StudySlidesPct onto the status; a status with no
                // such block keeps its old value.
                var lesson = _folders.FirstOrDefault(f => f.Slides.FirstOrDefault(b => b.Entry.BlockId == stat.BlockId) != null);
                
                if (lesson != null)
                    stat.CompletedPct = lesson.StudySlidesPct;
            }

            //  Roll topics into their lesson stats
            foreach (var course in _resources)
            {
                // Resources with no Audience are skipped, so their root blocks keep their
                // Completed flag unchanged.
                if (course.Audience == null)
                    continue;
                var lessons = _folders.Where(f => f.Parent == null && f.CourseId == course.CourseId);

                foreach (var lesson in lessons)
                {
                    int completedPct = lesson.StudySlidesPct;

                    // A message goes out only when completion crosses 100 in either direction
                    // against the stored flag, for example 100 with Completed false or 90 with
                    // Completed true; a steady state sends nothing.
                    if (completedPct == 100 && !lesson.Completed)
                    {
                        MessagingCenter.Current.Send<string>(lesson.Id, "UnitComplete");
                    }
                    else if (completedPct < 100 && lesson.Completed)
                    {
                        MessagingCenter.Current.Send<string>(lesson.Id, "UnitComplete");
                    }

                    // Set after the check, so the next rollup compares against this result.
                    lesson.Completed = completedPct == 100;
                }
            }

            //  Calculate reference completion and add to category
            foreach (var course in _resources)
            {
                // Unlike the pass above, this one also covers resources with no Audience.
                var allLessons = _folders.Where(f => f.Parent == null && f.CourseId == course.CourseId);

                foreach (var lesson in allLessons)
                {
                    lesson.ReferenceSlidesCompletionPct = lesson.ReferenceSlidesPct;
                }
            }

            //  Update showcase lesson stats
            foreach (var lesson in _folders.Where(f => f.CourseId == Constants.Capabilities.MKTS1_ID || f.CourseId == Constants.Capabilities.MKTS2_ID || f.CourseId == Constants.Capabilities.MKTS3_ID))
            {
                // For each block in any of the three showcase courses, each child's share of the
                // block's slides weights that child's completion, and the weighted part is added
                // onto the block's current CompletedPct and ReferenceSlidesCompletionPct instead
                // of replacing them.
                int pct = 0;
                int slides = lesson.StudySlides;
                int refslides = lesson.ReferenceSlides;
                if (lesson.Children.Sum(   c => c.ReferenceSlides  )>0) // check for when -we're on a lesson description with no units
                {
                    foreach (var unit in lesson.Children)
                    {

                        // Example: 40 study slides on the block and 10 on the unit give pct 25,
                        // and a unit at 80 percent then adds 25 * 80 / 100 = 20 to CompletedPct. A
                        // block with no study slides adds nothing.
                        pct = slides == 0 ? 0 : (int)(100 * (double)unit.StudySlides / (double)slides);
                        lesson.CompletedPct = lesson.CompletedPct + (pct * unit.CompletedPct) / 100;

                        // Same weighting for reference slides, with the block's own
                        // ReferenceSlides count as the divisor.
                        pct = (int)(100 * (double)unit.ReferenceSlides / (double)refslides);
                        lesson.ReferenceSlidesCompletionPct = lesson.ReferenceSlidesCompletionPct + (pct * unit.ReferenceSlidesCompletionPct) / 100;
                    }
                }
            }
        }

        private void RollupCourseTestStats()
        {
        }

        /// <summary>
        /// Places a finished test into the block's five-slot history, stores the derived score on
        /// the block and in its root category's ExamScores, and saves the block. The block is found
        /// by Id and must also have a BlockId equal to history.BlockId; otherwise nothing changes.
        /// </summary>
        public void UpdateTestHistory(TestHistory history)
        {
            var lesson = _folders.FirstOrDefault(l => l.Id == history.BlockId);
            if (lesson != null && lesson.BlockId == history.BlockId)
            {
                // Only the first five entries are scanned, and a match pushes the counter past 5
                // so later entries are ignored. A history whose Id is absent and one that matches
                // slot 0 both leave tHistLoc at 0.
                int tHistLoc = 0;
                int counter = 0;
                foreach (var testHistory in lesson.TestHistory)
                {
                    if (counter < 5)
                    {
                        if (testHistory.Id == history.Id)
                        {
                            tHistLoc = counter;
                            counter = 6;
                        }
                    }
                    counter++; 
                }
                TestHistory newHist;
                // Cases 0 to 3 shift slots tHistLoc through 3 down one place, drop the old slot 4
                // (it is parked in newHist and then overwritten), and write the new history at
                // tHistLoc; case 4 only overwrites slot 4. With tHistLoc 2, for example, old slots
                // 2 and 3 move to 3 and 4. TestHistory needs at least five entries.
                switch (tHistLoc)
                {
                    case 0:
                        newHist = lesson.TestHistory[4];
                        lesson.TestHistory[4] = lesson.TestHistory[3];
                        lesson.TestHistory[3] = lesson.TestHistory[2];
                        lesson.TestHistory[2] = lesson.TestHistory[1];
                        lesson.TestHistory[1] = lesson.TestHistory[0];
                        lesson.TestHistory[0] = newHist;
                        tHistLoc = 0;
                        lesson.TestHistory[tHistLoc] = history;
                        break;
                    case 1:
                        newHist = lesson.TestHistory[4];
                        lesson.TestHistory[4] = lesson.TestHistory[3];
                        lesson.TestHistory[3] = lesson.TestHistory[2];
                        lesson.TestHistory[2] = lesson.TestHistory[1];
                        lesson.TestHistory[1] = newHist;
                        tHistLoc = 1;
                        lesson.TestHistory[tHistLoc] = history;
                        break;
                    case 2:
                        newHist = lesson.TestHistory[4];
                        lesson.TestHistory[4] = lesson.TestHistory[3];
                        lesson.TestHistory[3] = lesson.TestHistory[2];
                        lesson.TestHistory[2] = newHist;
                        tHistLoc = 2;
                        lesson.TestHistory[tHistLoc] = history;
                        break;
                    case 3:
                        newHist = lesson.TestHistory[4];
                        lesson.TestHistory[4] = lesson.TestHistory[3];
                        lesson.TestHistory[3] = newHist;
                        tHistLoc = 3;
                        lesson.TestHistory[tHistLoc] = history;
                        break;
                    case 4:
                        lesson.TestHistory[tHistLoc] = history;
                        break;
                }
                int lockState = lesson.LockState;
                int score;
                // Lock states 9 and 99 snap the score down to a multiple of 99 by integer
                // division, so 98.6 gives 0 and 99.2 gives 99. Other states round to the nearest
                // whole number with Math.Round's default to-even rule, so 72.5 gives 72.
                if (lockState == 9 || lockState == 99)
                    score = ((int)lesson.TestHistory[0].Score / 99) * 99;
                else
                    score = (int)Math.Round(lesson.TestHistory[0].Score);

                //  Roll into course stats
                lesson.ExamScore = score;
                // Walks up to the root block, so the score lands in the top-level ExamScores map
                // keyed by this block's Id and replaces any earlier entry for it.
                LearnBlockV2 category = lesson;
                while (category.Parent != null)
                    category = category.Parent;
                category.ExamScores[lesson.Id] = score;
                SaveLearnBlockToDisk(lesson);
            }
        }

        /// <summary>
        /// Each bookmark and note setter checks the item's kind with the matching Is...Slide test,
        /// changes one flag or note, and saves only that item's status; an item failing the test is
        /// left untouched.
        /// </summary>
        public void BookmarkSlide(SlideV2 slide)
        {
            if (IsStudySlide(slide))
            {
                slide.Bookmarked = true;
                SaveSlideStatusToDisk(slide);
            }
        }
        public void BookmarkReference(ReferenceV2 reference)
        {
            if (IsReferenceSlide(reference))
            {
                reference.Bookmarked = true;
                SaveReferenceStatusToDisk(reference);
            }
        }
        public void BookmarkQuestion(QuestionV2 question)
        {
            if (IsFlashcardSlide(question))
            {
                question.Bookmarked = true;
                SaveQuestionStatusToDisk(question);
            }
        }

        /// <summary>
        /// Mirrors BookmarkSlide with the flag cleared.
        /// </summary>
        public void ClearSlideBookmark(SlideV2 slide)
        {
            if (IsStudySlide(slide))
            {
                slide.Bookmarked = false;
                SaveSlideStatusToDisk(slide);
            }
        }
        public void ClearReferenceBookmark(ReferenceV2 reference)
        {
            if (IsReferenceSlide(reference))
            {
                reference.Bookmarked = false;
                SaveReferenceStatusToDisk(reference);
            }
        }
        public void ClearQuestionBookmark(QuestionV2 question)
        {
            if (IsFlashcardSlide(question))
            {
                question.Bookmarked = false;
                SaveQuestionStatusToDisk(question);
            }
        }
        /// <summary>
        /// Blocks are handled in parallel, and each touches only its own slides and child slides;
        /// one SaveStatusesToDisk call afterwards writes every change at once.
        /// </summary>
        public void ClearAllSlideBookmarks()
        {
            Parallel.ForEach(_activeContent.Blocks, (block) =>
            {
                foreach (var slide in block.Slides)
                {
                    slide.Bookmarked = false;
                }
                foreach (var slide in block.ChildSlides)
                {
                    slide.Bookmarked = false;
                }
            });
            SaveStatusesToDisk();
        }
        /// <summary>
        /// Same parallel pass as ClearAllSlideBookmarks, over references and child references.
        /// </summary>
        public void ClearAllReferenceBookmarks()
        {
            Parallel.ForEach(_activeContent.Blocks, (block) =>
            {
                foreach (var reference in block.References)
                {
                    reference.Bookmarked = false;
                }
                foreach (var reference in block.ChildReferences)
                {
                    reference.Bookmarked = false;
                }
            });
            SaveStatusesToDisk();
        }
        public void ClearAllQuestionBookmarks()
        {
            Parallel.ForEach(_activeContent.Blocks, (block) =>
            {
                foreach (var question in block.AllQuestions)
                {
                    question.Bookmarked = false;
                }
            });
            SaveStatusesToDisk();
        }

        /// <summary>
        /// Stores the text as given, so passing null also clears a single note.
        /// </summary>
        public void SetSlideNotes(SlideV2 slide, string notes)
        {
            if (IsStudySlide(slide))
            {
                slide.Note = notes;
                SaveSlideStatusToDisk(slide);
            }
        }
        /// <summary>
        /// Sets every note on slides and child slides to null rather than to an empty string, then
        /// saves once.
        /// </summary>
        public void ClearAllSlideNotes()
        {
            Parallel.ForEach(_activeContent.Blocks, (block) =>
            {
                foreach (var slide in block.Slides)
                {
                    slide.Note = null;
                }
                foreach (var slide in block.ChildSlides)
                {
                    slide.Note = null;
                }
            });
            SaveStatusesToDisk();
        }
        public void SetReferenceNotes(ReferenceV2 slide, string notes)
        {
            if (IsReferenceSlide(slide))
            {
                slide.Note = notes;
                SaveReferenceStatusToDisk(slide);
            }
        }
        public void ClearAllReferenceNotes()
        {
            Parallel.ForEach(_activeContent.Blocks, (block) =>
            {
                foreach (var reference in block.References)
                {
                    reference.Note = null;
                }
                foreach (var reference in block.ChildReferences)
                {
                    reference.Note = null;
                }
            });
            SaveStatusesToDisk();
        }
        public void SetQuestionNotes(QuestionV2 slide, string notes)
        {
            if (IsFlashcardSlide(slide))
            {
                slide.Note = notes;
                SaveQuestionStatusToDisk(slide);
            }
        }
        public void ClearAllQuestionNotes()
        {
            Parallel.ForEach(_activeContent.Blocks, (block) =>
            {
                foreach (var question in block.AllQuestions)
                {
                    question.Note = null;
                }
            });
            SaveStatusesToDisk();
        }

        /// <summary>
        /// Marks a study slide seen, saves its block's study status and, for blocks at TOC level 4,
        /// publishes progress up the tree. A status for the slide's block must exist in
        /// _studyStatuses.
        /// </summary>
        public void UpdateSlideSeenCount(SlideV2 slide, bool updateUnseen)
        {
            if (IsStudySlide(slide))
            {
                var status = _studyStatuses.FirstOrDefault(s => s.BlockId == slide.BlockId);
                // With updateUnseen true, a slide already gone from UnseenSlideIds returns here,
                // so a repeat view saves nothing and sends no messages; with false the removal is
                // skipped and the status is still saved and progress sent again.
                if (updateUnseen)
                {
                    if (status.UnseenSlideIds.Contains(slide.SlideId))
                        status.UnseenSlideIds.Remove(slide.SlideId);
                    else
                        return;
                }
                SaveStudyStatusToDisk(status);
                var block = _folders.FirstOrDefault(f => f.Id == slide.BlockId);
                var rules = _activeContent.Rules;

                // Only TOC level 4 blocks publish anything. A great-grandparent that is not an
                // exam also triggers UpdateBlockStudyStatus, which sends its own messages and
                // saves the status a second time.
                if (block.Summary.TocLevel == 4)
                {
                    //  Exam starts at the course level
                    //  _studyStatuses are at the TOC 3 unit level

                    if (block.Parent.Parent.Parent != null && !block.Parent.Parent.Parent.IsExam)
                        UpdateBlockStudyStatus(status);

                    // When study progress is shown, the block's Completed flag follows whether any
                    // unseen slides remain. StudyProgressCourse goes to the great-grandparent id,
                    // then StudyProgress goes to the block, its grandparent and its
                    // great-grandparent; otherwise only the block is told. The block needs three
                    // ancestors for these Parent chains.
                    if (rules.ShowStudyProgress)
                    {
                        if (block.Summary.TocLevel == 4)
                        {
                            MessagingCenter.Current.Send<string>(block.Parent.Parent.ParentId, "StudyProgressCourse");
                            block.Completed = status.UnseenSlideIds.Count == 0;
                            MessagingCenter.Current.Send<string>(block.Id, "StudyProgress");
                            MessagingCenter.Current.Send<string>(block.Parent.ParentId, "StudyProgress");
                            MessagingCenter.Current.Send<string>(block.Parent.Parent.ParentId, "StudyProgress");

                        }
                    }
                    else
                    {
                        MessagingCenter.Current.Send<string>(block.Id, "StudyProgress");
                    }
                }
            }
        }
        /// <summary>
        /// Audio variant: removes the id from UnseenAudioSlideIds and leaves the messages and the
        /// save to UpdateBlockStudyStatus. The early return for an already-seen slide works as in
        /// UpdateSlideSeenCount.
        /// </summary>
        public void UpdateAudioSlideSeenCount(SlideV2 slide, bool updateUnseen)
        {
            if (IsAudioStudySlide(slide))
            {
                var status = _studyStatuses.FirstOrDefault(s => s.BlockId == slide.BlockId);
                if (updateUnseen)
                {
                    if (status.UnseenAudioSlideIds.Contains(slide.SlideId))
                        status.UnseenAudioSlideIds.Remove(slide.SlideId);
                    else
                        return;
                }
                UpdateBlockStudyStatus(status);
            }
        }

        /// <summary>
        /// Reference counterpart: the messages and a background save go through
        /// UpdateBlockReferenceStatus.
        /// </summary>
        public void UpdateReferenceSeenCount(ReferenceV2 slide, bool updateUnseen)
        {
            if (IsReferenceSlide(slide))
            {
                var status = _refStatuses.FirstOrDefault(s => s.BlockId == slide.BlockId);
                if (updateUnseen)
                {
                    if (status.UnseenSlideIds.Contains(slide.SlideId))
                        status.UnseenSlideIds.Remove(slide.SlideId);
                    else
                        return;
                }
                UpdateBlockReferenceStatus(status);
            }
        }
        public void UpdateAudioReferenceSeenCount(ReferenceV2 slide, bool updateUnseen)
        {
            if (IsAudioReferenceSlide(slide))
            {
                var status = _refStatuses.FirstOrDefault(s => s.BlockId == slide.BlockId);
                if (updateUnseen)
                {
                    if (status.UnseenAudioSlideIds.Contains(slide.SlideId))
                        status.UnseenAudioSlideIds.Remove(slide.SlideId);
                    else
                        return;
                }
                UpdateBlockReferenceStatus(status);
            }
        }

        /// <summary>
        /// Flashcards are tracked by QuestionId in UnseenFlashcardIds on the study status, not in a
        /// separate status list.
        /// </summary>
        public void UpdateFlashcardSeenCount(QuestionV2 slide, bool updateUnseen)
        {
            if (IsFlashcardSlide(slide))
            {
                var status = _studyStatuses.FirstOrDefault(s => s.BlockId == slide.BlockId);
                if (updateUnseen)
                {
                    if (status.UnseenFlashcardIds.Contains(slide.QuestionId))
                        status.UnseenFlashcardIds.Remove(slide.QuestionId);
                    else
                        return;
                }
                UpdateBlockStudyStatus(status);
            }
        }

        public void UpdateAudioFlashcardSeenCount(QuestionV2 slide, bool updateUnseen)
        {
            if (IsAudioFlashcardSlide(slide))
            {
                var status = _studyStatuses.FirstOrDefault(s => s.BlockId == slide.BlockId);
                if (updateUnseen)
                {
                    if (status.UnseenAudioFlashcardIds.Contains(slide.QuestionId))
                        status.UnseenAudioFlashcardIds.Remove(slide.QuestionId);
                    else
                        return;
                }
                UpdateBlockStudyStatus(status);
            }
        }

        /// <summary>
        /// Copies a session's totals onto its assessment block and root category, refreshes
        /// showcase state for the MKTS ids, publishes TestProgress, and finally applies the
        /// optional history. The assessment block and the root category whose Id is
        /// session.CourseId must both exist.
        /// </summary>
        public void UpdateTestSession(TestSession session, TestHistory history = null)
        {
            var block = _folders.FirstOrDefault(f => f.Id == session.AssessmentUnitId);
            block.TestSlidesTotal = session.SlideCount;
            block.ExamScore = session.ExamScore;
            block.TestCompleted = session.IsComplete;
            var categories = _folders.Where(f => f.Parent == null);
            var category = categories.FirstOrDefault(c => c.Id == session.CourseId);
            category.ExamScores[session.AssessmentUnitId] = session.ExamScore;
            LearnBlockV2 course = null;
            if (category.Id == Constants.Capabilities.MKTS3_ID)
            {
                // StopModel clears the matrix singleton, so the following Current returns a new
                // instance that rebuilds from the MKTS3 course folder.
                MatrixModel.Current.StopModel();
                MatrixModel.Current.StartModel(Constants.Capabilities.MKTS3_ID);
            }
            // Only completed sessions change completion. Each showcase block takes the exam score,
            // copies the category's TestCompleted into Completed and is saved. An old-hire
            // category copies TestCompleted into Completed with no save here. Any other category
            // picks its parent for the course-level message.
            if (session.IsComplete)
            {
                if (category.Id == Constants.Capabilities.MKTS1_ID)
                {
                    _mkts1Lesson.ExamScore = session.ExamScore;
                    _mkts1TestScore = session.ExamScore;
                    _mkts1Lesson.Completed = category.TestCompleted;
                    SaveLearnBlockToDisk(_mkts1Lesson);   // save the lesson
                } else if (category.Id == Constants.Capabilities.MKTS2_ID)
                {
                    _mkts2Lesson.ExamScore = session.ExamScore;
                    _mkts2TestScore = session.ExamScore;
                    _mkts2Lesson.Completed = category.TestCompleted;
                    SaveLearnBlockToDisk(_mkts2Lesson);   // save the lesson
                } else if (category.Id == Constants.Capabilities.MKTS3_ID)
                {
                    _mkts3Lesson.ExamScore = session.ExamScore;
                    _mkts3TestScore = session.ExamScore;
                    _mkts3Lesson.Completed = category.TestCompleted;
                    SaveLearnBlockToDisk(_mkts3Lesson);   // save the lesson
                }
                else if (category.IsOldHire)
                {
                    category.Completed = category.TestCompleted;
                }
                else
                {
                    course = category.Parent;
                }
            }

            MessagingCenter.Current.Send<string>(session.AssessmentUnitId, "TestProgress");
            MessagingCenter.Current.Send<string>(session.CourseId, "TestProgress");
            // With no course block, the message goes to the fixed id "course-0".
            if (course != null)
                MessagingCenter.Current.Send<string>(course.Id, "TestProgress");
            else
                MessagingCenter.Current.Send<string>("course-0", "TestProgress");

            // History is applied after the messages, so listeners see the session values before
            // the history is reordered and the block saved.
            if (history != null)
                UpdateTestHistory(history);
        }

        /// <summary>
        /// Publishes StudyProgress for a block and its ancestors, then saves the status on the
        /// calling thread. A status whose block is not in _folders is ignored and not saved.
        /// </summary>
        public void UpdateBlockStudyStatus(BlockStudyStatusV2 status)
        {
            var block = _folders.FirstOrDefault(f => f.Id == status.BlockId);
            if (block == null)
                return;
            var course = block;
            while (course.Parent != null)
            {
                course = course.Parent;
            }

            // Matches by BlockId against the block's ParentId, so lesson is null unless the
            // block's parent is a direct child of the root; lesson?.Id then sends a null id.
            var lesson = course.Children.FirstOrDefault(tl => tl.BlockId == block.ParentId);

            // Blocks with no Audience notify only themselves and the fixed "course-0" id.
            if (block.Audience == null)
            {
                //  Temporary course
                MessagingCenter.Current.Send<string>(block.Id, "StudyProgress");
                MessagingCenter.Current.Send<string>("course-0", "StudyProgress");
            }
            else if (block.IsNewHire)
            {
                // Both branches here and the final else send the same three messages, to the
                // block, the lesson and the root.
                if (block.Audience == null || (block.Audience.ExcludedAudiences == null && block.Audience.IncludedAudiences == null))
                {
                    //  No audience layer
                    MessagingCenter.Current.Send<string>(block.Id, "StudyProgress");
                    MessagingCenter.Current.Send<string>(lesson?.Id, "StudyProgress");
                    MessagingCenter.Current.Send<string>(course.Id, "StudyProgress");
                }
                else
                {
                    //  Audience layer
                    MessagingCenter.Current.Send<string>(block.Id, "StudyProgress");
                    MessagingCenter.Current.Send<string>(lesson?.Id, "StudyProgress");
                    MessagingCenter.Current.Send<string>(course.Id, "StudyProgress");
                }
            }
            else
            {
                MessagingCenter.Current.Send<string>(block.Id, "StudyProgress");
                MessagingCenter.Current.Send<string>(lesson?.Id, "StudyProgress");
                MessagingCenter.Current.Send<string>(course.Id, "StudyProgress");
            }
            SaveStudyStatusToDisk(status);
        }

        /// <summary>
        /// Same routing as UpdateBlockStudyStatus with ReferenceProgress, but the save runs on a
        /// background task, so the method returns before the file is written.
        /// </summary>
        public void UpdateBlockReferenceStatus(BlockReferenceStatusV2 status)
        {
            var block = _folders.FirstOrDefault(f => f.Id == status.BlockId);
            if (block == null)
                return;
            var course = block;
            while (course.Parent != null)
            {
                course = course.Parent;
            }

            var lesson = course.Children.FirstOrDefault(tl => tl.BlockId == block.ParentId);
            if (block.Audience == null)
            {
                //  Temporary
                MessagingCenter.Current.Send<string>(block.Id, "ReferenceProgress");
                MessagingCenter.Current.Send<string>("course-0", "ReferenceProgress");
            }
            else if (block.IsNewHire)
            {
                if (block.Audience == null || (block.Audience.ExcludedAudiences == null && block.Audience.IncludedAudiences == null))
                {
                    //  No audience layer
                    MessagingCenter.Current.Send<string>(block.Id, "ReferenceProgress");
                    MessagingCenter.Current.Send<string>(lesson?.Id, "ReferenceProgress");
                    MessagingCenter.Current.Send<string>(course.Id, "ReferenceProgress");
                }
                else
                {
                    //  Audience layer
                    MessagingCenter.Current.Send<string>(block.Id, "ReferenceProgress");
                    MessagingCenter.Current.Send<string>(lesson?.Id, "ReferenceProgress");
                    MessagingCenter.Current.Send<string>(course.Id, "ReferenceProgress");
                }
            }
            else
            {
                MessagingCenter.Current.Send<string>(block.Id, "ReferenceProgress");
                MessagingCenter.Current.Send<string>(lesson?.Id, "ReferenceProgress");
                MessagingCenter.Current.Send<string>(course.Id, "ReferenceProgress");
            }
            Task.Run(() => SaveReferenceStatusToDisk(status));
        }

        /// <summary>
        /// Only saves, on a background task; no progress messages are sent.
        /// </summary>
        public void UpdateBlockTestStatus(BlockTestStatusV2 status)
        {
            Task.Run(() => SaveTestStatusToDisk(status));
        }

        /// <summary>
        /// Written as the custom test's Id plus ".ctest" in the profile folder; _customTest must be
        /// set.
        /// </summary>
        public void SaveCustomTest()
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, _customTest.Id + ".ctest", ProfileFolder, _customTest);
        }
        /// <summary>
        /// Stamps CompletionDate and TestCompletionDate with the current local time on every save
        /// while those flags are set, so they record the latest save rather than the first
        /// completion. The file name is BlockId plus ".json".
        /// </summary>
        public void SaveLearnBlockToDisk(LearnBlockV2 block)
        {
            var now = DateTime.Now;
            if (block.Completed)
                block.CompletionDate = now;
            if (block.TestCompleted)
                block.TestCompletionDate = now;
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, block.BlockId + ".json", ProfileFolder, block);
        }

        /// <summary>
        /// Sessions are keyed by SessionGuid, so each session gets its own .test file.
        /// </summary>
        public void SaveTestSessionToDisk(TestSession session)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, session.SessionGuid + ".test", ProfileFolder, session);
        }

        /// <summary>
        /// Study statuses go to BlockId plus ".ss" and test statuses to BlockId plus ".sts", so
        /// every later save of a block's status uses the same name.
        /// </summary>
        public void SaveStudyStatusToDisk(BlockStudyStatusV2 block)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, block.BlockId + ".ss", ProfileFolder, block);
        }

        public void SaveTestStatusToDisk(BlockTestStatusV2 block)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, block.BlockId + ".sts", ProfileFolder, block);
        }


        /// <summary>
        /// ToList takes a snapshot before the task starts, so blocks added to _folders later, such
        /// as ApplyPatchV1's, are not in it.
        /// </summary>
        private void ResetStudyProgress()
        {
            var lessons = _folders.Where(f => f.Parent == null && f.Audience != null).ToList();
            Task.Run(() => UpdateLearnBlocks(lessons));
        }

        /// <summary>
        /// Same snapshot and call as ResetStudyProgress.
        /// </summary>
        private void ResetTestProgress()
        {
            var lessons = _folders.Where(f => f.Parent == null && f.Audience != null).ToList();
            Task.Run(() => UpdateLearnBlocks(lessons));
        }

        /// <summary>
        /// Ensures the three showcase category blocks exist. A missing one is created as a root
        /// category with its own id as Id, BlockId and CourseId, OrderId -3, -2 or -1, and Summary
        /// and Audience borrowed from the first folder (null if _folders is empty). It is saved on
        /// a background task and appended to _folders at once. An existing one is looked up and its
        /// stored test score reset to 0.
        /// </summary>
        private void ApplyPatchV1()
        {
            if (!_folders.Any(f => f.BlockId == Constants.Capabilities.MKTS1_ID))
            {
                // LockState 99 makes UpdateTestHistory snap this block's scores down to a multiple
                // of 99.
                _mkts1Lesson = new LearnBlockV2()
                {
                    Id = Constants.Capabilities.MKTS1_ID,
                    BlockId = Constants.Capabilities.MKTS1_ID,
                    OrderId = -3,
                    CourseId = Constants.Capabilities.MKTS1_ID,
                    ParentId = null,
                    LockState = 99,
                    CheckBoxes = new List<string>(),
                    CreateDate = DateTime.Now,
                    BlockType = "category",
                    Summary = _folders.FirstOrDefault()?.Summary,
                    Audience = _folders.FirstOrDefault()?.Audience
                };
                Task.Run(() => SaveLearnBlockToDisk(_mkts1Lesson));
                _folders.Add(_mkts1Lesson);
            } 
            else
            {
                // The existence test matches BlockId but this lookup matches Id; the two are equal
                // for blocks created above.
                _mkts1Lesson = _folders.FirstOrDefault(f => f.Id == Constants.Capabilities.MKTS1_ID);
                _mkts1TestScore = 0;
            }
            if (!_folders.Any(f => f.BlockId == Constants.Capabilities.MKTS2_ID))
            {
                _mkts2Lesson = new LearnBlockV2()
                {
                    Id = Constants.Capabilities.MKTS2_ID,
                    BlockId = Constants.Capabilities.MKTS2_ID,
                    OrderId = -2,
                    CourseId = Constants.Capabilities.MKTS2_ID,
                    ParentId = null,
                    LockState = 99,
                    CheckBoxes = new List<string>(),
                    CreateDate = DateTime.Now,
                    BlockType = "category",
                    Summary = _folders.FirstOrDefault()?.Summary,
                    Audience = _folders.FirstOrDefault()?.Audience
                };
                Task.Run(() => SaveLearnBlockToDisk(_mkts2Lesson));
                _folders.Add(_mkts2Lesson);
            } 
            else
            {
                _mkts2Lesson = _folders.FirstOrDefault(f => f.Id == Constants.Capabilities.MKTS2_ID);
                _mkts2TestScore = 0;
            }
            if (!_folders.Any(f => f.BlockId == Constants.Capabilities.MKTS3_ID))
            {
                _mkts3Lesson = new LearnBlockV2()
                {
                    Id = Constants.Capabilities.MKTS3_ID,
                    BlockId = Constants.Capabilities.MKTS3_ID,
                    OrderId = -1,
                    CourseId = Constants.Capabilities.MKTS3_ID,
                    ParentId = null,
                    LockState = 99,
                    CheckBoxes = new List<string>(),
                    CreateDate = DateTime.Now,
                    BlockType = "category",
                    Summary = _folders.FirstOrDefault()?.Summary,
                    Audience = _folders.FirstOrDefault()?.Audience
                };
                Task.Run(() => SaveLearnBlockToDisk(_mkts3Lesson));
                _folders.Add(_mkts3Lesson);
            }
            else
            {
                _mkts3Lesson = _folders.FirstOrDefault(f => f.Id == Constants.Capabilities.MKTS3_ID);
                _mkts3TestScore = 0;
            }
        }
    }
}
