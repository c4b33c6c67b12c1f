namespace LANDELIN.iOS
{
    public enum StudySortModeTypes
    {
        Lessons,
        Units,
        Adtc,
        Readiness,
        MKTS1,
        MKTS2,
        MKTS3
    }
}
