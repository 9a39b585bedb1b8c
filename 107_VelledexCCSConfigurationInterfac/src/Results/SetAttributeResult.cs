/*
 * Holds only the Status of setting an attribute, which only the constructor can set.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class SetAttributeResult
    {
        public Status Status { get; private set; }
        public SetAttributeResult(Status status)
        {
            Status = status;
        }
    }
}
