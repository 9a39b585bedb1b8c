/*
 * Declares a yes-or-no decision on whether a given LogEntry passes.
 */
namespace Velledex.CCS.Common.Logging.Interfaces {
    public interface ILoggingRule {
        bool ShouldAllow(LogEntry entry);
    }
}
