/*
 * Wraps just a Status; its setter is public, so callers may replace it after construction.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class DiscardChangesResult
    {
        public Status Status { get; set; }

        public DiscardChangesResult(Status status)
        {
            Status = status;
        }
    }
}
