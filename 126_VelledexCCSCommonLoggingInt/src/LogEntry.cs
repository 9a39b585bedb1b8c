/*
 * Holds one log record: a message, severity, categories, priority, event id and extra properties.
 * Every constructor chains down to the six-argument one, filling omitted values from the public
 * static defaults as they stand at the time of the call. That constructor copies the categories
 * and properties into new collections and turns null into an empty one. Only Message has a public
 * setter, though the returned collections themselves stay modifiable.
 */
using System.Diagnostics;
using System.Collections.Generic;

namespace Velledex.CCS.Common.Logging.Interfaces{
    public class LogEntry {
        private int priorityToLog;
        private TraceEventType severityToLog;
        private ICollection<string> categoriesToLog;
        /// <summary>
        /// Any value, including null, is stored as given, with no check or formatting here.
        /// </summary>
        private object message;
        private int logEventId;
        private IDictionary<string, object> properties;
        public int Priority{
            get
            {
                return this.priorityToLog;
            }
            private  set
            {
                this.priorityToLog=value;
            }
        }
        public TraceEventType Severity{
            get
            {
                return this.severityToLog;
            }
            private  set
            {
                 this.severityToLog=value;
            }
        }
        public ICollection<string> Categories{
            get
            {
                return this.categoriesToLog;
            }
            private  set
            {
                this.categoriesToLog=value;
            }
        }
        public object Message{
            get{
                    return this.message;
            }
            set{
                this.message= value;
            }
           
        }
        public int EventId{
            get
            {
                return this.logEventId;
            }
            private  set
            {
                this.logEventId=value;
            }
        }
        public IDictionary<string,object> ExtendedProperties{
            get
            {
                return this.properties;
            }
            private  set
            {
                this.properties=value;
            }
        }
               /// <summary>
               /// These are read each time a shorter constructor runs, so reassigning them affects
               /// only entries created afterwards; for example, new LogEntry("x") gets Information
               /// severity, priority 1 and event id 0 unless they were changed first.
               /// </summary>
               public static TraceEventType DefaultSeverity = TraceEventType.Information;
        public static int DefaultPriority = 1;
        public static int DefaultEventId = 0;
         public LogEntry(object message, TraceEventType severity) : this(message, null, null, severity) {}
        public LogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : this(message, categoriesToLog, null, severity) {}
        /// <summary>
        /// Passes an empty list that the main constructor copies again, so an entry from this
        /// overload starts with no categories.
        /// </summary>
        public LogEntry(object message) : this(message, new List<string>()) {}
        public LogEntry(object message, IEnumerable<string> categoriesToLog) : this(message, categoriesToLog, null) {}
        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties)
        : this(message, categoriesToLog, properties, DefaultSeverity) {}
        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity)
        : this(message, categoriesToLog, properties, severity, DefaultPriority) {}
        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity, int priority)
		: this(message, categoriesToLog, properties, severity, priority, DefaultEventId) {}
		public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity, int priority, int eventid)
		{
			Message = message;
			Severity = severity;
			// The copy keeps the entry apart from the caller's collection: adding to the caller's
			// list afterwards does not change Categories, and null gives an empty list rather than
			// null.
			Categories = categoriesToLog != null ? new List<string>(categoriesToLog):new List<string>();
			EventId = eventid;
			Priority = priority;
			// The copy uses the default string comparer, not the source dictionary's, so keys from
			// a case-insensitive dictionary become case-sensitive here.
			ExtendedProperties = properties != null ? new Dictionary<string, object>(properties): new Dictionary<string, object>();
        }
    }
}
