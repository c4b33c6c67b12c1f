/*
 * Three display modes for study content, starting at zero.
 */
namespace LANDELIN.iOS
{
    public enum StudyViewModeTypes
    {
        Bullets,
        Flashcards,
        Reference
    }
}
