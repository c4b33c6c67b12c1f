namespace CourseEngine.Core.Models
{
    public partial class AppletItem
    {
        /// <summary>
        /// The applet's content folder: the last part of NavTo ("resource.irpg" -> "irpg")
        /// </summary>
        public string ContentFolder => NavTo?.Substring(NavTo.LastIndexOf('.') + 1);
    }
}
