using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Logging.Common
{
    /// <summary>
    /// Combines two rules so an entry passes only when both pass. Either rule may be replaced later
    /// through its property.
    /// </summary>
    public class AndRule : ILoggingRule
    {
        private ILoggingRule rule1;
        private ILoggingRule rule2;

        public ILoggingRule Rule1
        {
            get => this.rule1;
            set => this.rule1 = value;
        } // end public ILoggingRule Rule1 { get; set; }

        public ILoggingRule Rule2
        {
            get => this.rule2;
            set => this.rule2 = value;
        } // end public ILoggingRule Rule2 { get; set; }

        public AndRule(ILoggingRule rule1, ILoggingRule rule2)
        {
            this.Rule1 = rule1;
            this.Rule2 = rule2;
        } // end public AndRule(ILoggingRule rule1, ILoggingRule rule2)

        /// <summary>
        /// Determines whether the log entry is allowed by both rules.
        /// </summary>
        /// <param name="entry">
        /// The log entry.
        /// </param>
        /// <returns>
        /// The ShouldAllow.
        /// </returns>
        public bool ShouldAllow(LogEntry entry)
        {
            // Rule2 is consulted only when Rule1 allows the entry, so a rejecting Rule1
            // short-circuits and Rule2 is never evaluated. A null rule throws only once it is
            // actually reached.
            if (this.Rule1.ShouldAllow(entry))
                return this.Rule2.ShouldAllow(entry);
            return false;
        } // end public bool ShouldAllow(LogEntry entry)

        /// <summary>
        /// Represents the string.
        /// </summary>
        /// <returns>
        /// A string representing the contextual information provided as part of the rule.
        /// </returns>
        public override string ToString()
        {
            // Nested rules render recursively, e.g. "((Category == 'Net') AND (Severity ==
            // Error))".
            return string.Format("({0} AND {1})", this.Rule1, this.Rule2);
        } // end public override string ToString()
    } // end public class AndRule : ILoggingRule
} // end namespace Velledex.CCS.Common.Logging.Common
