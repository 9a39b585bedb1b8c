using System;

using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Logging.Common
{
    /// <summary>
    /// Passes an entry that lists this rule's category among its own categories.
    /// </summary>
    public class CategoryRule : ILoggingRule
    {
        private string category;

        public string Category
        {
            get => this.category;
            set => this.category = value;
        } // end public string Category { get; set; }

        public CategoryRule(string category)
        {
            this.Category = category;
        } // end public CategoryRule(string category)

        /// <summary>
        /// Determines whether the log entry carries the rule's category.
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <returns>
        /// The ShouldAllow.
        /// </returns>
        public bool ShouldAllow(LogEntry entry)
        {
            // Matching is ordinal and case-sensitive, so "Net" does not match "net". An entry with
            // no categories is always rejected, and the first match returns at once.
            foreach (string category in entry.Categories)
                if (string.Compare(category, this.Category, StringComparison.Ordinal) == 0)
                    return true;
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
            // The category is quoted so an empty or space-padded category stays visible in the
            // rule's text.
            return string.Format("(Category == '{0}')", this.Category);
        } // end public override string ToString()
    } // end public class CategoryRule : ILoggingRule
} // end namespace Velledex.CCS.Common.Logging.Common
