namespace weldaTix
{
    /// <summary>
    /// A default or unassigned value is SETSINGLE; reset members follow at 2 and 3.
    /// </summary>
    internal enum FA_ARGS
    {
        SETSINGLE = 0,
        SETALL = 1,
        RESETSINGLE = 2,
        RESETALL = 3
    }
}
