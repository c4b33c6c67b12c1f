namespace CourseEngine.Core.Interfaces
{
    /// <summary>
    /// Interface that defines a click handler (implemented by browser)
    /// </summary>
    /// <see href="https://copyprogramming.com/howto/javascript-invoke-c-sharp-method-from-javascript/"/>
    public interface IClickReceiver
    {
        /// <summary>
        /// Called when image is clicked - index is index of image (i.e. first image = 1)
        /// </summary>
        void Click(int index);
    }
}
