using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Logging.Common
{
    /// <summary>
    /// Combines two rules so an entry passes when either rule passes.
    /// </summary>
    public class OrRule : ILoggingRule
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

        public OrRule(ILoggingRule rule1, ILoggingRule rule2)
        {
            this.Rule1 = rule1;
            this.Rule2 = rule2;
        } // end public OrRule(ILoggingRule rule1, ILoggingRule rule2)

        /// <summary>
        /// Determines whether the log entry is allowed by either rule.
        /// </summary>
        /// <param name="entry">
        /// The log entry.
        /// </param>
        /// <returns>
        /// The ShouldAllow.
        /// </returns>
        public bool ShouldAllow(LogEntry entry)
        {
            // Rule2 is evaluated only when Rule1 rejects the entry. Once Rule1 allows, the result
            // is true without consulting Rule2.
            if (!this.Rule1.ShouldAllow(entry))
                return this.Rule2.ShouldAllow(entry);
            return true;
        } // end public bool ShouldAllow(LogEntry entry)

        /// <summary>
        /// Represents the string.
        /// </summary>
        /// <returns>
        /// A string representing the contextual information provided as part of the rule.
        /// </returns>
        public override string ToString()
        {
            // Parentheses keep nested combinations unambiguous, e.g. "(A OR (B AND C))".
            return string.Format("({0} OR {1})", this.Rule1, this.Rule2);
        } // end public override string ToString()
    } // end public class OrRule : ILoggingRule
} // end namespace Velledex.CCS.Common.Logging.Common
