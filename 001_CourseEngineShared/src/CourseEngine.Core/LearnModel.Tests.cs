using CourseEngine.Core.Models;

namespace CourseEngine.Core
{
    /// <summary>
    /// The custom test the test screens make (saved by SaveCustomTest, read back at start)
    /// </summary>
    public partial class LearnModel
    {
        public void SetCustomTest(CustomTest test)
        {
            _customTest = test;
        }
    }
}
