/*
 * Builds the in-memory course tree from the course folders and attaches saved progress from the
 * profile subfolder. LoadCourses empties the status lists and Units, then passes each course
 * folder that has a readable content.json to LoadCourse. LoadCourse reads the blocks, links
 * parents to children, hangs slides, references and questions on their blocks, and gives each item
 * either its saved status or a fresh one. Saved block files then overwrite the scoring fields of
 * loaded blocks. The save methods write statuses under the same names the loaders read, so both
 * sides must keep the same file-name scheme.
 */
using CourseEngine.Core.Models;
using CourseEngine.Core.VFS;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CourseEngine.Core
{
    /// <summary>
    /// Loading the courses from the Content folder (one folder a course: content.json, blocks.json,
    /// slides.json, questions.json, references.json) and saving the statuses of their items.
    /// </summary>
    public partial class LearnModel
    {
        /// <summary>
        /// Every status file is read from and written to this profile subfolder, so changing it
        /// leaves existing progress unread.
        /// </summary>
        const string ProfileFolder = "_learn";

        /// <summary>
        /// The three status lists and Units start empty here, because LoadCourse only appends to
        /// them.
        /// </summary>
        private void LoadCourses()
        {
            _studyStatuses = new List<BlockStudyStatusV2>();
            _refStatuses = new List<BlockReferenceStatusV2>();
            _testStatuses = new List<BlockTestStatusV2>();
            Units.Clear();
            var root = _fileHelper.GetFolderPath(FolderType.Courses);
            // When there is no Courses folder the method returns early, so saved blocks, the
            // active content and the custom tests keep whatever they held before.
            if (!Directory.Exists(root))
                return;
            var db = _fileHelper.GetDatabaseConnection();
            // Folders are taken in sorted path order, so courses load in a stable order and the
            // first folder that loads becomes the active content.
            foreach (var folder in Directory.GetDirectories(root).OrderBy(d => d))
            {
                var id = Path.GetFileName(folder);
                var content = _fileHelper.GetObject<ContentV2>(db, FolderType.Courses, "content.json", id);
                // A folder whose content.json comes back null is skipped completely.
                if (content != null)
                    LoadCourse(db, content, id);
            }
            // A saved block overrides progress on the loaded block with the same Id. A saved block
            // that matches no loaded block is added to _folders as it is.
            foreach (var saved in _fileHelper.GetObjects<LearnBlockV2>(db, FolderType.Profiles, ".json", ProfileFolder))
            {
                var block = _folders.FirstOrDefault(f => f.Id == saved.Id);
                if (block == null)
                {
                    _folders.Add(saved);
                    continue;
                }
                // Only these scoring and completion fields are copied over. Structure such as
                // children, slides and questions still comes from the course files.
                block.ExamScore = saved.ExamScore;
                block.ExamScores = saved.ExamScores;
                block.TestHistory = saved.TestHistory;
                block.Completed = saved.Completed;
                block.CompletionDate = saved.CompletionDate;
                block.TestCompleted = saved.TestCompleted;
                block.TestCompletionDate = saved.TestCompletionDate;
                block.CheckBoxes = saved.CheckBoxes;
            }
            // This is null when no course loaded. The first saved .ctest file likewise becomes the
            // current custom test, or null when there is none.
            _activeContent = _resources.FirstOrDefault();
            _customTests = _fileHelper.GetObjects<CustomTest>(db, FolderType.Profiles, ".ctest", ProfileFolder);
            _customTest = _customTests.FirstOrDefault();
        }

        private void LoadCourse(SQLite.SQLiteConnection db, ContentV2 content, string folder)
        {
            // A missing or unreadable file gives an empty list, so the loops below run over
            // nothing instead of failing on null.
            List<T> Read<T>(string name) => _fileHelper.GetObject<List<T>>(db, FolderType.Courses, name, folder) ?? new List<T>();
            var blocks = Read<LearnBlockV2>("blocks.json");
            content.Faqs = Read<Faq>("faqs.json");
            // Parents are looked up only among this course's blocks. A block whose ParentId
            // matches none of them keeps a null Parent and acts as a root.
            foreach (var block in blocks)
            {
                block.CourseId = content.CourseId;
                block.Parent = blocks.FirstOrDefault(b => b.Id == block.ParentId);
                block.Parent?.Children.Add(block);
            }
            // Sorting first leaves each block's Slides list in sequence order. A missing
            // "<SlideId>.sls" file gives a fresh status that exists only in memory until it is
            // saved. A slide whose BlockId matches no block keeps a null Entry and belongs to no
            // block.
            foreach (var slide in Read<SlideV2>("slides.json").OrderBy(s => s.SequenceNumber))
            {
                slide.Entry = blocks.FirstOrDefault(b => b.Id == slide.BlockId);
                slide.Status = _fileHelper.GetObject<SlideStatusV2>(db, FolderType.Profiles, slide.SlideId + ".sls", ProfileFolder) ?? new SlideStatusV2 { Id = slide.SlideId, ParentId = slide.BlockId };
                slide.Entry?.Slides.Add(slide);
            }
            foreach (var reference in Read<ReferenceV2>("references.json").OrderBy(r => r.SequenceNumber))
            {
                reference.Entry = blocks.FirstOrDefault(b => b.Id == reference.BlockId);
                reference.Status = _fileHelper.GetObject<ReferenceStatusV2>(db, FolderType.Profiles, reference.SlideId + ".rfs", ProfileFolder) ?? new ReferenceStatusV2 { Id = reference.SlideId, ParentId = reference.BlockId };
                reference.Entry?.References.Add(reference);
            }
            // Answer choices are stored as JSON strings and parsed here, so AnswerChoices and
            // TrueFalseAnswer are set before any grading. A question whose BlockId matches no
            // block is dropped.
            foreach (var question in Read<QuestionV2>("questions.json").OrderBy(q => q.SequenceNumber))
            {
                if (question.AnswerChoicesJson != null)
                    question.AnswerChoices = JsonConvert.DeserializeObject<List<AnswerChoice>>(question.AnswerChoicesJson);
                if (question.TrueFalseAnswerJson != null)
                    question.TrueFalseAnswer = JsonConvert.DeserializeObject<TrueFalseAnswerChoice>(question.TrueFalseAnswerJson);
                question.Status = _fileHelper.GetObject<QuestionStatusV2>(db, FolderType.Profiles, question.QuestionId + ".qs", ProfileFolder) ?? new QuestionStatusV2 { Id = question.QuestionId, ParentId = question.BlockId };
                blocks.FirstOrDefault(b => b.Id == question.BlockId)?.Questions.Add(question);
            }
            // This runs after the slides are attached, so only blocks with slides of their own get
            // a study status. A new status lists every slide and every question as unseen, for
            // both reading and audio.
            foreach (var block in blocks.Where(b => b.Slides.Count > 0))
            {
                block.StudyStatus = _fileHelper.GetObject<BlockStudyStatusV2>(db, FolderType.Profiles, block.BlockId + ".ss", ProfileFolder)
                    ?? new BlockStudyStatusV2
                    {
                        BlockId = block.BlockId,
                        UnseenSlideIds = block.Slides.Select(s => s.SlideId).ToList(),
                        UnseenAudioSlideIds = block.Slides.Select(s => s.SlideId).ToList(),
                        UnseenFlashcardIds = block.Questions.Select(q => q.QuestionId).ToList(),
                        UnseenAudioFlashcardIds = block.Questions.Select(q => q.QuestionId).ToList()
                    };
                // CourseId is set after loading too, so a status read from a saved file also
                // carries the current course id.
                block.StudyStatus.CourseId = content.CourseId;
                _studyStatuses.Add(block.StudyStatus);
            }
            // Only blocks that have references get a reference status, starting with every
            // reference unseen.
            foreach (var block in blocks.Where(b => b.References.Count > 0))
            {
                block.ReferenceStatus = _fileHelper.GetObject<BlockReferenceStatusV2>(db, FolderType.Profiles, block.BlockId + ".rs", ProfileFolder)
                    ?? new BlockReferenceStatusV2
                    {
                        BlockId = block.BlockId,
                        UnseenSlideIds = block.References.Select(r => r.SlideId).ToList(),
                        UnseenAudioSlideIds = block.References.Select(r => r.SlideId).ToList()
                    };
                _refStatuses.Add(block.ReferenceStatus);
            }
            // Every block gets a test status, including blocks that have no questions.
            foreach (var block in blocks)
            {
                block.TestStatus = _fileHelper.GetObject<BlockTestStatusV2>(db, FolderType.Profiles, block.BlockId + ".sts", ProfileFolder) ?? new BlockTestStatusV2 { Id = block.BlockId };
                _testStatuses.Add(block.TestStatus);
            }
            // The counts are cached only after slides, references and questions are all attached,
            // so they reflect the finished tree.
            foreach (var block in blocks)
            {
                block.SlideCount = block.StudySlides;
                block.ReferenceSlideCount = block.ReferenceSlides;
                block.QuestionCount = block.AllQuestions.Count;
            }
            // The block whose Id equals CourseId is the course root, its children are the lessons,
            // and their children go into Units. For example, with root C, lesson L1 and units U1
            // and U2, Units gains U1 and U2. Without a root block the course has no lessons.
            var course = blocks.FirstOrDefault(b => b.Id == content.CourseId);
            content.Blocks = course?.Children ?? new List<LearnBlockV2>();
            Units.AddRange(content.Blocks.SelectMany(l => l.Children));
            // These lists take blocks at any level whose ParentId equals the matching constant.
            Mkts1Units.AddRange(blocks.Where(b => b.ParentId == Constants.Capabilities.MKTS1_ID));
            Mkts2Units.AddRange(blocks.Where(b => b.ParentId == Constants.Capabilities.MKTS2_ID));
            Mkts3Units.AddRange(blocks.Where(b => b.ParentId == Constants.Capabilities.MKTS3_ID));
            _folders.AddRange(blocks);
            _resources.Add(content);
        }

        /// <summary>
        /// A slide counts as a study slide when its block has a study status, which LoadCourse
        /// gives only to blocks with slides. The audio checks use the same test as their non-audio
        /// versions.
        /// </summary>
        private bool IsStudySlide(SlideV2 slide) => slide != null && _studyStatuses.Any(s => s.BlockId == slide.BlockId);
        private bool IsAudioStudySlide(SlideV2 slide) => IsStudySlide(slide);
        private bool IsReferenceSlide(ReferenceV2 reference) => reference != null && _refStatuses.Any(s => s.BlockId == reference.BlockId);
        private bool IsAudioReferenceSlide(ReferenceV2 reference) => IsReferenceSlide(reference);
        private bool IsFlashcardSlide(QuestionV2 question) => question != null && _studyStatuses.Any(s => s.BlockId == question.BlockId);
        private bool IsAudioFlashcardSlide(QuestionV2 question) => IsFlashcardSlide(question);

        /// <summary>
        /// The ToList snapshot means the loop runs over the blocks as they were at the moment of
        /// the call.
        /// </summary>
        private void UpdateLearnBlocks(IEnumerable<LearnBlockV2> blocks)
        {
            foreach (var block in blocks.ToList())
                SaveLearnBlockToDisk(block);
        }

        /// <summary>
        /// Writes to "&lt;BlockId&gt;.rs", the same name LoadCourse reads the block's reference
        /// status from.
        /// </summary>
        public void SaveReferenceStatusToDisk(BlockReferenceStatusV2 block)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, block.BlockId + ".rs", ProfileFolder, block);
        }

        private void SaveSlideStatusToDisk(SlideV2 slide)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, slide.SlideId + ".sls", ProfileFolder, slide.Status);
        }

        private void SaveReferenceStatusToDisk(ReferenceV2 reference)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, reference.SlideId + ".rfs", ProfileFolder, reference.Status);
        }

        private void SaveQuestionStatusToDisk(QuestionV2 question)
        {
            _fileHelper.SaveObject(_fileHelper.GetDatabaseConnection(), FolderType.Profiles, question.QuestionId + ".qs", ProfileFolder, question.Status);
        }

        /// <summary>
        /// Saves one file per item under the active content's lessons: their own and their
        /// children's slides and references, and all their questions. _activeContent must not be
        /// null when this runs.
        /// </summary>
        private void SaveStatusesToDisk()
        {
            foreach (var block in _activeContent.Blocks)
            {
                foreach (var slide in block.Slides.Concat(block.ChildSlides))
                    SaveSlideStatusToDisk(slide);
                foreach (var reference in block.References.Concat(block.ChildReferences))
                    SaveReferenceStatusToDisk(reference);
                foreach (var question in block.AllQuestions)
                    SaveQuestionStatusToDisk(question);
            }
        }
    }
}
