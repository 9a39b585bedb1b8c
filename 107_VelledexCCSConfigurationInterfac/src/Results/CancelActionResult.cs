/*
 * Wraps only the status of a cancel-action request; the private setter fixes it once the
 * constructor assigns it.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class CancelActionResult
    {
        public Velledex.CCS.Common.Status.Status Status { get; private set; }

        public CancelActionResult(Status status)
        {
            this.Status = status;
        }
    }
}
