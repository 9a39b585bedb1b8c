/*
 * Wraps the status of an apply-DD-template operation; the private setter fixes it at construction.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class ApplyDdTemplateResult
    {
        public Velledex.CCS.Common.Status.Status Status { get; private set; }

        public ApplyDdTemplateResult(Status status)
        {
            this.Status = status;
        }
    }
}
