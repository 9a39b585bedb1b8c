namespace Logging.Interfaces
{
    /// <summary>
    /// The logger the HART modem driver library writes to; the host hands in its own.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Tells whether the entry would be logged, so callers can skip building it.
        /// </summary>
        bool ShouldLog(LogEntry entry);

        void Log(LogEntry entry);

        void LogFormat(LogEntry entry, string format, params object[] args);
    }
}
