using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Common.Utility
{
    /// <summary>
    /// Creates a call context manager of its own for a caller that has none handed to it (the
    /// task-based scheduler opens one per read). No logger is given, so its entries are dropped.
    /// </summary>
    public class DefaultCallContextManagerFactory
    {
        public ICallContextManager CreateCallContextManager()
        {
            return new CallContextManager(new NoLogger());
        }

        private sealed class NoLogger : ILogger
        {
            public bool ShouldLog(LogEntry entry) => false;

            public void Log(LogEntry entry)
            {
            }

            public void LogFormat(LogEntry entry, string format, params object[] args)
            {
            }
        }
    }
}
