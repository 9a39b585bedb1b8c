using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.Orthrus.Logger.LogComponents
{
    /// <summary>
    /// One log record: message, categories, severity, priority, event id and extra properties.
    /// Constructors chain, so each overload sets only what it adds on top of the shorter one.
    /// </summary>
    public class OrthrusLogEntry
    {
        /// <summary>
        /// These static defaults are read by the parameterless constructor, so every new entry
        /// starts with them unless an overload sets its own value.
        /// </summary>
        public static TraceEventType DefaultSeverity;
        public static int DefaultPriority = 0;
        public static int DefaultEventId = 0;
        /// <summary>
        /// Starts Categories and ExtendedProperties empty and applies the static defaults.
        /// </summary>
        public OrthrusLogEntry()
        {
            this.Categories = new List<string>();
            this.ExtendedProperties = new Dictionary<string, object>();
            this.Severity = DefaultSeverity;
            this.Priority = DefaultPriority;
            this.EventId = DefaultEventId;
        }

        public OrthrusLogEntry(object message, TraceEventType severity)
            : this(message)
        {
            this.Severity = severity;
        }

        public OrthrusLogEntry(object message, IEnumerable<string> categoriesToLog) : this(message)
        {
            // An ICollection (a list or array) is stored as passed, not copied; any other
            // sequence, such as a lazy LINQ query, is copied into a new list.
            this.Categories = categoriesToLog as ICollection<string>
                ?? (categoriesToLog == null ? null : new List<string>(categoriesToLog));
        }

        public OrthrusLogEntry(object message) : this()
        {
            this.Message = message;
        }

        public OrthrusLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : this(message, categoriesToLog)
        {
            this.Severity = severity;
        }

        public OrthrusLogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties)
            : this(message, categoriesToLog)
        {
            // Stored as passed, so later changes to the dictionary show up in this entry.
            this.ExtendedProperties = properties;
        }

        public OrthrusLogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity)
            : this(message, categoriesToLog, properties)
        {
            this.Severity = severity;
        }

        public OrthrusLogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity,
                                int priority) : this(message, categoriesToLog, properties, severity)
        {
            this.Priority = priority;
        }

        public OrthrusLogEntry(object message, IEnumerable<string> categoriesToLog
            ,IDictionary<string, object> properties
            , TraceEventType severity, int priority, int eventid) : this(message, categoriesToLog, properties, severity, priority)
        {
            this.EventId = eventid;
        }

        /// <summary>
        /// Gets or sets the priority to use for this log entry.
        /// </summary>
        /// <seealso cref="TraceEventType"/>
        /// <value>The priority of this log entry.</value>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or sets the event type to use for this log entry.
        /// </summary>
        /// <seealso cref="TraceEventType"/>
        /// <value>The event type to use for this log entry.</value>
        public TraceEventType Severity { get; set; }

        /// <summary>
        /// Gets or sets the name of the category the entry belongs to.
        /// </summary>
        /// <value>The category name used to route this log entry to a given trace destination.</value>
        public ICollection<string> Categories { get; set; }

        /// <summary>
        /// Gets or sets the message body to log.
        /// </summary>
        /// <remarks>
        /// This might be a string containing the message text, or it might be a more complex object
        /// such as an exception for which destinations will call <seealso cref="object.ToString()"/> before
        /// displaying it to the user.
        /// </remarks>
        public object Message { get; set; }

        /// <summary>
        /// The event Id for this log entry.
        /// </summary>
        public int EventId { get; set; }

        /// <summary>
        /// Gets the a lit of extended properties which should be written to the log as well
        /// as the standard contents of the log entry.
        /// </summary>
        public IDictionary<string, object> ExtendedProperties { get; set; }
    }
}
