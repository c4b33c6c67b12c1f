/*
 * Study content orderings, where the e-books value -1 makes Lessons start at zero.
 */
namespace LANDELIN.iOS
{
    public enum StudySortModeTypes
    {
        StudySortModeEBooks = -1,
        Lessons,
        Units,
        Adtc,
        Readiness,
        MKTS1,
        MKTS2,
        MKTS3
    }
}
