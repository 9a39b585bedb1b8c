using System.Diagnostics;

using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Logging.Common
{
    /// <summary>
    /// The severity rule.
    /// </summary>
    public class SeverityRule : ILoggingRule
    {
        private TraceEventType severity;

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public TraceEventType Type
        {
            get => this.severity;
            set => this.severity = value;
        } // end public TraceEventType Type { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeverityRule"/> class.
        /// </summary>
        /// <param name="type">
        /// The type.
        /// </param>
        public SeverityRule(TraceEventType type)
        {
            this.Type = type;
        } // end public SeverityRule(TraceEventType type)

        /// <summary>
        /// Determines whether the log entry has the rule's severity.
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <returns>
        /// The ShouldAllow.
        /// </returns>
        public bool ShouldAllow(LogEntry entry)
        {
            // A plain equality test, so TraceEventType values are never ordered or ranked against
            // each other.
            return entry.Severity == this.Type;
        } // end public bool ShouldAllow(LogEntry entry)

        /// <summary>
        /// Represents the string.
        /// </summary>
        /// <returns>
        /// A string representing the contextual information provided in the rule.
        /// </returns>
        public override string ToString()
        {
            // The enum prints by its name, e.g. "(Severity == Error)".
            return string.Format("(Severity == {0})", this.Type);
        } // end public override string ToString()
    } // end public class SeverityRule : ILoggingRule
} // end namespace Velledex.CCS.Common.Logging.Common
