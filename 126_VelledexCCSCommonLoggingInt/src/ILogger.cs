/*
 * Declares checking, writing and format-string writing of LogEntry values.
 */
namespace Velledex.CCS.Common.Logging.Interfaces {
    public interface ILogger {
        bool ShouldLog(LogEntry entry);
        void Log(LogEntry entry);
        void LogFormat(LogEntry entry, string format, params object[] args) ;
    }
}
