namespace Velledex.CdbServices.CdbUpdateInterfaces
{
    /// <summary>
    /// Log detail levels, lowest first: a message is logged when the configured level is at or
    /// above its own. Silent messages (errors) are always logged.
    /// </summary>
    public enum EVerbosity
    {
        Silent = 0,
        VERBOSE_ERROR,
        Basic,
        Minor,
        Moderate,
        VERBOSE_EVENT_NOTIFY,
        Medium,
        Major,
        Heavy,
        VERBOSE_DETAIL_MESSAGE,
        Verbose,
        VeryVerbose,
        VERBOSE_DATA_MESSAGE,
        Diagnostic,
        Tracing
    }
}
