namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Log verbosity: a message is written when the configured level is at least the message's level.
    /// The callers use several spellings per level; each level is one member under its fullest name,
    /// the others point at it.
    /// </summary>
    public enum EVerbosity
    {
        NONE = 0,

        // Errors and critical events.
        TRACE_LEVEL_ERROR = 1,
        TERSE = TRACE_LEVEL_ERROR,
        ERROR = TRACE_LEVEL_ERROR,
        Critical = TRACE_LEVEL_ERROR,
        QUIET = TRACE_LEVEL_ERROR,
        Asserts = TRACE_LEVEL_ERROR,
        Level1 = TRACE_LEVEL_ERROR,
        LowVerbosityHi = TRACE_LEVEL_ERROR,

        // Steps of an API call.
        STEPS = 2,
        COARSE = STEPS,
        Low = STEPS,
        Minor = STEPS,
        Normal = STEPS,

        // Events and decisions.
        TRACE_LEVEL_INFORMATION = 3,
        EVENTS = TRACE_LEVEL_INFORMATION,
        Medium = TRACE_LEVEL_INFORMATION,
        Deep = TRACE_LEVEL_INFORMATION,
        Algorithm = TRACE_LEVEL_INFORMATION,
        Logic = TRACE_LEVEL_INFORMATION,

        // Details of requests and confirmations.
        DETAILED = 4,
        Detailed = DETAILED,
        Deeper = DETAILED,
        Verbose = DETAILED,

        // Everything, including repeated and data-level messages.
        TRACE_LEVEL_CONFIG_REPEAT = 5,
        TRACE = TRACE_LEVEL_CONFIG_REPEAT,
        Debug = TRACE_LEVEL_CONFIG_REPEAT,
        Level5 = TRACE_LEVEL_CONFIG_REPEAT,
        LowVerbosityLo = TRACE_LEVEL_CONFIG_REPEAT,
        DataAccess = TRACE_LEVEL_CONFIG_REPEAT,
        Database = TRACE_LEVEL_CONFIG_REPEAT,
        CLASS_DIAGNOSTIC = TRACE_LEVEL_CONFIG_REPEAT
    }
}
