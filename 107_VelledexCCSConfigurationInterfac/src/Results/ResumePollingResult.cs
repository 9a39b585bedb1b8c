/*
 * Holds only the Status of a resume-polling request, which only the constructor can set.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class ResumePollingResult
    {
        public Status Status { get; private set; }

        public ResumePollingResult(Status status)
        {
            Status = status;
        }
    }
}
