namespace weldaTix
{
    /// <summary>
    /// Error is zero, so an unassigned or default value reads as Error, never Success.
    /// </summary>
    internal enum DownloadResponseResult
    {
        Error = 0,
        Success = 1
    }
}
