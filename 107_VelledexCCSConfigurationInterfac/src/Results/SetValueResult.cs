/*
 * Holds only the Status of setting a value, which only the constructor can set.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class SetValueResult
    {
        public Status Status { get; private set; }
        public SetValueResult(Status status)
        {
            Status = status;
        }
    }
}
