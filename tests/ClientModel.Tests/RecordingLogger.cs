/*
 * Test logger that keeps every entry: ShouldLog accepts all entries, and both Log and LogFormat
 * enqueue only the entry, ignoring format and arguments, so each call adds exactly one entry.
 */
using System.Collections.Concurrent;
using Velledex.CCS.Common.Logging.Interfaces;

namespace ClientModel.Tests
{
    internal class RecordingLogger : ILogger
    {
        public readonly ConcurrentQueue<LogEntry> Entries = new ConcurrentQueue<LogEntry>();

        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry) => Entries.Enqueue(entry);

        public void LogFormat(LogEntry entry, string format, params object[] args) => Entries.Enqueue(entry);
    }
}
