using System.Collections.Generic;
using System.Diagnostics;

namespace Logging.Interfaces
{
    /// <summary>
    /// One entry of the driver library's log: the message and its severity; categories and
    /// extended properties start empty, priority at 1 and event id at 0.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(object message, TraceEventType severity)
        {
            Message = message;
            Severity = severity;
            Categories = new List<string>();
            ExtendedProperties = new Dictionary<string, object>();
            Priority = 1;
            EventId = 0;
        }

        public object Message { get; private set; }

        public TraceEventType Severity { get; private set; }

        public ICollection<string> Categories { get; private set; }

        public IDictionary<string, object> ExtendedProperties { get; private set; }

        public int Priority { get; private set; }

        public int EventId { get; private set; }
    }
}
