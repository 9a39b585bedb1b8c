/*
 * Holds only the Status of a pause-polling request, which only the constructor can set.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class PausePollingResult
    {
        public Status Status { get; private set; }

        public PausePollingResult(Status status)
        {
            Status = status;
        }
    }
}
