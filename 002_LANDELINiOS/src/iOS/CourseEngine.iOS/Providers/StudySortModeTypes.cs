namespace LANDELIN.iOS
{
    public enum StudySortModeTypes
    {
        Lessons,
        Units,
        Adtc,
        Readiness,
        StudySortModeEBooks
    }
}
