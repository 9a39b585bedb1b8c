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
            // Information 8, Verbose 16), so with Type = Warning this passes Critical, Error
            // and Warning but not Information or Verbose. An entry left at severity 0 never passes.
            return 0 < entry.Severity && entry.Severity <= this.Type;
        }
    }
}
