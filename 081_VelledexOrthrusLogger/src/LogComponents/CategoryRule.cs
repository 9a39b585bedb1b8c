/*
 * Passes an entry when any of its categories equals Category, ignoring case, so "net" matches
 * "Net". An entry with no categories never passes.
 */
using System;
using System.Linq;

namespace Velledex.Orthrus.Logger.LogComponents
{
    public class CategoryRule : IOrthrusLoggingRule
    {
        public CategoryRule(string category)
        {
            this.Category = category;
        }

        public string Category { get; set; }

        public bool ShouldAllow(OrthrusLogEntry entry)
        {
            return entry.Categories.Any((c) => c.Equals(this.Category, StringComparison.InvariantCultureIgnoreCase));
        }

    }
}
