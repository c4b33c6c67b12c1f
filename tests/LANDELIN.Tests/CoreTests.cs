/*
 * These tests check core settings and models without any screen. They cover AppGlobal settings, a
 * Slide's JSON names and SQLite column, a status copied from a stored one, answers given through
 * UserResponse, renaming a CustomTest and the score text of TestHistory. Each test builds its
 * objects directly and asserts on their properties.
 */
using System.Collections.Generic;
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
            // Every setting is written before any is read back, so a setter that overwrote another
            // setting's stored value would fail one of the asserts below.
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
            // With UseLargeFonts set to true, the expected font size is the string "14", not a
            // number.
            Assert.Equal("14", AppGlobal.DefaultFontSize);
            Assert.Equal(3, AppGlobal.StudyRate);
        }

        [Fact]
        public void TheFontSizeFollowsTheStoredLargeFontsSetting()
        {
            using var home = new TestHome();
            AppGlobal.UseLargeFonts = false;
            // The preference is written directly under the key "UseLargeFonts" after the setter
            // stored false. DefaultFontSize must therefore follow the stored preference at read
            // time.
            Xamarin.Essentials.Preferences.Set("UseLargeFonts", true);

            Assert.Equal("14", AppGlobal.DefaultFontSize);
        }

        [Fact]
        public void ASlideKeepsItsMediaNotesAndXmlWhenStoredOrSerialized()
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new Slide { AudioUrl = "wash.mp3", Notes = "soap", XmlData = "<x/>" });

            Assert.Contains("\"AudioUrl\":\"wash.mp3\"", json);
            Assert.Contains("\"Notes\":\"soap\"", json);
            Assert.Contains("\"XmlData\":\"<x/>\"", json);
            // The SQLite column is looked up as "AudioURL", cased differently from the JSON name
            // "AudioUrl". Storage names and serialized names are checked separately.
            Assert.NotNull(new SQLite.TableMapping(typeof(Slide)).FindColumn("AudioURL"));
        }

        [Fact]
        public void ASlideStatusTakenFromAStoredOneKeepsItsHiddenFlag()
        {
            var status = new SlideStatusV2();
            // Assigning a stored status to Status is expected to carry its Hidden flag onto the
            // outer object's own Hidden property.
            status.Status = new SlideStatusV2 { Id = "L1U1S1", Hidden = true };

            Assert.True(status.Hidden);
        }

        [Fact]
        public void AnAnswerGivenThroughTheResponseMarksItsOptionAndReachesTheStatus()
        {
            var question = new QuestionV2 { Status = new QuestionStatusV2(), AnswerChoices = new List<AnswerChoice> { new AnswerChoice { Id = 1, Choice = "Five seconds" }, new AnswerChoice { Id = 2, Choice = "Twenty seconds", IsCorrect = true } } };
            // ResponseOptions[1] is the option for the choice with Id 2, the correct one.
            Assert.False(question.ResponseOptions[1].UserSelected);

            question.UserResponse = new UserResponse();
            // ResponseID is set after the response is attached. The selection must reach the
            // options even when the response changes after assignment.
            question.UserResponse.ResponseID = "2";
            Assert.True(question.ResponseOptions[1].UserSelected);
            Assert.True(question.ResponseCorrect);

            question.UserResponse = new UserResponse { ResponseID = "1" };
            // A fresh response whose ResponseID is "1" must reach the status as the integer 1.
            Assert.Equal(1, question.Status.PendingUserChoice);
        }

        [Fact]
        public void ACustomTestRenamedThroughItsHeaderKeepsTheNewName()
        {
            var test = new CustomTest { Name = "Custom Quiz" };
            test.Header.Title = "Hygiene Review";

            Assert.Equal("Hygiene Review", test.Name);
        }

        [Fact]
        public void TestHistoryScoresTheShareAnsweredRight()
        {
            var history = new TestHistory { QuestionCount = 3, NumberCorrect = 2 };

            // Two of three is 66.67 percent, and the expected text "67%" shows the value is
            // rounded to the nearest whole number, not truncated.
            Assert.Equal("67%", history.TestScoreString);
        }
    }
}
