/*
    Used in XamarinForms library project - Maintained for backwards compatibility
 */
namespace CourseEngine.Core.Models
{
    /// <summary>
    /// Holds alpha, red, green and blue values and a title. Every property is setter-only, so
    /// values set here cannot be read back through this class's own members.
    /// </summary>
    public class RGBColor
    {
        private float _a;
        private float _r;
        private float _g;
        private float _b;
        private string _title;

        public float Alpha
        {
            set { _a = value; }
        }
        public float Red
        {
            set { _r = value; }
        }
        public float Green
        {
            set { _g = value; }
        }
        public float Blue
        {
            set { _b = value; }
        }

        public string Title
        {
            set { _title = value; }
        }

        public RGBColor() { }

        public RGBColor(float a, float r, float g, float b)
        {
            _a = a;
            _r = r;
            _g = g;
            _b = b;
        }

        /// <summary>
        /// The three-channel form fixes alpha at 1, while the parameterless constructor leaves all
        /// channels at 0 and the title null.
        /// </summary>
        public RGBColor(float r, float g, float b) 
        {
            _a = 1;
            _r = r;
            _g = g;
            _b = b;
        }

    }
}
