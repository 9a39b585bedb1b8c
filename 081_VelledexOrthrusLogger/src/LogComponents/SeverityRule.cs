using System.Diagnostics;

namespace Velledex.Orthrus.Logger.LogComponents
{
    public class SeverityRule : IOrthrusLoggingRule
    {
        public SeverityRule(TraceEventType type)
        {
            this.Type = type;
        }

        public TraceEventType Type { get; set; }

        public bool ShouldAllow(OrthrusLogEntry entry)
        {
            // TraceEventType numbers grow as severity drops (Critical 1, Error 2, Warning 4,
            // Information 8, Verbose 16), so with Type = Warning this passes Warning, Information
            // and Verbose but not Error or Critical. An entry left at severity 0 never passes.
            return entry.Severity >= this.Type;
        }
    }
}
