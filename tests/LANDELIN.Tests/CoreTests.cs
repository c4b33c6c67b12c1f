using CourseEngine.Core;
using CourseEngine.Core.Models;
using Xunit;

namespace LANDELIN.Tests
{
    public class CoreTests
    {
        [Fact]
        public void EachSettingKeepsItsOwnValue()
        {
            using var home = new TestHome();
            AppGlobal.InstantGradeQuestions = false;
            AppGlobal.ShuffleAudio = true;
            AppGlobal.ShowNavBar = false;
            AppGlobal.AutoShowAnswers = true;
            AppGlobal.AdvancedStudyMode = true;
            AppGlobal.UseLargeFonts = true;
            AppGlobal.StudyRate = 3;

            Assert.False(AppGlobal.InstantGradeQuestions);
            Assert.True(AppGlobal.ShuffleAudio);
            Assert.False(AppGlobal.ShowNavBar);
            Assert.True(AppGlobal.AutoShowAnswers);
            Assert.True(AppGlobal.AdvancedStudyMode);
            Assert.Equal("14", AppGlobal.DefaultFontSize);
            Assert.Equal(3, AppGlobal.StudyRate);
        }

        [Fact]
        public void TestHistoryScoresTheShareAnsweredRight()
        {
            var history = new TestHistory { QuestionCount = 3, NumberCorrect = 2 };

            Assert.Equal("67%", history.TestScoreString);
        }
    }
}
